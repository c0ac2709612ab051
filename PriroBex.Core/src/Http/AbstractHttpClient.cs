/*
 * Shared request engine for the app's HTTP clients. The public wrappers pass a request factory and
 * a content reader to SendRequestInternalAsync, which sends with a fresh HttpClient, reads bodies
 * of successful responses and turns every failure into an HttpClientException. Server errors (500,
 * 502, 503, 504) and timeouts are retried while maxRetries is above zero: after a random pause the
 * factory is invoked again and the count drops by one. Subclasses adjust two hooks, the 401
 * message and whether a 412 means an outdated app. Each attempt is bracketed by the compatibility
 * service's start and finish network-operation calls and logged with its duration and outcome.
 */
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PriroBex.Core.Http
{
    public class AbstractHttpClient
    {
        /// <summary>
        /// Logger taken from the service factory once, when the type is first initialized, and
        /// shared by all subclasses.
        /// </summary>
        protected static readonly ILogService Log = ServiceFactory.Instance.LogService;

        /// <summary>
        /// The setting PRIROBEX_SERVER: when set, every request goes to that server, keeping its path and query and
        /// sending its own host in the Host header.
        /// </summary>
        static readonly string Server = Environment.GetEnvironmentVariable("PRIROBEX_SERVER");

        public AbstractHttpClient()
        {
        }

        /// <summary>
        /// Reader for text bodies; it is only handed a response on success, so the null branch is a
        /// guard.
        /// </summary>
        async Task<string> GetStringContentFromHttpResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage != null)
            {
                return await httpResponseMessage.Content.ReadAsStringAsync();
            }
            return null;
        }

        /// <summary>
        /// Sends the request asynchronous.
        /// </summary>
        /// <returns>The request asynchronous.</returns>
        /// <param name="requestProvider">Request provider.</param>
        /// <param name="timeout">Timeout. If 0, no timeout is set (not recommended).</param>
        protected async Task<string> SendRequestAsync(Func<HttpRequestMessage> requestProvider, double timeout = 16, int maxRetries = 0, AuthenticationHeaderValue authorization = null)
        {
            // Null from the reader becomes an empty string, so this wrapper never returns null to
            // callers.
            var str = await SendRequestInternalAsync<string>(GetStringContentFromHttpResponseMessage, requestProvider, timeout, maxRetries, authorization);
            return str ?? "";
        }

        async Task<Stream> GetStreamContentFromHttpResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage != null)
            {
                // The whole body is buffered into a MemoryStream because the response is disposed
                // in the finally block before the caller reads the stream.
                return new MemoryStream(await httpResponseMessage.Content.ReadAsByteArrayAsync());
            }
            return null;
        }

        /// <summary>
        /// Sends the request asynchronous.
        /// </summary>
        /// <returns>The request asynchronous.</returns>
        /// <param name="requestProvider">Request provider.</param>
        /// <param name="timeout">Timeout. If 0, no timeout is set (not recommended).</param>
        protected async Task<Stream> SendRequestAndGetContentStreamAsync(Func<HttpRequestMessage> requestProvider, double timeout = 16, int maxRetries = 0, AuthenticationHeaderValue authorization = null)
        {
            return await SendRequestInternalAsync<Stream>(GetStreamContentFromHttpResponseMessage, requestProvider, timeout, maxRetries, authorization);
        }

        protected async Task<T> SendRequestInternalAsync<T>(Func<HttpResponseMessage, Task<T>> contentReaderTaskProvider, Func<HttpRequestMessage> requestProvider, double timeout = 16, int maxRetries = 0, AuthenticationHeaderValue authorization = null)
        {
            // The factory runs again on every attempt, including each retry, because an
            // HttpRequestMessage cannot be sent twice by HttpClient; it runs before the try block,
            // so its own exceptions are not wrapped.
            var request = requestProvider.Invoke();
            if (!string.IsNullOrEmpty(Server))
            {
                // Host is set before the URI is replaced, so the header keeps the original
                // authority: a request for /a?b=1 on host A goes to the configured server at
                // /a?b=1 with Host A.
                request.Headers.Host = request.RequestUri.Authority;
                request.RequestUri = new Uri(new Uri(Server), request.RequestUri.PathAndQuery);
            }

            Log.DLog("SendRequest " + request.RequestUri, LogTag.HTTP);
            var statusCodeString = "undefined";
            // Set only on a retryable status or timeout with retries left; every other path
            // returns or throws inside the block.
            bool retry = false;
            // Timeout is in seconds (default 16); authorization is applied as a default header of
            // this per-attempt client.
            using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(timeout) })
            {
                if (authorization != null)
                {
                    httpClient.DefaultRequestHeaders.Authorization = authorization;
                }

                HttpResponseMessage httpResponseMessage = null;
                // The catch for cancellations compares the exception's token with this source's
                // token to tell a cancellation on this token from an HttpClient timeout.
                var cts = new System.Threading.CancellationTokenSource();
                var sw = Stopwatch.StartNew();
                // Paired with DidFinishNetworkOperation in finally, which runs on every exit:
                // success, throw, or falling through to a retry.
                ServiceFactory.Instance.CompatibilityService.WillStartNetworkOperation();
                try
                {
                    httpResponseMessage = await httpClient.SendAsync(request, cts.Token);
                    var code = httpResponseMessage.StatusCode;
                    statusCodeString = code.ToString();
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        // The body is read here, before finally disposes the response.
                        return await contentReaderTaskProvider(httpResponseMessage);
                    }

                    /*
                    * Handle special cases for HttpStatusCode that we want
                    * to convert into exceptions
                    */
                    if (code == HttpStatusCode.Unauthorized)
                    {
                        // The text comes from the overridable hook; this exception is built
                        // without a status code.
                        string message = On401Unauthorized(request);
                        throw new HttpClientException(HttpClientExceptionCauses.Error_401_Unauthorized, message);
                    }
                    else if (code == HttpStatusCode.PreconditionFailed)
                    {
                        // A 412 becomes OutdatedApp only when the hook returns true; otherwise it
                        // falls through and, not being retryable, ends as UnexpectedHttpError.
                        if (await Handle412PreconditionFailedAsync(request, httpResponseMessage))
                        {
                            string message = "Unsupported client version";
                            throw new HttpClientException(HttpClientExceptionCauses.OutdatedApp, message);
                        }
                    }

                    /*
					* allow retrying on 500 errors, which tends to happen from time to time
                    */
                    if (code == HttpStatusCode.InternalServerError || code == HttpStatusCode.BadGateway || code == HttpStatusCode.ServiceUnavailable || code == HttpStatusCode.GatewayTimeout)
                    {
                        // With no retries left, a server error is not retried and is thrown as
                        // UnexpectedHttpError below.
                        if (maxRetries > 0)
                        {
                            retry = true;
                        }
                    }

                    if (!retry)
                    {
                        // Example: a 404 on GET /api/x gives "Unexpected Http Error 404 NotFound
                        // (GET /api/x)", with the status code attached to the exception.
                        var method = request.Method.Method + " " + request.RequestUri.AbsolutePath;
                        throw new HttpClientException(HttpClientExceptionCauses.UnexpectedHttpError,
                            "Unexpected Http Error " + ((int)code).ToString() + " " + code.ToString() + " (" + method + ")",
                            code);
                    }
                }
                catch (HttpClientException httpClientException)
                {
                    // Exceptions raised above pass through here unchanged, so the general
                    // Exception handler below cannot rewrap them as Unknown.
                    throw httpClientException;
                }
                catch (TaskCanceledException timeoutException)
                {
                    // A token matching cts marks a cancellation on this source; any other token is
                    // treated as the HttpClient timeout.
                    if (timeoutException.CancellationToken == cts.Token)
                    {
                        statusCodeString = "Cancelled";
                        throw new HttpClientException(HttpClientExceptionCauses.Cancelled);
                    }
                    else
                    {
                        statusCodeString = "Timeout";
                        // A timeout with retries left falls through to the retry after finally;
                        // with none left it becomes a Timeout exception.
                        if (maxRetries > 0)
                        {
                            retry = true;
                        }
                        else
                        {
                            throw new HttpClientException(HttpClientExceptionCauses.Timeout, timeoutException.Message, timeoutException);
                        }
                    }
                }
                catch (System.Net.Http.HttpRequestException httpRequestException)
                {
                    statusCodeString = "HttpRequestException: " + httpRequestException.Message;
                    // Transport failures become Unknown with the original as inner exception and
                    // are never retried, unlike timeouts.
                    throw new HttpClientException(HttpClientExceptionCauses.Unknown, "SendRequestAsync failed", httpRequestException);
                }
				catch (WebException webException)
                {
                    statusCodeString = "WebException: " + webException.Message;
                    throw new HttpClientException(HttpClientExceptionCauses.Unknown, "SendRequestAsync failed", webException);
                }
                catch (Exception e)
                {
                    statusCodeString = "Exception: " + e.Message;
                    throw new HttpClientException(HttpClientExceptionCauses.Unknown, "SendRequestAsync failed", e);
                }
                finally
                {
                    // The response is disposed on every path, so content readers must finish with
                    // it before returning.
                    if (httpResponseMessage != null)
                    {
                        httpResponseMessage.Dispose();
                    }
                    ServiceFactory.Instance.CompatibilityService.DidFinishNetworkOperation();
                    sw.Stop();
                    // The log line records the final outcome string: a status name, Cancelled,
                    // Timeout or the exception text.
                    Log.DLog("SendRequest " + request.RequestUri + " " + sw.ElapsedMilliseconds  + "ms (" + statusCodeString + ")", LogTag.HTTP);
                }
            }

            // Reached only when retry was set; maxRetries 2 allows up to three attempts, each with
            // a newly built request.
            if (retry)
            {
                var rand = new Random();
                // Random.Next(500) yields 0 to 499, so each retry waits between 750 and 1249 ms.
                await Task.Delay(750 + rand.Next(500));
                return await SendRequestInternalAsync(contentReaderTaskProvider, requestProvider, timeout, maxRetries - 1, authorization);
            }

            /* This should never happen, all code paths should either return a value or throw an exception */
            throw new Exception("SendRequestAsync: not all code paths return a value");
        }

        /// <summary>
        /// Default 401 text; subclasses can replace it, and the base wraps the result in an
        /// Error_401_Unauthorized exception.
        /// </summary>
        virtual protected string On401Unauthorized(HttpRequestMessage request)
        {
            return "401 Unauthorized";
        }

        /// <summary>
        /// By default a 412 never means an outdated app, so it ends as an unexpected HTTP error.
        /// </summary>
        virtual protected async Task<bool> Handle412PreconditionFailedAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            return await System.Threading.Tasks.Task.Run<bool>(() => false);
        }
    }
}
