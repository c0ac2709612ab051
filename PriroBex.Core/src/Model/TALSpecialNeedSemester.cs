/*
 * One semester's label, its dates as raw and formatted strings, and its special needs.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    public class TALSpecialNeedSemester
    {
        public TALSpecialNeedSemester ()
        {
            // Starts as an empty list so callers can enumerate it before anything is assigned.
            SpecialNeeds = new List<TALSpecialNeed> ();
        }

        public string Label { get; set; }

        public string FormatedStartDate { get; set; }
        public string StartDate { get; set; }
        public string FormatedEndDate { get; set; }
        public string EndDate { get; set; }
        public IEnumerable<TALSpecialNeed> SpecialNeeds { get; set; }
    }
}
