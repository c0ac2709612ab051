/*
 * Each test opens its own HostSession on the class's shared Backend, moves through the app by
 * tapping on-screen text or running commands such as "wait 3", "back", "menu" and "answer OK", and
 * checks the screen text each step returns. On that text, markers read "marker icon: title",
 * switches "switch: on" or "switch: off", opened links "open in browser: url" and mail drafts "to:
 * address". The last test also reads the Backend's request log directly over HTTP, after the app
 * has made a request.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>Campus bus, course evaluations, maps, kalas, new students, settings, info and the request log.</summary>
    public class CampusJobTests : IClassFixture<Backend>
    {
        /// <summary>
        /// Through IClassFixture, xUnit creates one Backend for the whole class and passes it to
        /// every test's constructor, so state on it can outlive a single test.
        /// </summary>
        readonly Backend _Backend;

        public CampusJobTests(Backend backend)
        {
            _Backend = backend;
        }

        /// <summary>
        /// Takes each screen line that starts with "marker ic_bus_pin_active: ", up to its line
        /// break, so a bus that moved gives a different string.
        /// </summary>
        static string[] Buses(string screen) => Regex.Matches(screen, @"marker ic_bus_pin_active: [^\n]*").Select(m => m.Value).ToArray();

        [Fact]
        public void CampusBusShowsTheStopsAndBusesMovingBetweenPollsWithTimetableAndInfo()
        {
            using (var host = new HostSession(_Backend))
            {
                var map = host.Tap("Campus bus");
                Assert.Contains("marker ic_bus: Universitetssjukhuset (58.40150, 15.62120)", map);
                var buses = Buses(map);
                Assert.Equal(3, buses.Length);
                // NotEqual compares the two arrays element by element, so it passes once any bus
                // line differs after three seconds, or the count changes.
                Assert.NotEqual(buses, Buses(host.Do("wait 3")));

                var timetable = host.Tap("Universitetssjukhuset");
                Assert.Contains("Valla – US – Norrköping", timetable);
                Assert.Contains("06:48", timetable);
                // Back returns to the map, where the info button is found by its image file name
                // rather than by text.
                host.Do("back");
                var info = host.Tap("ic_info_outline_white.png");
                Assert.Contains("The campus bus runs between Valla, US and Norrköping.", info);
                Assert.Contains("Read more about the campus bus", info);
            }
        }

        [Fact]
        public void CourseEvaluationsListOpenSurveysAndClosedOnesWithTheirReports()
        {
            using (var host = new HostSession(_Backend))
            {
                // Course evaluations are reached only after logging in.
                host.Tap("Log in");
                var open = host.Tap("Course evaluation");
                Assert.Contains("TDDE44 Programming, continuation course", open);
                Assert.Contains("You have already answered.", open);
                // TSEA28 is missing from the open list but is tapped later in the closed list, so
                // each survey shows in only one of the two lists.
                Assert.DoesNotContain("TSEA28", open);

                host.Tap("TDDE44");
                Assert.Contains("open in browser: https://evaluate.university.example/survey/TDDE44", host.Tap("Go to course evaluation"));
                host.Do("back");

                var closed = host.Tap("Go to closed evaluations");
                Assert.Contains("TAMS11 Probability and statistics", closed);
                Assert.Contains("Report published", closed);
                host.Tap("TSEA28");
                Assert.Contains("open in browser: https://evaluate.university.example/report/TSEA28", host.Tap("Go to report"));
            }
        }

        [Fact]
        public void CampusMapShowsTheDownloadedPointsAndAPointsInfo()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Campus map");
                // The map is checked only after the prompt shown on opening it is answered with
                // "No thanks".
                var map = host.Tap("No thanks");
                Assert.Contains("marker Library: Valla Library", map);
                Assert.Contains("marker Restaurant: Kårallen", map);
                Assert.DoesNotContain("Bike pump", map);

                // The map chosen again from the menu, while it shows, stays on screen.
                host.Do("menu");
                Assert.Contains("marker Library: Valla Library", host.Tap("Campus map"));

                var info = host.Tap("Valla Library");
                Assert.Contains("450 study seats", info);
                Assert.Contains("Group rooms on floor 2.", info);
            }
        }

        [Fact]
        public void FacilitiesMapOpensTheFacilitiesSearchWebsite()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Facilities map");
                Assert.Contains("open in browser: https://campusmap.example/karta?l=en", host.Tap("Facilities search"));
            }
        }

        [Fact]
        public void KalasShowsTheProgrammeDownloadedAsAPdf()
        {
            using (var host = new HostSession(_Backend))
            {
                var page = host.Tap("Kalas");
                Assert.Contains("Friday 6 pm Welcome mingle at Kårallen", page);
                // The page names a local file after "pdf: "; the file must begin with the PDF
                // header "%PDF-".
                Assert.StartsWith("%PDF-", File.ReadAllText(Regex.Match(page, @"pdf: ([^\n]+)").Groups[1].Value));
            }
        }

        [Fact]
        public void NewStudentChecklistKeepsWhatIsTickedAndOpensItsLinks()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("New student?");
                // Ticks the only switch that is off; leaving through Home and coming back then
                // shows whether the tick was kept.
                host.Tap("switch: off");
                host.Do("menu");
                host.Tap("Home");
                host.Do("menu");
                // The pattern ties the ticked switch to the item "Register for your courses" that
                // follows it, across any whitespace.
                Assert.Matches(@"switch: on\s+Register for your courses", host.Tap("New student?"));
                Assert.Contains("open in browser: https://www.student.university.example/en/new", host.Tap("To the student web"));
            }
        }

        [Fact]
        public void SettingsKeepTheScheduleOnHomeChoiceAndChangeTheLanguage()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Settings");
                host.Tap("Schedule");
                // Turns the schedule option off; reopening after back must show it still off.
                host.Tap("switch: on");
                host.Do("back");
                Assert.Contains("switch: off", host.Tap("Schedule"));
                host.Do("back");

                host.Tap("Change language");
                // Confirming the dialog switches the app to Swedish at once, so the next tap must
                // use the Swedish menu text.
                Assert.Contains("Inställningar", host.Do("answer OK"));
                Assert.Contains("Välkommen! Här är några saker att ordna under dina första veckor.", host.Tap("Ny student?"));
            }
        }

        [Fact]
        public void InfoPagesReportAnErrorSendFeedbackAndTellAboutTheApp()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("About PriroBex");
                host.Tap("About exams");
                Assert.Contains("open in browser: http://www.student.university.example/tenta", host.Tap("Read at"));
                host.Do("back");
                host.Tap("Report an issue");
                // Each info button opens a mail draft, and the draft's address is checked.
                Assert.Contains("to: helpdesk@student.university.example", host.Tap("button: Report"));
                host.Do("back");
                host.Tap("Send feedback");
                Assert.Contains("to: feedback@student.university.example", host.Tap("button: Send feedback"));
                host.Do("back");
                Assert.Contains("Version 1.0.0", host.Tap("About PriroBex"));
            }
        }

        [Fact]
        public void ALocationLookupOfTheRoomSearchReachesTheBackendsRequestLog()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                host.Tap("Room booking");
                host.Tap("switch: off");
                host.Tap("button: Search");
                // The pause gives the room search's location lookup time to finish and be logged
                // before the log is read.
                host.Do("wait 2");

                var get = new HttpRequestMessage(HttpMethod.Get, _Backend.Address + "/api/log/v1/log");
                // The log is fetched at the Backend's own address, but with the Host header set to
                // appproxy.example.
                get.Headers.Host = "appproxy.example";
                var log = JObject.Parse(new StreamReader(new HttpClient().Send(get).Content.ReadAsStream()).ReadToEnd());
                // Passes if at least one logged lookup has Caller "RoomBooking" and Success false;
                // other entries are ignored.
                Assert.Contains(log["LogLocationItems"], item => (string)item["Caller"] == "RoomBooking" && !(bool)item["Success"]);
            }
        }
    }
}
