namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// Room-search parameters covering campuses, buildings, day, time, a near-me position, paging
    /// and free text.
    /// </summary>
    public class FindStudentRoomsQueryDTO
    {
        /// <summary>
        /// Arrays may be null as well as empty.
        /// </summary>
        public string[] Campuses { get; set; }
        public string[] Buildings { get; set; }
        public string DayFilter { get; set; }
        /// <summary>
        /// Nullable ints keep "not given" distinct from 0.
        /// </summary>
        public int? StartHour { get; set; }
        public int? BookingLength { get; set; }
        public bool ShowEvenUnavailableRooms { get; set; }

        public bool ShowRoomsNearMe { get; set; }
        /// <summary>
        /// The coordinates are nullable apart from the plain bool switch, so the flag can be set
        /// without a position.
        /// </summary>
        public double? ShowRoomsNearMeLat { get; set; }
        public double? ShowRoomsNearMeLon { get; set; }

        /// <summary>
        /// Nullable paging values.
        /// </summary>
        public int? Offset { get; set; }
        public int? Limit { get; set; }

        public string RequestedByEvdevanId { get; set; }

        public string Query { get; set; }
    }
}
