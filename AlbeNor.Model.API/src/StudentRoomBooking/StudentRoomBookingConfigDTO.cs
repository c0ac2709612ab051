using System.Collections.Generic;

namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// Room-booking settings, with campus and building lists, allowed hours, per-day limits,
    /// forward days and info links.
    /// </summary>
    public class StudentRoomBookingConfigDTO
    {
        /// <summary>
        /// Typed as IEnumerable, so consumers get enumeration only, without Count or indexing.
        /// </summary>
        public IEnumerable<CampusDTO> Campuses { get; set; }
        public IEnumerable<BuildingDTO> Buildings { get; set; }

        /// <summary>
        /// Hour-of-day bounds are plain ints, and nothing here keeps them within 0 to 23 or in
        /// order.
        /// </summary>
        public int BookingNotBeforeHourOfDay { get; set; }
        public int BookingNotAfterHourOfDay { get; set; }

        public int MaxNumberOfBookingsPerDay { get; set; }
        /// <summary>
        /// A double, so fractional hours such as 1.5 are allowed, while the booking count is a
        /// whole number.
        /// </summary>
        public double MaxNumberOfBookedHoursPerDay { get; set; }
        public int NumberOfForwardBookingDays { get; set; }

        public string TimeEditStudentBookingLoginUrl { get; set; }
        public string BookingInfoUrlSv { get; set; }
        public string BookingInfoUrlEn { get; set; }
    }
}
