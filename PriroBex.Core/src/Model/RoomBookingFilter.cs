/*
 * Holds the room search options: day and time choices, booking length, building and campus picks,
 * a near-me flag and a search term. IsIncomplete tells whether the filter narrows by place or
 * text, and Equals compares every field.
 */
using System.Collections.Generic;
using System.Linq;
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	public class RoomBookingFilter
	{
		public string DayFilter { get; set; }

		public string SpecifiedStartDate { get; set; }

		public string TimeFilter { get; set; }

		public int BookingLength { get; set; }

		public int SpecifiedStartTime { get; set; }

		public List<string> FilteredBuildings { get; set; }

		public List<string> FilteredCampuses { get; set; }

		public bool ShowOnlyAvailableRooms { get; set; }

		public bool ShowRoomsNearMe { get; set; }

		public string SearchTerm { get; set; }

		/// <summary>
		/// True only when no building or campus is picked, near-me is off and SearchTerm is empty;
		/// null lists count as empty, so a filter with only DayFilter set gives true.
		/// </summary>
		public bool IsIncomplete()
		{
			return !(FilteredBuildings?.Any() == true ||
				FilteredCampuses?.Any() == true ||
				ShowRoomsNearMe ||
				!string.IsNullOrEmpty(SearchTerm));
		}

		public override bool Equals(object obj)
		{
			var other = obj as RoomBookingFilter;

			if (other == null)
			{
				return false;
			}

			// String fields compare by value, so null and "" differ; the two lists are compared by
			// StringUtil.ListEquals.
			return DayFilter == other.DayFilter &&
				SpecifiedStartDate == other.SpecifiedStartDate &&
				TimeFilter == other.TimeFilter &&
				SpecifiedStartTime == other.SpecifiedStartTime &&
				BookingLength == other.BookingLength &&
				StringUtil.ListEquals(FilteredBuildings, other.FilteredBuildings) &&
				StringUtil.ListEquals(FilteredCampuses, other.FilteredCampuses) &&
				ShowOnlyAvailableRooms == other.ShowOnlyAvailableRooms &&
				ShowRoomsNearMe == other.ShowRoomsNearMe &&
				SearchTerm == other.SearchTerm;
		}
	}
}
