/*
 * Client for arbitrary absolute URLs. It builds POST or GET requests and sends them through the
 * base engine with an optional caller-supplied authorization header. Apart from an optional
 * User-Agent, it adds no headers of its own.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Collections.Generic;

namespace PriroBex.Core.Http
{
    public class SimpleHttpClient : AbstractHttpClient
    {
        public SimpleHttpClient()
        {
        }

        /// <summary>
        /// Shared instance; the class holds no per-instance state.
        /// </summary>
        public static readonly SimpleHttpClient Instance = new SimpleHttpClient();

        /// <summary>
        /// Body and content type go out as UTF-8 StringContent, rebuilt for every attempt, so
        /// retries resend the same body.
        /// </summary>
        public async Task<string> PerformPostAsync(Uri uri, string body, string contentType, double timeout = 16, int maxRetries = 0, AuthenticationHeaderValue authorization = null)
        {
            Func<HttpRequestMessage> requestProvider = () => new HttpRequestMessage
            {
                RequestUri = uri,
                Method = HttpMethod.Post,
                Content = new StringContent(body, Encoding.UTF8, contentType)
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries, authorization);
        }

        /// <summary>
        /// Unlike the proxy client, a null or empty urlParams gives no query string, and the
        /// escaped query is appended to the uri's AbsoluteUri as text.
        /// </summary>
        public async Task<string> PerformGetAsync(Uri uri, Dictionary<string, string> urlParams, double timeout = 16, int maxRetries = 0, AuthenticationHeaderValue authorization = null, string userAgent = null)
        {
            string queryString = "";
            if (urlParams != null && urlParams.Count > 0)
            {
                var builder = new StringBuilder("?");
                var first = true;
                foreach (var kvp in urlParams)
                {
                    builder.AppendFormat(first ? "{0}={1}" : "&{0}={1}", Uri.EscapeDataString(kvp.Key), Uri.EscapeDataString(kvp.Value));
                    first = false;
                }
                queryString = builder.ToString();
            }
            Func<HttpRequestMessage> requestProvider = () =>
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(uri.AbsoluteUri + queryString),
                    Method = HttpMethod.Get
                };
                // The User-Agent header is added only when given, inside the factory, so each
                // retry carries it too.
                if (userAgent != null)
                {
                    request.Headers.Add("User-Agent", userAgent);
                }
                return request;
            };
            return await SendRequestAsync(requestProvider, timeout, maxRetries, authorization);
        }
    }
}
