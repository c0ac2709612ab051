/*
 * Outcome of a booking attempt, echoing the ids and times with the booking, a result code and
 * paired error texts.
 */
namespace AlbeNor.Model.API.StudentRoomBooking
{
    public class BookRoomResult
    {
        public string EvdevanId { get; set; }
        public string RoomExtId { get; set; }
        public string StartDateTimeString { get; set; }
        public string EndDateTimeString { get; set; }
        /// <summary>
        /// Can be null when no booking object is produced.
        /// </summary>
        public StudentRoomBookingDTO Booking { get; set; }
        public BookRoomResultCode BookRoomResultCode { get; set; }
        public string ErrorSv { get; set; }
        public string ErrorEn { get; set; }
    }
}
