/*
 * Drives the exam pages through a HostSession, one session per test on the class-shared Backend.
 * Each step taps a label or sends a command such as answer, toggle, back or menu, and gets back
 * the screen text it leads to. Every step acts on the screen the previous one left, so the order
 * of steps inside each test matters. Two helpers hold repeated steps: one signs in and opens a
 * booked course from My exams, the other finds a switch by the number shown in front of it on
 * screen.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>The exam jobs as a user does them, against the backend stand-in's exams.</summary>
    public class ExamJobTests : IClassFixture<Backend>
    {
        /// <summary>
        /// xUnit creates one Backend for the whole class through IClassFixture and passes it to
        /// every test's constructor; each HostSession below is opened on it.
        /// </summary>
        readonly Backend _Backend;

        public ExamJobTests(Backend backend)
        {
            _Backend = backend;
        }

        // Signs in and opens the booked exam's details from My exams.
        static void OpenBookedExam(HostSession host, string course)
        {
            // The three taps must stay in this order, since each one needs the screen the previous
            // tap returned; the last taps the course code as it is listed, e.g. TDDD38.
            host.Tap("Log in");
            host.Tap("My exams");
            host.Tap(course);
        }

        // The switch on the line after the given label.
        static string Toggle(HostSession host, string label)
        {
            // Looks in the current screen text for the label, a line break, then '[n] switch', and
            // sends 'toggle n'; e.g. 'Borrow a computer\n[12] switch: on' gives 'toggle 12'. The
            // label is escaped so a character such as '+' matches literally. Returns the screen
            // after the toggle.
            return host.Do("toggle " + Regex.Match(host.Screen, Regex.Escape(label) + @"\n\[(\d+)\] switch").Groups[1].Value);
        }

        [Fact]
        public void SearchByCourseCodeListsTheMatchingExamsAndOpensOne()
        {
            // The using block disposes the session when the test ends, also when an assertion
            // throws.
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Search exams");
                // host.Number gives the number of the field with this placeholder, and 'type'
                // writes into it; the lower-case 'tddd' must still list the upper-case TDDD
                // courses.
                host.Do("type " + host.Number("e.g. ABC123") + " tddd");
                var results = host.Tap("Search");
                Assert.Contains("TDDD38: Advanced Programming in C++", results);
                Assert.Contains("TDDD27: Advanced Web Programming", results);
                // TATA24 is an exam offered elsewhere in these tests, so its absence shows the
                // search filters the list.
                Assert.DoesNotContain("TATA24", results);

                // Tapping a result opens its details, with the exam's parts and credits and the
                // registration deadline.
                var details = host.Tap("TDDD27");
                Assert.Contains("TEN1: Written examination (3.0 hp)", details);
                Assert.Contains("Register until", details);
            }
        }

        [Fact]
        public void TodaysExamsListsOnlyTheExamsOfToday()
        {
            using (var host = new HostSession(_Backend))
            {
                var today = host.Tap("Today's exams");
                Assert.Contains("TDDE18: Programming in C++", today);
                Assert.Contains("TATA41: Calculus in One Variable 1", today);
                // TDDD12 exists (it is suggested in My exams) but is not today, so the list is
                // really limited to today.
                Assert.DoesNotContain("TDDD12", today);
            }
        }

        [Fact]
        public void MyExamsShowsBookedAndSuggestedExamsUnderTheRegistrationNotification()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                var mine = host.Tap("My exams");
                // The notification's line must be followed directly by its button, labelled either
                // Show all or Register.
                Assert.Matches(@"left to register for[^\n]*\n\[\d+\] button: (Show all|Register)", mine);
                // Each (.*\n)* lets any lines come between, so the pattern fixes only the order:
                // Booked exams, TDDE18, Suggested exams, TDDD12.
                Assert.Matches(@"Booked exams\n(.*\n)*.*TDDE18: Programming in C\+\+(.*\n)*Suggested exams\n(.*\n)*.*TDDD12: Database Technology", mine);
            }
        }

        [Fact]
        public void RegisterForAnExamThenUnregisterFromItSetAReminderAndPreBookAFullOne()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                host.Tap("My exams");
                // Regex.Match takes the first '[n] TDDD12' line on the screen and taps it by its
                // number.
                host.Do("tap " + Regex.Match(host.Screen, @"\[(\d+)\] TDDD12").Groups[1].Value);
                Assert.Contains("You are registered for TDDD12 TEN1", host.Tap("Register"));
                // OK closes the confirmation and leads to the special-needs prompt; back then
                // returns to the exam, which now offers Unregister.
                Assert.Contains("Select your special needs and save.", host.Do("answer OK"));
                Assert.Contains("button: Unregister", host.Do("back"));

                // Unregistering takes a confirmation, the Unregister answer and an OK, after which
                // Register is offered again.
                Assert.Contains("Unregister from TDDD12 TEN1", host.Tap("Unregister"));
                Assert.Contains("You are unregistered.", host.Do("answer Unregister"));
                Assert.Contains("button: Register", host.Do("answer OK"));

                // Before its registration opens, an exam is put in the phone's calendar as a reminder.
                host.Do("back");
                host.Tap("Registration opens");
                // The reminder dialog names the 'Phone' calendar; on OK the host reports the
                // request as a line starting '* open calendar at '.
                Assert.Contains("'Phone'", host.Tap("Reminder"));
                Assert.Contains("* open calendar at ", host.Do("answer OK"));

                // TATA24 is full and has no computers to lend: the pre-booking page shows the aids' count and no loan.
                host.Do("back");
                host.Tap("TATA24");
                // Register on a full exam leads to a pre-booking that is sent to the examination
                // service office instead.
                Assert.Contains("The exam is full.", host.Tap("Register"));
                Assert.Contains("Your pre-booking for TATA24 TEN1 has been sent.", host.Do("answer Send to the examination service office"));
                host.Do("answer OK");
                var preBooking = host.Tap("Close");
                // (0/4) means none of four special needs chosen; the next check allows no loan
                // option and no switch anywhere on the page.
                Assert.Matches(@"Special needs\n *\(0/4\)", preBooking);
                Assert.DoesNotMatch("Borrow a computer|switch", preBooking);
            }
        }

        [Fact]
        public void BorrowAComputerForABookedExamThenCancelIt()
        {
            using (var host = new HostSession(_Backend))
            {
                OpenBookedExam(host, "TDDD38");
                host.Tap("Borrow a computer");
                Assert.Contains("A computer is booked for TDDD38 TEN1.", host.Tap("Send to the examination service office"));
                // After OK the details show the Borrow a computer switch turned on.
                Assert.Matches(@"Borrow a computer\n\[\d+\] switch: on", host.Do("answer OK"));

                // Switching it off asks to cancel; one OK confirms and a second closes the notice,
                // after which the details show the Borrow a computer button again.
                Assert.Contains("Cancel the computer for TDDD38 TEN1?", Toggle(host, "Borrow a computer"));
                Assert.Contains("The computer for TDDD38 TEN1 is cancelled.", host.Do("answer OK"));
                Assert.Contains("button: Borrow a computer", host.Do("answer OK"));
            }
        }

        [Fact]
        public void SaveAnExamAidForABookedExamAndSeeTheTermsAids()
        {
            using (var host = new HostSession(_Backend))
            {
                OpenBookedExam(host, "TDDD38");
                // Before saving the count is 0 of 4; toggling Separate room and saving makes it 1
                // of 4.
                Assert.Matches(@"Special needs\n *\(0/4\)", host.Screen);
                host.Tap("Special needs");
                Toggle(host, "Separate room");
                Assert.Matches(@"Special needs\n *\(1/4\)", host.Tap("Save"));

                // menu, Settings and Examination aids lead to the term's list of aids.
                host.Do("menu");
                host.Tap("Settings");
                var aids = host.Tap("Examination aids");
                Assert.Contains("You are entitled to these special needs in This term:", aids);
                Assert.Contains("Computer with speech synthesis (headphones provided)", aids);
            }
        }
    }
}
