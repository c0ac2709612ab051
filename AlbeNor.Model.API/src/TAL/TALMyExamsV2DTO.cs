/*
 * Adds prebookings, as light exam entries, to the suggested and booked lists.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALMyExamsV2DTO : TALMyExamsDTO
    {
        public IEnumerable<TALExamLightDTO> PreBookings { get; set; }
    }
}
