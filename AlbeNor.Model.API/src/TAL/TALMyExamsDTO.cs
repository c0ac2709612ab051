/*
 * Holds two exam lists, suggested and booked, for one response.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALMyExamsDTO
    {
        public IEnumerable<TALExamDTO> SuggestedExams { get; set; }
        public IEnumerable<TALExamDTO> BookedExams { get; set; }
    }
}
