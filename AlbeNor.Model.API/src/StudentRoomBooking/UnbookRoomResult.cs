namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// Outcome of a cancel attempt, with ids, the booking, a result code and paired error texts.
    /// </summary>
    public class UnbookRoomResult
    {
        public string EvdevanId { get; set; }
        public string RoomExtId { get; set; }
        public StudentRoomBookingDTO Booking { get; set; }
        public UnbookRoomResultCode UnbookRoomResultCode { get; set; }
        public string ErrorSv { get; set; }
        public string ErrorEn { get; set; }
    }
}
