using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALBookingResult
    {
        public TALBookingResultCode BookingResultCode { get; set; }

        public Boolean Registered { get; set; }

        // Examinations that the student can possible book
        public List<TALExamDTO> OtherExamSuggestions { get; set; }

        // Examinations that limit to the booking
        public List<TALExamDTO> LimitingExams { get; set; }
    }
}
