/*
 * Declares presentation types for student room booking. Several members-free subclasses of
 * StudentRoomViewModel act as marker rows that differ from real rooms only by their type. The
 * other two classes are plain data holders: a booking summary and the set of room search filters.
 */
using System.Collections.Generic;

using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Presentation.StudentBooking;
using Evdevan.Maps;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.StudentBooking
{
    /// <summary>
    /// Groups the marker row types, so one type test separates all of them from ordinary room
    /// entries.
    /// </summary>
    public class StudentRoomViewModelInternSpecial : StudentRoomViewModel
    {
    }

    public class StudentRoomViewModelLoadMore : StudentRoomViewModelInternSpecial
    {
    }

    public class StudentRoomViewModelLoadingMore : StudentRoomViewModelInternSpecial
    {
    }

    /// <summary>
    /// Derives from StudentRoomViewModelLoadMore, so any type check for LoadMore also matches a
    /// failed load.
    /// </summary>
    public class StudentRoomViewModelLoadMoreFailed : StudentRoomViewModelLoadMore
    {
    }

    public class StudentRoomBookingViewModel
    {
        public int? BookingId { get; set; }
        public string RoomName { get; set; }
        public string LocationLabel { get; set; }
        public string DateLabel { get; set; }
        public string TimespanLabel { get; set; }
        /// <summary>
        /// Only code in the same assembly can set the linked room view model.
        /// </summary>
        public StudentRoomViewModel RoomViewModel { get; internal set; }
    }

    public class RoomBookingFilterViewModel
    {
        /// <summary>
        /// The building and campus lists start empty instead of null, so they can be added to or
        /// iterated right away.
        /// </summary>
        public List<string> FilteredBuildings { get; set; } = new List<string>();
        public List<string> FilteredCampuses { get; set; } = new List<string>();
        public RoomBookingFilterDay DayFilter { get; set; }
        public string SpecifiedStartDate { get; set; }
        public RoomBookingFilterTime TimeFilter { get; set; }
        public int SpecifiedStartTime { get; set; }
        /// <summary>
        /// The booking length defaults to 1; every other filter starts at its type's default value.
        /// </summary>
        public int BookingLength { get; set; }=1;
        public bool ShowOnlyAvailableRooms { get; set; }
        public bool ShowRoomsNearMe { get; set; }
        public string SearchTerm { get; set; }
    }
}
