/*
 * Wraps a sequence of results with paging metadata in one fixed response shape. Each public
 * constructor stores the results and builds the metadata and resultset objects, taking count from
 * the number of items. The overloads differ only in whether totalResultCount, offset and limit
 * come from the caller or fall back to the item count and zero. Count is a snapshot taken at
 * construction, so later changes to a mutable collection passed in are not reflected in it.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlbeNor.Model.API
{
    //Generic class for handling REST services so we have a standard. 
    //That the result is located in a list called results.
    //And if we are using paging we have some extra metadata.
     
        //{
        //  "metadata": {
        //    "resultset": {
        //      "count":        21,
        //      "offset":       0,
        //      "limit":        25,
        //      "totalResultCount": 42
        //    }
        // },
        //  "results": [
        //]
    public class GenericRestResponseDTO<DataType, ResultType>
    {
        /// <summary>
        /// Leaves no public parameterless constructor, so callers must always supply results.
        /// </summary>
        private GenericRestResponseDTO() { }
        /// <summary>
        /// Without a total, totalResultCount equals count and offset and limit stay 0, so the whole
        /// sequence counts as one page. Count() walks the sequence twice here, and a null results
        /// throws ArgumentNullException from Count().
        /// </summary>
        public GenericRestResponseDTO(IEnumerable<DataType> results)
        {
            this.results = results;
            this.metadata = new GenericRestResponseDTOMetadata<ResultType>
                                         {
                                             resultset = new GenericRestResponseDTOMetadataResultset
                                                         {
                                                             count = results.Count(),
                                                             offset = 0,
                                                             limit = 0,
                                                             totalResultCount = results.Count()
                                                         }
                                         };
        }

        /// <summary>
        /// Example: 21 items with a total of 42 give count 21 and totalResultCount 42, while offset
        /// and limit stay 0.
        /// </summary>
        public GenericRestResponseDTO(IEnumerable<DataType> results, long totalResultCount)
        {
            this.results = results;
            this.metadata = new GenericRestResponseDTOMetadata<ResultType>
                        {
                            resultset = new GenericRestResponseDTOMetadataResultset
                                        {
                                            count = results.Count(),
                                            offset = 0,
                                            limit = 0,
                                            totalResultCount = totalResultCount
                                        }
                        };
        }

        /// <summary>
        /// Only this overload fills offset and limit. Example: 21 items, total 42, offset 0 and
        /// limit 25 give the resultset shown above; count comes from the items, not from limit.
        /// </summary>
        public GenericRestResponseDTO(IEnumerable<DataType> results, long totalResultCount, long offset, long limit)
        {
            this.results = results;
            this.metadata = new GenericRestResponseDTOMetadata<ResultType>
            {
                resultset = new GenericRestResponseDTOMetadataResultset
                {
                    count = results.Count(),
                    offset = offset,
                    limit = limit,
                    totalResultCount = totalResultCount
                }
            };
        }

        public GenericRestResponseDTOMetadata<ResultType> metadata { get; set; }
        public IEnumerable<DataType> results { get; set; }
    }

    public class GenericRestResponseDTOMetadata<ResultType>
    {
        public GenericRestResponseDTOMetadataResultset resultset { get; set; }
        /// <summary>
        /// No constructor sets this, so it holds default(ResultType) until assigned.
        /// </summary>
        public ResultType customResult { get; set; }
    }

    public class GenericRestResponseDTOMetadataResultset
    {
        public long count { get; set; }
        public long offset { get; set; }
        public long limit { get; set; }
        public long totalResultCount { get; set; }
    }
}
