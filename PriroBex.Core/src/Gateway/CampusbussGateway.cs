/*
 * Fetches bus departures for a stop and route details, trying the local Campusbuss client first
 * and falling back to the app proxy's campusbuss REST endpoints. Each public method checks login,
 * runs the client call through Exec, which turns the client's known exceptions into a result code
 * on a response wrapper, and returns the results when that code is Success. On a non-success code
 * or an exception it logs, hands the exception to HttpUtil, then calls the proxy through
 * PerformCallWithAuthenticationAsync. A bad proxy result code becomes an HttpClientException via
 * CheckCampusbussResultCode. Both paths yield the same GenericRestResponseDTO shape, so they are
 * checked the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using AlbeNor.Model.API.Campusbuss;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Newtonsoft.Json;
using Evdevan.Campusbuss.Model;
using Evdevan.Campusbuss.Client;
using System.IO;
using System.Globalization;
using PriroBex.Core.Service;
using PriroBex.Core.Model;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Gateway
{
    public class CampusbussGateway : GatewayBase
    {
        /// <summary>
        /// Client used for the first attempt of every lookup; created once in the constructor and
        /// shared by both public methods.
        /// </summary>
        private CampusbussClient _CBClient;

        /// <summary>
        /// The config goes straight to the client; the proxy path below does not use it and talks
        /// to AppProxyHttpClient.Instance instead.
        /// </summary>
        public CampusbussGateway(CampusbussConfig campusbussConfig)
        {
            _CBClient = new CampusbussClient(campusbussConfig);
        }

        /// <summary>
        /// Returns up to limit departures (default 10) for the stop, optionally narrowed to one
        /// platform and a point in time; the same four arguments go to both the client and the
        /// proxy attempt, so each path gets an identical query.
        /// </summary>
        public async Task<IEnumerable<CBDeparture>> 
            GetDeparturesAsync(int busStopId, string busStopPlatform = null,
                               DateTime? when = null, int limit = 10)
        {
            try
            {
                // This check sits inside the try, so when not logged in the thrown 401 is caught
                // below like any other client failure: it is logged, handed to HttpUtil, and
                // control continues to the proxy call unless that handler throws.
                if(!ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
                {
                    throw new HttpClientException(HttpClientExceptionCauses.Error_401_Unauthorized, "Not logged in");
                }
                // Implement a local fallback: first try with local CBClient, 
                // in case of failures, query API instead
                var cbResult = await GetDeparturesFromCBClientAsync(
                    busStopId,busStopPlatform,when,limit);
                // Exec sets Success only when the client call returned normally, so results here
                // is the client's list or an empty list; an empty list is returned as is and does
                // not trigger the fallback.
                if (cbResult.metadata.customResult.ResultCode == CampusbussResultCode.Success)
                {
                    return cbResult.results;
                }
                // A non-success code here comes from Exec mapping a reachability, contract or
                // internal Campusbuss exception; it is only logged, and the proxy is tried next.
                ServiceFactory.Instance.LogService.WLog("CBClient.GetDeparturesFromAsync failed with code=" + cbResult.metadata.customResult.ResultCode.Name, LogTag.HTTP);
            }
            catch(Exception e)
            {
                ServiceFactory.Instance.LogService.WLog("CBClient.GetDeparturesFromAsync failed", e, LogTag.HTTP);
                // Reported at warning severity; if this returns, execution falls through to the
                // proxy call.
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
            }

            // Fallback path: unlike the client attempt, this runs inside the 401 retry of
            // PerformCallWithAuthenticationAsync and its exceptions are not caught here, so they
            // reach the caller.
            var response = await GetDeparturesFromAppProxyAsync(busStopId,busStopPlatform,when,limit); 
            // Throws for any non-success proxy code; on Success it returns and the proxy's results
            // are passed on.
            CheckCampusbussResultCode(response.metadata.customResult.ResultCode);
            return response.results;
        }

        /// <summary>
        /// Looks up one route by id with the same login check and client-then-proxy order as
        /// GetDeparturesAsync; both paths carry the route as a sequence and the first element is
        /// returned, or null if the sequence is empty or null.
        /// </summary>
        public async Task<CBRoute> 
        GetRouteInformationAsync(string routeId)
        {
            try
            {
                if (!ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
                {
                    throw new HttpClientException(HttpClientExceptionCauses.Error_401_Unauthorized, "Not logged in");
                }
                var cbResult = await GetRouteInformationFromCBClientAsync(routeId);
                if (cbResult.metadata.customResult.ResultCode == CampusbussResultCode.Success)
                {
                    // The client path wraps its single route in a one-element array, so this
                    // yields that route, which is null only if the client returned null.
                    return cbResult.results?.FirstOrDefault();
                }
                ServiceFactory.Instance.LogService.WLog("CBClient.GetRouteInformationAsync failed with code=" + cbResult.metadata.customResult.ResultCode.Name, LogTag.HTTP);
            }
            catch (Exception e)
            {
                ServiceFactory.Instance.LogService.WLog("CBClient.GetRouteInformationAsync failed", e, LogTag.HTTP);
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
            }

            var response = await GetRouteInformationFromAppProxyAsync(routeId);
            CheckCampusbussResultCode(response.metadata.customResult.ResultCode);
            return response.results?.FirstOrDefault();
        }

        /// <summary>
        /// Maps a proxy result code to an exception: ReachabilityError becomes ConnectionLost,
        /// ContractError becomes Unknown with a parse message, any other non-success code becomes
        /// Unknown with an internal-error message, and Success returns without throwing.
        /// </summary>
        private void CheckCampusbussResultCode(CampusbussResultCode resultCode)
        {
            if(CampusbussResultCode.ReachabilityError.Equals(resultCode))
            {
                throw new HttpClientException(HttpClientExceptionCauses.ConnectionLost, "www.ostgotatrafiken.se was not reachable");
            }
            else if (CampusbussResultCode.ContractError.Equals(resultCode))
            {
                throw new HttpClientException(HttpClientExceptionCauses.Unknown, "Unable to parse reponse data from www.ostgotatrafiken.se");
            }
            else if(!CampusbussResultCode.Success.Equals(resultCode))
            {
                throw new HttpClientException(HttpClientExceptionCauses.Unknown, "Internal Error");
            }
        }


        /// <summary>
        /// Builds the proxy GET for departures: the stop id goes in the path, platform and time are
        /// added as query parameters only when given, and limit is always sent.
        /// </summary>
        private async Task<GenericRestResponseDTO<CBDeparture, CampusbussResult>> 
            GetDeparturesFromAppProxyAsync(int busStopId, string busStopPlatform = null,
                                           DateTime? when = null, int limit = 10)
        {
            var uri = $"campusbuss/v1/busstop/{busStopId}/departures";
            var httpParams = new Dictionary<string, string>();
            if(busStopPlatform != null)
            {
                httpParams.Add("busStopPlatform", busStopPlatform);
            }
            if (when != null)
            {
                // Invariant culture and a fixed pattern with no offset or fractions, so 8:05 pm is
                // sent with the time part T20:05:00 whatever the device locale or the value's
                // Kind.
                httpParams.Add("when", when.Value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss", CultureInfo.InvariantCulture));
            }
            // Invariant culture keeps the digits plain, so the default limit is sent as 10.
            httpParams.Add("limit", limit.ToString(CultureInfo.InvariantCulture));

            // If the first attempt ends in a 401 and the token is invalidated, this lambda runs
            // again and repeats the same GET with the same uri and parameters.
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var content = await AppProxyHttpClient.Instance.PerformGetAsync(uri, httpParams, 12);
                return JsonConvert.DeserializeObject<GenericRestResponseDTO<CBDeparture, CampusbussResult>>(content);
            });
        }

        private async Task<GenericRestResponseDTO<CBRoute, CampusbussResult>> 
            GetRouteInformationFromAppProxyAsync(string routeId)
        {
            // The route id is part of the path; the empty dictionary means no query parameters are
            // sent.
            var uri = $"campusbuss/v1/route/{routeId}";
            var httpParams = new Dictionary<string, string>();

            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var content = await AppProxyHttpClient.Instance.PerformGetAsync(uri, httpParams, 12);
                return JsonConvert.DeserializeObject<GenericRestResponseDTO<CBRoute, CampusbussResult>>(content);
            });
        }

        /// <summary>
        /// Runs a client call and wraps its outcome in the same response DTO the proxy returns, so
        /// callers test one result code for both paths. The code starts as InternalError and is
        /// replaced only by a non-null code from the call; the three known Campusbuss exceptions
        /// map to their codes with an empty result list, while other Campusbuss exceptions and all
        /// non-Campusbuss exceptions leave this method.
        /// </summary>
        private async Task<GenericRestResponseDTO<TResult, CampusbussResult>>
            Exec<TResult>(
                Func<Task<Tuple<CampusbussResultCode, IEnumerable<TResult>>>> function)
        {
            GenericRestResponseDTO<TResult, CampusbussResult> result = null;

            var resultCode = CampusbussResultCode.InternalError;
            try
            {
                var d = await function();
                // A null sequence from the call is replaced by an empty list, so the DTO is never
                // built from null.
                result = new GenericRestResponseDTO<TResult, CampusbussResult>(d.Item2 ?? new List<TResult>());
                // A null code keeps InternalError; both callers in this class always return
                // Success here.
                if (d.Item1 != null)
                {
                    resultCode = d.Item1;
                }
            }
            catch (CampusbussException e)
            {
                result = new GenericRestResponseDTO<TResult, CampusbussResult>(new List<TResult>());
                if (e is CampusbussReachabilityException)
                {
                    resultCode = CampusbussResultCode.ReachabilityError;
                }
                else if (e is CampusbussContractException)
                {
                    resultCode = CampusbussResultCode.ContractError;
                }
                else if (e is CampusbussInternalErrorException)
                {
                    resultCode = CampusbussResultCode.InternalError;
                }
                else
                {
                    // Campusbuss exceptions of other subtypes are not mapped; they propagate, and
                    // the public methods above catch them as a client failure and fall back to the
                    // proxy.
                    throw e;
                }
            }

            // Set result status
            result.metadata.customResult = new CampusbussResult()
            {
                ResultCode = resultCode
            };
            return result;
        }

        private async Task<GenericRestResponseDTO<CBDeparture, CampusbussResult>> 
            GetDeparturesFromCBClientAsync(int busStopId, string busStopPlatform = null,
                                                     DateTime? when = null, int limit = 10)
        {
            // The client takes an array of platforms; one given platform becomes a one-element
            // array and no platform becomes null rather than an empty array.
            string[] busStopPlatforms = busStopPlatform != null ? new string[] { busStopPlatform } : null;
            return await Exec(
                async () =>
                {
                    var r = await _CBClient.GetDeparturesFromAsync(busStopId,busStopPlatforms,when,limit);
                    return Tuple.Create(CampusbussResultCode.Success,(IEnumerable<CBDeparture>)r);
                });
        }

        private async Task<GenericRestResponseDTO<CBRoute, CampusbussResult>> 
        GetRouteInformationFromCBClientAsync(string routeId)
        {
            return await Exec(
                async () =>
                {
                    var r = await _CBClient.GetRouteInformationAsync(routeId);
                    // Wrapped as a one-element array so Exec can handle the single route like a
                    // list result.
                    return Tuple.Create(CampusbussResultCode.Success, (IEnumerable<CBRoute>)new CBRoute[] { r });
                });
        }
    }
}
