/*
 * Calls the app proxy's schedule endpoints: searches for course events and student groups, reading
 * and saving the user's criteria, fetching the schedule URL and the schedule events, and probing a
 * URL. Every call except the probe goes through PerformCallWithAuthenticationAsync, so a request
 * may be sent twice after a 401, and its JSON body is deserialized with Newtonsoft. Optional
 * arguments add query parameters only when set. The probe instead catches exceptions and
 * classifies them into a TryScheduleProxyResult.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using AlbeNor.Model.API.Schema;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Newtonsoft.Json;
using Evdevan.Campusbuss.Model;
using System.Threading;
using System.Globalization;
using PriroBex.Core.Service;
using Evdevan.Campusbuss.Client;
using AlbeNor.Model.API.Cal;

namespace PriroBex.Core.Gateway
{
    public class ScheduleGateway : GatewayBase
    {
        public ScheduleGateway() : base()
        {
        }

        /// <summary>
        /// Thin wrapper over PeformSearchAsync; only the endpoint path and result item type set it
        /// apart from the student group search.
        /// </summary>
        public async Task<GenericRestResponseDTO<SBCourseEventWithGroupsDTO, object>>
            PeformSearchCourseEventsAsync(string searchTerm, long? offset = null, long? limit = null)
        {
            return await PeformSearchAsync<SBCourseEventWithGroupsDTO>(
                "schedule/v1/courseEvents/search", searchTerm, offset, limit);
        }

        public async Task<GenericRestResponseDTO<SBStudentGroupWithCourseEventsDTO, object>>
            PeformSearchStudentGroupsAsync(string searchTerm, long? offset = null, long? limit = null)
        {
            return await PeformSearchAsync<SBStudentGroupWithCourseEventsDTO>(
                    "schedule/v1/studentGroups/search", searchTerm, offset, limit);
        }

        /// <summary>
        /// Shared by both searches. Null arguments are left out of the query, so a call with all
        /// defaults sends an empty parameter set.
        /// </summary>
        private async Task<GenericRestResponseDTO<T, object>>
            PeformSearchAsync<T>(string searchUrl, string searchTerm, long? offset = null, long? limit = null)
        {
            // Create query parameters
            Dictionary<string, string> httpParams = new Dictionary<string, string>();
            if (searchTerm != null)
            {
                httpParams.Add("searchTerm", searchTerm);
            }
            if (offset != null)
            {
                // Invariant culture keeps numbers free of group separators, so an offset of 1000
                // is sent as 1000.
                httpParams.Add("offset", offset.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (limit != null)
            {
                httpParams.Add("limit", limit.Value.ToString(CultureInfo.InvariantCulture));
            }

            return await PerformCallWithAuthenticationAsync(async () =>
                {
                    return JsonConvert.DeserializeObject<GenericRestResponseDTO<T, object>>
                        (await AppProxyHttpClient.Instance.PerformGetAsync(searchUrl, httpParams, 25, 0));
                });
        }

        /// <summary>
        /// Reads the saved criteria as the student groups and course events they currently resolve
        /// to, with no query parameters.
        /// </summary>
        public async Task<SBStudentGroupAndCourseEventsDTO>
            GetMyCriteriaStudentGroupsAndCourseEventsAsync()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
                {
                    return JsonConvert.DeserializeObject<SBStudentGroupAndCourseEventsDTO>(
                        await AppProxyHttpClient.Instance.
                            PerformGetAsync("schedule/v1/courseEventsAndStudentGroups"));
                });
        }

        /// <summary>
        /// The criteria DTO is serialized inside the lambda, so a retry after a 401 posts the same
        /// body again; the response is the resulting groups and course events.
        /// </summary>
        public async Task<SBStudentGroupAndCourseEventsDTO> 
            SaveMyCriteriaAsync(SBCriteriaDTO criteriaDto)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                string postBody = JsonConvert.SerializeObject(criteriaDto);
                return JsonConvert.DeserializeObject<SBStudentGroupAndCourseEventsDTO>(
                    await AppProxyHttpClient.Instance.
                        PerformJsonPostAsync("schedule/v1/mycriteria", postBody));
            });
        }

        public async Task<SBGetScheduleUrlResponse>
            GetScheduleUrlAsync(bool refresh=false)
        {
            Dictionary<string, string> httpParams = new Dictionary<string, string>();
            // Only true adds refresh=true; false sends no refresh parameter at all.
            if (refresh)
            {
                httpParams.Add("refresh", "true");
            }

            return await PerformCallWithAuthenticationAsync(async () =>
            {
                return JsonConvert.DeserializeObject<SBGetScheduleUrlResponse>(
                    await AppProxyHttpClient.Instance.
                        PerformGetAsync("schedule/v1/myscheduleurl", httpParams));
            });
        }

        /// <summary>
        /// Probes a URL with a plain GET and reports only whether it worked: the response body is
        /// discarded, no 401 retry is attempted, and the recognised failures come back as result
        /// values instead of exceptions.
        /// </summary>
        public async Task<TryScheduleProxyResult> 
        TryScheduleProxyWithUrl(string url)
        {
            try
            {
                await AppProxyHttpClient.Instance.PerformGetAsync(url);
                return TryScheduleProxyResult.Success;
            }
            catch (HttpClientException e)
            {
                if (e.Cause == HttpClientExceptionCauses.Timeout ||
                    e.Cause == HttpClientExceptionCauses.ConnectionLost)
                {
                    return TryScheduleProxyResult.ConnectivityError;
                }

                // Server errors count as temporary: a 503 passes the 500-or-above test and gives
                // TemporaryError, while a 404 fails it and falls through.
                if (e.Cause == HttpClientExceptionCauses.UnexpectedHttpError &&
                    e.HttpStatusCode >= HttpStatusCode.InternalServerError)
                {
                    return TryScheduleProxyResult.TemporaryError;
                }

                // Causes not classified above, such as a 401 or another 4xx, are reported at
                // warning severity and end as UnknownError.
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
            }
            catch (Exception e)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
            }

            return TryScheduleProxyResult.UnknownError;
        }

        /// <summary>
        /// Fetches the schedule events; refresh behaves as in GetScheduleUrlAsync, adding
        /// refresh=true only when set.
        /// </summary>
        public async Task<GenericRestResponseDTO<CalEvent, object>> 
        GetScheduleAsync(bool refresh = false)
        {
            Dictionary<string, string> httpParams = new Dictionary<string, string>();
            if (refresh)
            {
                httpParams.Add("refresh", "true");
            }

            return await PerformCallWithAuthenticationAsync(async () =>
            {
                return JsonConvert.DeserializeObject<GenericRestResponseDTO<CalEvent, object>>(
                    await AppProxyHttpClient.Instance.PerformGetAsync("schedule/v1/schedule", httpParams));
            });
        }
    }
}
