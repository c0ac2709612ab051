/*
 * Request body for booking an exam event by id, course code and test code, with a prebooking type
 * and message.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALExamBookingDTO
    {
        public int eventId { get; set; }
        public string courseCode { get; set; }
        public string testCode { get; set; }

        public TALPreBookType TalPreBookType { get; set; }
        public string TalPreBookMessage { get; set; }
    }
}
