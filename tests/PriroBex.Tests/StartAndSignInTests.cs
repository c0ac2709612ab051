/*
 * Starts the app in a HostSession against the class-shared Backend and checks the anonymous start,
 * signing in and signing out. The sign-out test also reads the user token from the session's
 * shared preferences file and shows the Backend refuses it after logout. It then starts a second
 * session on a data folder that holds only that token.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using PriroBex.Core.Service;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>The program started as a user starts it, against the backend stand-in.</summary>
    public class StartAndSignInTests : IClassFixture<Backend>
    {
        /// <summary>
        /// xUnit creates one Backend for the class and passes it to each test's constructor.
        /// </summary>
        readonly Backend _Backend;

        public StartAndSignInTests(Backend backend)
        {
            _Backend = backend;
        }

        [Fact]
        public void StartsToTheHomePageWithTheMenuOfAnAnonymousUser()
        {
            using (var host = new HostSession(_Backend))
            {
                // Before any command the screen offers Log in and New student?, and no Log out.
                Assert.Contains("Log in", host.Screen);
                Assert.Contains("New student?", host.Screen);
                Assert.DoesNotContain("Log out", host.Screen);

                // After 'menu' the home page shows the anonymous greeting and the campus bus
                // entry.
                var home = host.Do("menu");
                Assert.Contains("Hi!", home);
                Assert.Contains("Campus bus", home);
            }
        }

        [Fact]
        public void LogInThroughTheSignInPageEndsWithTheWelcomeAndTheLoggedInMenu()
        {
            using (var host = new HostSession(_Backend))
            {
                // Tapping Log in gets through sign-in with no other input and returns the
                // logged-in menu.
                var menu = host.Tap("Log in");
                Assert.Contains("Log out", menu);
                Assert.Contains("Room booking", menu);

                var home = host.Do("menu");
                Assert.Contains("Welcome, Anna!", home);
                // An element with an image shows its file name in parentheses after its text.
                Assert.Contains("Log out (logout.png)", home);
                Assert.Contains("Welcome to a new term", home);
                Assert.DoesNotContain("Registration for re-exams is closed", home);
            }
        }

        [Fact]
        public void LogOutAfterItsConfirmationReturnsToTheAnonymousMenuAndTheTokenIsRefused()
        {
            using (var host = new HostSession(_Backend))
            {
                host.Tap("Log in");
                // The token is read from the JSON prefs file under AuthenticationService's key
                // before logging out, to be used afterwards.
                var userToken = (string)JObject.Parse(File.ReadAllText(Path.Combine(host.DataFolder, "shared_prefs", "SPrirobex.json")))
                    [AuthenticationService.UserTokenStorageKey];

                Assert.Contains("Are you sure you want to log out?", host.Tap("Log out"));
                var home = host.Do("answer 1");
                Assert.Contains("Log in", home);
                Assert.Contains("Hi!", home);

                // Sent to the Backend's address with the auth service's name in the Host header
                // and the old token as bearer; 401 shows the token is now refused.
                var renew = new HttpRequestMessage(HttpMethod.Get, _Backend.Address + "/oauth/token");
                renew.Headers.Host = "mobileauth.example";
                renew.Headers.Add("Authorization", "Bearer " + userToken);
                Assert.Equal(HttpStatusCode.Unauthorized, new HttpClient().Send(renew).StatusCode);

                // A phone that still holds the refused token starts logged out.
                var folder = host.DataFolder + "-refused";
                Directory.CreateDirectory(Path.Combine(folder, "shared_prefs"));
                File.WriteAllText(Path.Combine(folder, "shared_prefs", "SPrirobex.json"),
                    new JObject { [AuthenticationService.UserTokenStorageKey] = userToken }.ToString());
                // A second session started on that folder.
                using (var again = new HostSession(_Backend, folder))
                {
                    Assert.Contains("You have been logged out.", again.Screen);
                    Assert.DoesNotContain("Log out", again.Screen);
                }
            }
        }
    }
}
