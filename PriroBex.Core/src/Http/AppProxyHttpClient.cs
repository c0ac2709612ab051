/*
 * Client for the app's proxy API and resource host. Each Perform method builds a request factory
 * for a GET or POST, and the SendRequest methods declared here hide the base ones and wrap that
 * factory. The wrapped factory adds any test override headers and a set of client-context headers,
 * then the request is sent with a bearer token from the authentication service. Because the
 * wrapped factory runs on each attempt, retries get fresh headers and timestamps, while the token
 * is read once per call. A 412 whose body mentions an unsupported client version is reported to
 * the app version service and surfaces as an OutdatedApp exception.
 */
using PriroBex.Core.Service;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using PriroBex.Core.Dependencies;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Globalization;

namespace PriroBex.Core.Http
{
    public class AppProxyHttpClient : AbstractHttpClient
    {
        /// <summary>
        /// Shared instance; the class holds no per-instance state, so one client can serve all
        /// callers.
        /// </summary>
        public static readonly AppProxyHttpClient Instance = new AppProxyHttpClient();

        /*
         * HTTP headers with info about the client context that the server logs
         */

        public const string ClientTimeKey = "X-prirobex-client-time";
        public const string ClientDeviceModelNameKey = "X-prirobex-client-device-model-name";
        public const string ClientOSNameKey = "X-prirobex-client-os-name";
        public const string ClientOSVersionKey = "X-prirobex-client-os-version";
        public const string ClientOSLocaleKey = "X-prirobex-client-os-locale";
        public const string ClientAppIdKey = "X-prirobex-client-app-id";
        public const string ClientAppNameKey = "X-prirobex-client-app-name";
        public const string ClientAppVersionKey = "X-prirobex-client-app-version";
        public const string ClientAppLocaleKey = "X-prirobex-client-app-locale";

        public AppProxyHttpClient()
        {
        }

        /// <summary>
        /// Read from the authentication service on each call, so a changed token is used by the
        /// next request.
        /// </summary>
        string Token
        {
            get
            {
                return ServiceFactory.Instance.AuthenticationService.LogonToken;
            }
        }

        /// <summary>
        /// Paths are appended to these bases as plain strings, so a path starting with a slash
        /// would produce a double slash after the trailing one.
        /// </summary>
        string ApiBaseUrl
        {
            get { return "https://appproxy.example/api/"; }
        }

        string ResourceBaseUrl
        {
            get { return "https://appproxy.example/Resources/"; }
        }

        /// <summary>
        /// An absolute URL is used as given; a relative path makes new Uri throw a FormatException
        /// and is appended to ApiBaseUrl instead, and a null path yields the API base itself.
        /// </summary>
        Uri UriForPath(string path, string baseUrl)
        {
            try
            {
                return new Uri(path);
            }
            catch (FormatException)
            {
                /* Try again with baseUrl, this exception is thrown if we pass a relative path */
            }
            catch (ArgumentNullException)
            {
                /* Try again with baseUrl, this exception is thrown if we pass a null path, which probably means path is empty */
            }
            return new Uri(ApiBaseUrl + path);
        }

        /// <summary>
        /// Builds an escaped query in dictionary enumeration order, e.g. {a: "x y", b: "1"} gives
        /// "?a=x%20y&amp;b=1"; httpGetParams must not be null, since its Count is read directly.
        /// </summary>
        public async Task<string> PerformGetAsync(string path, Dictionary<string, string> httpGetParams, double timeout = 16, int maxRetries = 0)
        {
            string queryString = "";
            if (httpGetParams.Count > 0)
            {
                var builder = new StringBuilder("?");
                var first = true;
                foreach (var kvp in httpGetParams)
                {
                    builder.AppendFormat(first ? "{0}={1}" : "&{0}={1}", Uri.EscapeDataString(kvp.Key), Uri.EscapeDataString(kvp.Value));
                    first = false;
                }
                queryString = builder.ToString();
            }
            // The path is always appended to ApiBaseUrl, and the Uri is built when the factory
            // runs, so a malformed result throws from the send call itself.
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = new Uri(ApiBaseUrl + path + queryString),
                Method = HttpMethod.Get
            };
            
