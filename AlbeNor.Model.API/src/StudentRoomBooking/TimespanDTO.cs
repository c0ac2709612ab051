namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// One time span of a room, with start and end strings, a day offset, booking flags and
    /// comments.
    /// </summary>
    public class TimespanDTO
    {
        public string StartDateTimeString { get; set; }
        /// <summary>
        /// Whole days from a reference point to the start.
        /// </summary>
        public int DaysToStartDate { get; set; }
        public string EndDateTimeString { get; set; }
        public bool Available { get; set; }
        public bool BookedByMe { get; set; }
        /// <summary>
        /// Int ids, matching the type of StudentRoomBookingDTO.BookingId, for the user's bookings
        /// in this span.
        /// </summary>
        public int[] BookedByMeBookingIds { get; set; }
        public string CommentSv { get; set; }
        public string CommentEn { get; set; }

        public bool DoesMatchQuery { get; set; }
    }
}
