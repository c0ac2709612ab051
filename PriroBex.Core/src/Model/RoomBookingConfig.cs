using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.Model
{
	public class RoomBookingConfig : ExpiringServerObject
	{
		public List<RoomBookingCampus> Campuses { get; set; }

		public List<RoomBookingBuilding> Buildings { get; set; }

		public int BookingNotBeforeHourOfDay { get; set; }

		public int BookingNotAfterHourOfDay { get; set; }

		/// <summary>
		/// Maximum number of booking allowed for a user per day.
		/// </summary>
		public int MaxNumberOfBookingsPerDay { get; set; }

		/// <summary>
		/// Maximum number of hours a user can book a room per day. Booking length
		/// is a double number representing hours, and can thus be a fraction of
		/// an hour, like 2.5 hours = 150 minutes.
		/// </summary>
		public double MaxNumberOfBookedHoursPerDay { get; set; }

		/// <summary>
		/// Maximum booking cutoff. User can't book more lectures than this into the future,
		/// from now, as if today was the current date.
		/// </summary>
		public int NumberOfForwardBookingDays { get; set; }

        /// <summary>
		/// The url to the booking site where the user can login and manage their
		/// bookings. It is the same system that has been used historically and is
		/// used by the Web site.
		/// </summary>
		public string TimeEditStudentBookingLoginUrl { get; set; }

        public string BookingInfoUrlSv { get; set; }
        public string BookingInfoUrlEn { get; set; }
	}

	public class RoomBookingCampus
	{
		public string Name { get; set; }
	}

	public class RoomBookingBuilding
	{
		public string Name { get; set; }
		public string CampusName { get; set; }
	}
}