            return await SendRequestAsync(requestProvider, timeout, maxRetries);
        }

        public async Task<string> PerformGetAsync(string path, double timeout = 16, int maxRetries = 0)
        {
            // Unlike the dictionary overload, the path goes through UriForPath once, so absolute
            // URLs are accepted here.
            var requestUri = UriForPath(path, ApiBaseUrl);
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = requestUri,
                Method = HttpMethod.Get
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries);
        }
        
        /// <summary>
        /// Paths are resolved against ResourceBaseUrl rather than the API base, and the body comes
        /// back as text.
        /// </summary>
        public async Task<string> PerformGetResourceAsync(string path, double timeout = 16, int maxRetries = 0)
        {
            var url = ResourceBaseUrl + path;
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries);
        }

        /// <summary>
        /// Same resource address as above, but the body is returned as a fully buffered stream.
        /// </summary>
        public async Task<System.IO.Stream> PerformGetResourceStreamAsync(string path, double timeout = 16, int maxRetries = 0)
        {
            var url = ResourceBaseUrl + path;
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get
            };
            return await SendRequestAndGetContentStreamAsync(requestProvider, timeout, maxRetries);
        }

        /// <summary>
        /// POST with no body, addressed relative to ApiBaseUrl.
        /// </summary>
        public async Task<string> PerformPostAsync(string path, double timeout = 16, int maxRetries = 0)
        {
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = new Uri(ApiBaseUrl + path),
                Method = HttpMethod.Post
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries);
        }
        
        public async Task<string> PerformJsonPostAsync(string path, string jsonBody, double timeout = 16, int maxRetries = 0)
        {
            // A new StringContent is created with each request, so a retried POST resends the same
            // UTF-8 JSON body.
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = new Uri(ApiBaseUrl + path),
                Method = HttpMethod.Post,
                Content = new StringContent(jsonBody, Encoding.UTF8, "application/json")
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries);
        }

        public new async Task<string> SendRequestAsync(Func<HttpRequestMessage> sourceRequestProvider, double timeout = 16, int maxRetries = 0)
        {
            // Wraps the caller's factory so that overrides and log headers are added to every
            // attempt's fresh request.
            Func<HttpRequestMessage> requestProvider = () =>
            {
                var request = sourceRequestProvider.Invoke();

                /* Overrides */
                var overrideLin = TestService.Instance.OverrideLIN;
                // Each test override is added as a header only when TestService returns a non-null
                // value for it.
                var overrideNin = TestService.Instance.OverrideNIN;
                var overrideDateString = TestService.Instance.OverrideDateString;
                if (overrideLin != null)
                {
                    request.Headers.Add("override_lin", overrideLin);
                }
                if (overrideNin != null)
                {
                    request.Headers.Add("override_nin", overrideNin);
                }
                if (overrideDateString != null)
                {
                    request.Headers.Add("override_date", overrideDateString);
                }
                // Added inside the factory, so each retry carries its own client-time value.
                AddLogHeaders(request);
                return request;
            };
            
            // The token is read once here, so every retry of this call uses the same bearer value;
            // the four-argument call resolves to the base overload.
            var authorization = new AuthenticationHeaderValue("Bearer", Token);
            return await SendRequestAsync(requestProvider, timeout, maxRetries, authorization);
        }
        
        public async Task<Stream> SendRequestAndGetContentStreamAsync(Func<HttpRequestMessage> sourceRequestProvider, double timeout = 16, int maxRetries = 0)
        {
            // Same wrapping as SendRequestAsync, but the body is returned as a buffered stream.
            Func<HttpRequestMessage> requestProvider = () =>
            {
                var request = sourceRequestProvider.Invoke();

                /* Overrides */
                var overrideLin = TestService.Instance.OverrideLIN;
                var overrideNin = TestService.Instance.OverrideNIN;
                var overrideDateString = TestService.Instance.OverrideDateString;
                if (overrideLin != null)
                {
                    request.Headers.Add("override_lin", overrideLin);
                }
                if (overrideNin != null)
                {
                    request.Headers.Add("override_nin", overrideNin);
                }
                if (overrideDateString != null)
                {
                    request.Headers.Add("override_date", overrideDateString);
                }
                AddLogHeaders(request);
                return request;
            };

            var authorization = new AuthenticationHeaderValue("Bearer", Token);
            return await SendRequestAndGetContentStreamAsync(requestProvider, timeout, maxRetries, authorization);
        }

        protected override string On401Unauthorized(HttpRequestMessage request)
        {
            // The message includes the full request URL; the base throws it as an
            // Error_401_Unauthorized exception.
            return "Invalidating token, server did return 401 Unauthorized, url=" + request.RequestUri;
        }
        
        protected async override Task<bool> Handle412PreconditionFailedAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            /* We use 412 Precondition failed to indicate the client app is outdated, and needs to update */
            var body = await response.Content.ReadAsStringAsync();
            // Substring match on the body; any other 412 returns false, so the base reports it as
            // an unexpected HTTP error.
            bool returnErrorUnsupportedClientVersion = body.Contains("Unsupported client version");
            if (returnErrorUnsupportedClientVersion)
            {
                // AppStore blocking
                ServiceFactory.Instance.AppVersionService.AppProxyDidReturnUnsupportedClientVersionError();
            }
            return returnErrorUnsupportedClientVersion;
        }

        /// <summary>
        /// Each value falls back to an empty string when missing, so all nine context headers are
        /// always present.
        /// </summary>
        void AddLogHeaders(HttpRequestMessage request)
        {
            // Local time with its UTC offset, in invariant culture, as
            // year-month-dayThour:minute:second followed by an offset such as +02:00.
            var clientTimeUtf8String = (@"" + DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz", CultureInfo.InvariantCulture));
            request.Headers.Add(ClientTimeKey, clientTimeUtf8String);

            var deviceModelNameUtf8 = ServiceFactory.Instance.CompatibilityService.GetDeviceModelName();
            request.Headers.Add(ClientDeviceModelNameKey, deviceModelNameUtf8 ?? string.Empty);

            var osNameUtf8 = ServiceFactory.Instance.CompatibilityService.GetOsName();
            request.Headers.Add(ClientOSNameKey, osNameUtf8 ?? string.Empty);

            var osVersionUtf8 = ServiceFactory.Instance.CompatibilityService.GetOsVersion();
            request.Headers.Add(ClientOSVersionKey, osVersionUtf8 ?? string.Empty);

            var currentOSCultureInfo = ServiceFactory.Instance.LocalizationService.GetOsCultureInfo();
            // The locale headers carry a culture's Name, such as the OS locale name; a null
            // culture gives an empty value.
            request.Headers.Add(ClientOSLocaleKey, currentOSCultureInfo?.Name ?? string.Empty);

            var appIdUtf8 = ServiceFactory.Instance.CompatibilityService.GetAppId();
            request.Headers.Add(ClientAppIdKey, appIdUtf8 ?? string.Empty);

            var appNameUtf8 = ServiceFactory.Instance.CompatibilityService.GetAppName();
            request.Headers.Add(ClientAppNameKey, appNameUtf8 ?? string.Empty);

            var appVersionUtf8 = ServiceFactory.Instance.CompatibilityService.GetAppVersion();
            request.Headers.Add(ClientAppVersionKey, appVersionUtf8 ?? string.Empty);

            var currentAppCultureInfo = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo();
            request.Headers.Add(ClientAppLocaleKey, currentAppCultureInfo?.Name ?? string.Empty);
        }
    }
}
