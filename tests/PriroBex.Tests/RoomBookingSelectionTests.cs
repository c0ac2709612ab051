/*
 * Builds rooms from short day strings, turns them into view models through RoomBookingController,
 * opens them as the booking info page does, and checks which slots end up selected after taps,
 * after opening a searched room, and when rebooking. The work runs on the UI thread through
 * AppRun.OnUi. Each result is a comma list of slot numbers from Slot, so a whole selection
 * compares as one string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation;
using PriroBex.Core.Presentation.StudentBooking;
using Xamarin.Forms;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>Slot selection in the booking info page; the embedded config allows 4 slots and 4 hours a day.</summary>
    public class RoomBookingSelectionTests
    {
        /// <summary>
        /// Tomorrow at midnight; Room's first string is this day.
        /// </summary>
        static readonly DateTime FirstDay = DateTime.Today.AddDays(1);

        /// <summary>
        /// One slot an hour from 8:00, one string a day: '.' free, 'q' free and matching the search, 'x' booked by
        /// someone else, a digit booked by me under that booking id.
        /// </summary>
        static StudentRoom Room(params string[] days) => new StudentRoom
        {
            ExtId = "R1", Name = "Study room 1", Building = "A-huset", Campus = "Valla",
            Availabilities = days.SelectMany((day, d) => day.Select((c, h) => new RoomAvailabilityTimespan
            {
                StartDateTime = FirstDay.AddDays(d).AddHours(8 + h),
                EndDateTime = FirstDay.AddDays(d).AddHours(9 + h),
                DaysToStartDate = d + 1,
                Available = c == '.' || c == 'q',
                DoesMatchQuery = c == 'q',
                BookedByMe = char.IsDigit(c),
                BookedByMeBookingIds = char.IsDigit(c) ? new[] { c - '0' } : null
            })).ToList()
        };

        /// <summary>A slot as hour + 100 per day after the first.</summary>
        static int Slot(StudentRoomAvailabilityViewModel a) => (a.Start.Date - FirstDay).Days * 100 + a.Start.Hour;

        /// <summary>
        /// Selected slots in list order, e.g. '9,10,11' for 9:00 to 12:00 on the first day.
        /// </summary>
        static string Selected(StudentRoomViewModel room) => string.Join(",", room.Availabilities.Where(a => a.Selected).Select(Slot));

        static string Tap(RoomBookingController controller, StudentRoomViewModel room, string slots)
        {
            // Single throws unless exactly one availability has the tapped slot number.
            foreach (var slot in slots.Split(','))
                controller.DidStudentRoomAvailability(room.Availabilities.Single(a => Slot(a) == int.Parse(slot)));
            return Selected(room);
        }

        /// <summary>
        /// A navigation stack rooted at an empty page, passed to the controller's select methods.
        /// </summary>
        static INavigation Navigation() => new NavigationPage(new ContentPage()).Navigation;

        /// <summary>
        /// E.g. 9 then 12 fills 9 to 12, four slots; 9 then 13 would make five, so only 13 stays;
        /// 9, 12, 13 slides the run to 10 to 13; 13 then 15 would cross the booked 14, so only 15;
        /// a tap on another day starts over there; tapping 10 inside 9 to 12 leaves 11,12, tapping
        /// 11 leaves 9,10.
        /// </summary>
        [Theory]
        [InlineData("9,11", "9,10,11")]
        [InlineData("9,12", "9,10,11,12")]
        [InlineData("9,13", "13")]
        [InlineData("9,12,13", "10,11,12,13")]
        [InlineData("13,15", "15")]
        [InlineData("9,109", "109")]
        [InlineData("9,12,10", "11,12")]
        [InlineData("9,12,11", "9,10")]
        public async Task TapsKeepOneRunOfFreeSlotsOnOneDayOfAtMostTheDaysMaximum(string taps, string selected)
        {
            var result = await AppRun.OnUi(async () =>
            {
                var controller = new RoomBookingController();
                // First day: free from 8 to 13 and 15 to 17, 14 booked by someone else; second
                // day: free 108 to 111.
                var room = controller.ToViewModel(Room("......x...", "...."));
                await controller.DidSelectRoomAsync(room, Navigation());
                return Tap(controller, room, taps);
            });
            Assert.Equal(selected, result);
        }

        /// <summary>
        /// Six searched slots from 10 are cut to 10 to 13; a searched run broken by a free slot
        /// keeps only its first part, 10,11; the run at 16 and 17 is kept whole.
        /// </summary>
        [Theory]
        [InlineData("..qqqqqq..", "10,11,12,13")]
        [InlineData("..qq.qq...", "10,11")]
        [InlineData("........qq", "16,17")]
        public async Task OpeningARoomPreselectsTheSearchedRunUpToTheBookedHoursOfADay(string firstDay, string selected)
        {
            var result = await AppRun.OnUi(async () =>
            {
                // The saved filter asks for six hours, more than a day's four.
                await DAOFactory.Instance.RoomBookingDao.SaveRoomBookingFilterAsync(new RoomBookingFilter { BookingLength = 6 });
                var controller = new RoomBookingController();
                // The second day is searched too, but only first-day slots are expected selected.
                var room = controller.ToViewModel(Room(firstDay, "qqq"));
                await controller.DidSelectRoomAsync(room, Navigation());
                return Selected(room);
            });
            Assert.Equal(selected, result);
        }

        [Fact]
        public async Task RebookingStartsFromTheBookingsOwnSlotsAndRunsOnlyThroughThemAndFreeSlots()
        {
            // Reading AppRun.App also checks that the main page is a RootPage before the
            // controller work starts.
            Assert.IsType<RootPage>(AppRun.App.MainPage);
            var steps = await AppRun.OnUi(async () =>
            {
                var controller = new RoomBookingController();
                var booking = controller.ToViewModel(new StudentRoomBooking
                {
                    BookingId = 7, StartDateTime = FirstDay.AddHours(10), EndDateTime = FirstDay.AddHours(12), Room = Room("..77..8...")
                });
                await controller.DidSelectBookingAsync(booking, Navigation());
                var room = booking.RoomViewModel;
                // Opening the booking selects its own 10,11; tapping 13 runs through free 12 to
                // make 10 to 13; tapping 15 cannot run through 14, booked under 8, so the
                // selection starts over at 15.
                return new[] { Selected(room), Tap(controller, room, "13"), Tap(controller, room, "15") };
            });
            Assert.Equal(new[] { "10,11", "10,11,12,13", "15" }, steps);
        }
    }
}
