/*
 * One page of exams with its offset, limit, result count and total count, as plain longs.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALExamsDTO
    {
        public IEnumerable<TALExamDTO> Exams { get; set; }
        public long Offset { get; set; }
        public long Limit { get; set; }
        public long Results { get; set; }
        public long TotalNumberOfResults { get; set; }
    }
}
