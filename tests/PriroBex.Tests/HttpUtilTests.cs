/*
 * Checks the HTTP helpers in three groups: the user message for each HttpClientException cause,
 * which failures after a request reach the app's log and at what level, and the form and JSON
 * encoding and decoding. The logging test reads AppRun.App first and then finds its own line in
 * log.txt under Host.DataFolder by a fresh token carried in the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using PriroBex.Droid;
using Xunit;

namespace PriroBex.Tests
{
    public class HttpUtilTests
    {
        [Theory]
        [InlineData(HttpClientExceptionCauses.Error_401_Unauthorized, "You need to log in.")]
        [InlineData(HttpClientExceptionCauses.Timeout, "The request timed out.")]
        [InlineData(HttpClientExceptionCauses.ConnectionLost, "The connection was lost.")]
        [InlineData(HttpClientExceptionCauses.OutdatedApp, "This app version is outdated. Please update the app.")]
        [InlineData(HttpClientExceptionCauses.UnexpectedHttpError, "An unknown error occurred.")]
        public void EachCauseGivesItsMessage(HttpClientExceptionCauses cause, string expected)
        {
            string message;
            // The message comes back through the out parameter.
            HttpUtil.HandleAppProxyHttpClientException(new HttpClientException(cause), out message);

            Assert.Equal(expected, message);
        }

        /// <summary>
        /// Unauthorized and Timeout are never logged, nor are unexpected errors whose WebException
        /// wraps a SocketException or has a NameResolutionFailure message; other unexpected errors
        /// log as warnings, and an exception that is not an HttpClientException logs as an error.
        /// </summary>
        [Theory]
        [InlineData(HttpClientExceptionCauses.Error_401_Unauthorized, null, null)]
        [InlineData(HttpClientExceptionCauses.Timeout, null, null)]
        [InlineData(HttpClientExceptionCauses.UnexpectedHttpError, "socket", null)]
        [InlineData(HttpClientExceptionCauses.UnexpectedHttpError, "NameResolutionFailure", null)]
        [InlineData(HttpClientExceptionCauses.UnexpectedHttpError, "The remote server returned an error", "W")]
        [InlineData(HttpClientExceptionCauses.UnexpectedHttpError, null, "W")]
        [InlineData(null, null, "E")]
        public void OnlyUnexpectedFailuresAreReportedToTheLog(HttpClientExceptionCauses? cause, string inner, string loggedAs)
        {
            // Only the getter's side effect is wanted; its value is discarded.
            _ = AppRun.App;
            // A 32 hex digit Guid without dashes, different for each case, so the search below can
            // find only this case's line.
            var token = Guid.NewGuid().ToString("N");
            // 'socket' gives a WebException wrapping a SocketException, any other text becomes the
            // WebException's message, and null gives no inner exception.
            var webException = inner == null ? null
                : inner == "socket" ? new WebException("x", new SocketException()) : new WebException(inner);
            // A null cause makes a plain Exception instead of an HttpClientException.
            var exception = cause.HasValue ? new HttpClientException(cause.Value, token, webException) : new Exception(token);

            HttpUtil.HandleExceptionAfterHttpRequest(exception);

            // Array.Find returns null when no line holds the token, which is what the unlogged
            // cases expect.
            var line = Array.Find(File.ReadAllLines(Path.Combine(Host.DataFolder, "log.txt")), l => l.Contains(token));
            if (loggedAs == null)
                Assert.Null(line);
            else
                Assert.Contains(" " + loggedAs + " [GENERAL] " + (loggedAs == "E" ? "Error" : "Warning") + " in ", line);
        }

        [Fact]
        public void FormEncodingEscapesEverythingButUnreservedCharactersAsUtf8AndDecodesBack()
        {
            var values = new Dictionary<string, string>
            {
                { "redirect_uri", "app://cb?x=1&y=2" }, { "name", "Åsa Öberg+" }, { "empty", "" }, { "safe", "A-z_0.9~" }
            };

            var encoded = HttpUtil.FormEncode(values);

            // Reserved and non-ASCII characters become %XX of their UTF-8 bytes, e.g. Å as %C3%85,
            // and a space becomes %20 rather than '+'; letters, digits and -_.~ stay, and an empty
            // value still writes 'empty='.
            Assert.Equal("redirect_uri=app%3A%2F%2Fcb%3Fx%3D1%26y%3D2&name=%C3%85sa%20%C3%96berg%2B&empty=&safe=A-z_0.9~", encoded);
            // Decoding the encoded text gives back the same dictionary.
            Assert.Equal(values, HttpUtil.FormDecode(encoded));
        }

        /// <summary>
        /// One leading '?' or '#' is dropped, %XX escapes are decoded, and a key without '=' maps
        /// to an empty value.
        /// </summary>
        [Theory]
        [InlineData("?code=abc%2Fdef&state=x%20y&flag")]
        [InlineData("#code=abc%2Fdef&state=x%20y&flag")]
        [InlineData("code=abc%2Fdef&state=x%20y&flag")]
        public void FormDecodingDropsOneLeadingQueryOrFragmentMarkAndGivesAPairWithoutValueAnEmptyOne(string encoded)
        {
            Assert.Equal(new Dictionary<string, string> { { "code", "abc/def" }, { "state", "x y" }, { "flag", "" } }, HttpUtil.FormDecode(encoded));
        }

        [Fact]
        public void JsonDecodingGivesEachNonNullMemberAsTextAndRefusesWhatIsNotAnObject()
        {
            // A number becomes its text '3600', the null member is left out, and the empty string
            // is kept.
            var decoded = HttpUtil.JsonDecode(@"{ ""access_token"": ""a+b/c="", ""expires_in"": 3600, ""refresh_token"": null, ""scope"": """" }");

            Assert.Equal(new Dictionary<string, string> { { "access_token", "a+b/c=" }, { "expires_in", "3600" }, { "scope", "" } }, decoded);
            // Text that is not JSON and a JSON array both throw some JsonException subclass, hence
            // ThrowsAny.
            Assert.ThrowsAny<JsonException>(() => HttpUtil.JsonDecode("access_token=abc"));
            Assert.ThrowsAny<JsonException>(() => HttpUtil.JsonDecode(@"[ ""access_token"" ]"));
        }
    }
}
