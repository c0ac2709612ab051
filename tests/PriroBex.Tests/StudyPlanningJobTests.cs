/*
 * Runs user flows for the schedule, study results and room booking in a HostSession against the
 * class-shared Backend. Screens are read as text, and the tests send tap, type, toggle, pick,
 * back, menu and answer commands. One test takes a subscription link out of the app's page and
 * fetches the calendar from the Backend, putting the link's host into a Host header.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>Schedule, study results and study-room booking, driven as a user drives the app.</summary>
    public class StudyPlanningJobTests : IClassFixture<Backend>
    {
        readonly Backend _Backend;

        public StudyPlanningJobTests(Backend backend)
        {
            _Backend = backend;
        }

        [Fact]
        public void ACourseFoundAndAddedIsSavedWithTheStudentsSchedule()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                host.Tap("Schedule");
                Assert.Contains("Search by course code or course name.", host.Do("tap 2")); // the courses' search button, first under the toolbar
                // Each 'type' into the 'search:' field returns its results without a separate
                // search tap; 'zzzz' matches nothing.
                Assert.Contains("No courses found.", host.Do("type " + host.Number("search:") + " zzzz"));
                host.Do("type " + host.Number("search:") + " graphics");
                // The 'graphics' search lists TNM046, whose page names its campus.
                Assert.Contains("Campus Norrköping", host.Tap("TNM046"));
                Assert.Contains("TNM046 Computer Graphics", host.Tap("Add"));

                // Logging out wipes the phone's copy; logged in again, the schedule comes from the server.
                host.Do("menu");
                host.Tap("Log out");
                host.Do("answer 1");
                host.Tap("Log in");
                Assert.Contains("TNM046 Computer Graphics", host.Tap("Schedule"));
            }
        }

        [Fact]
        public void SubscribingGivesTheLinkOfACalendarWithTheChosenCourseWhichTheScheduleShows()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                host.Tap("Schedule");
                host.Tap("Show all");
                // Show all lists the courses; TATA24's page has a switch, toggled by its number,
                // that chooses the course.
                Assert.Contains("Choose course", host.Tap("TATA24"));
                host.Do("toggle " + host.Number("switch"));
                host.Do("back");
                host.Tap("Subscribe to schedule");
                var page = host.Tap("To Google Calendar");

                // The link is the first https URL on that host in the page text, up to a quote or
                // whitespace.
                var link = new Uri(Regex.Match(page, @"https://schedule-proxy\.example/[^""\s]+").Value);
                // Its path and query go to the Backend's address, with the link's host set as the
                // Host header.
                var request = new HttpRequestMessage(HttpMethod.Get, _Backend.Address + link.PathAndQuery);
                request.Headers.Host = link.Host;
                // The calendar is iCalendar text; TDDE10 was not chosen here, so it must not
                // appear.
                var calendar = new HttpClient().Send(request).Content.ReadAsStringAsync().Result;
                Assert.Contains("SUMMARY:TATA24 Linear Algebra, Lecture", calendar);
                Assert.DoesNotContain("TDDE10", calendar);

                // Home shows the current or next lesson: its time has a note (ongoing, in, tomorrow, date), an ended one has none.
                host.Do("menu");
                Assert.Matches(@", (Lecture|Lesson|Lab)\n\d\d:\d\d - \d\d:\d\d \S", host.Tap("Home"));

                // The closest lessons of the chosen courses (the app keeps the schedule it fetched for 10 minutes).
                host.Do("menu");
                host.Tap("Schedule");
                Assert.Matches(@"(TATA24 Linear Algebra|TNM046 Computer Graphics), (Lecture|Lesson|Lab)\n\d\d:\d\d - ", host.Tap("To schedule"));
            }
        }

        [Fact]
        public void StudyResultsShowGradesAndTheSettingLimitsTheLatestResults()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                var results = host.Tap("Study results");
                // The three sections in this order, with any lines between them.
                Assert.Matches(@"Latest results\n(.*\n)*Unfinished courses\n(.*\n)*Completed courses\n", results);
                Assert.Contains("TATA41 Calculus in One Variable 1", results);
                Assert.Contains("TATA24 Assignment", results);

                host.Tap("Settings");
                // Option 1 of the Settings picker changes Latest results: TDDE10's lab work
                // appears and TATA24's assignment drops out.
                host.Do("pick " + host.Number("picker") + " 1");
                results = host.Tap("Close");
                Assert.Contains("TDDE10 Laboratory work", results);
                Assert.DoesNotContain("TATA24 Assignment", results);
            }
        }

        [Fact]
        public void ARoomBookedFromTheFilteredListIsListedRebookedAndUnbooked()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                Assert.Contains("Choose one campus or some buildings.", host.Tap("Room booking"));
                host.Tap("Valla");
                host.Do("toggle 1"); // the whole campus
                host.Tap("Search");
                host.Tap("A302");
                // Show all adds the days after the third, up to the filter's last; a slot on that day is booked.
                host.Tap("Show all");
                // RightToLeft finds the last '[n] 20:00' line on the screen, the latest day's
                // 20:00 slot.
                host.Do("tap " + Regex.Match(host.Screen, @"\[(\d+)\] 20:00\n", RegexOptions.RightToLeft).Groups[1].Value);
                host.Tap("Book");
                // The expected date is 14 days from today, written as weekday, day and month in
                // en-US short form.
                Assert.Contains("You have booked A302 on " + DateTime.Today.AddDays(14).ToString("ddd d MMM", new CultureInfo("en-US")), host.Screen);
                // Answer 1 closes the confirmation and leads to the bookings list, where B204 is
                // already listed.
                Assert.Contains("B204", host.Do("answer 1"));

                host.Tap("B204");
                // Choosing 16:00 in B204's booking and rebooking gives 13:00-17:00 once confirmed.
                host.Tap("16:00");
                host.Tap("Rebook");
                Assert.Contains("13:00-17:00", host.Do("answer 1"));

                host.Tap("A302");
                Assert.Contains("You have unbooked A302.", host.Tap("Unbook"));
                // After the unbook is confirmed, A302 is gone from the list and B204 stays.
                var bookings = host.Do("answer 1");
                Assert.Contains("B204", bookings);
                Assert.DoesNotContain("A302", bookings);
            }
        }
    }
}
