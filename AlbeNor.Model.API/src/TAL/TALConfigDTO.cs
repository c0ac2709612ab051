using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALConfigDTO
	{
		//Related to filtering
		public IEnumerable<TALFacultyDTO> Faculties { get; set; }		
		public IEnumerable<TALDepartmentDTO> Departments { get; set; }
		public IEnumerable<TALLocalityDTO> Localities { get; set; }

        // Messages to show to the user
        public TalMessages Messages { get; set; }
	}

    // V1 of messages
    public class TalMessages
    {
        // Shown when booking fails because prebooking is off and the user is not registered on the course.
                public TalMessage TalBookingErrorStudentNotRegistered { get; set; }

        // Shown when booking fails because prebooking is off and the user doesn't fulfill the prerequisites for the exam.
        public TalMessage TalBookingErrorStudentMissingPrerequisites { get; set; }
        
        // Shown when booking fails due to prebooking is on and the user is not registered on the course. 
        public TalMessage TalBookingErrorStudentNotRegisteredOfferPrebook { get; set; }

        // Shown when booking fails due to prebooking is on and the user doesn't fulfill the prerequisites for the exam. 
        public TalMessage TalBookingErrorStudentMissingPrerequisitesOfferPrebook { get; set; }

        // Shown when the user succeeds being prebooked but is not registered on the course.
        public TalMessage TalBookingPreBookingNotRegisteredDidSucceedFormat { get; set; }
        
        // Shown when the user succeeds being prebooked but doesn't fulfill the prerequisites for the exam.
        public TalMessage TalBookingPreBookingMissingPrerequisitesDidSucceedFormat { get; set; }
    }

    // V2 of messages
    public class TalMessagesV2 : TalMessages
    {
        public TalMessage TalBookingSendPrebookToExaminationServiceOffice { get; set; }

        public TalMessage TalBookingSendPrebookMessageHint { get; set; }
    }

    //V1, V2
    public class TalMessage
    {
        public String Sv { get; set; }
        public String En { get; set; }
    }
}
