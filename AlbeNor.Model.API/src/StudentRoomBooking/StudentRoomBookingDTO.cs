namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// One booking, with an optional id, user and room ids, start and end strings, a comment and an
    /// optional room.
    /// </summary>
    public class StudentRoomBookingDTO
    {
        /// <summary>
        /// Nullable, so a booking can be described before or without an id.
        /// </summary>
        public int? BookingId { get; set; }
        public string EvdevanId { get; set; }
        public string RoomExtId { get; set; }
        public string StartDateTimeString { get; set; }
        public string EndDateTimeString { get; set; }
        public string Comment { get; set; }
        public StudentRoomDTO Room { get; set; }
    }
}
