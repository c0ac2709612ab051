/*
 * Wraps the TAL exam endpoints of the backend behind AppProxyHttpClient and deserializes their
 * JSON with Newtonsoft. Exam paths embed ApiVersion, which the constructor sets once and which
 * defaults to "v1"; the special-need paths are fixed to "v1". Search and today's exams choose at
 * call time between an authenticated and an anonymous endpoint based on whether the user is logged
 * in. Every other call runs through PerformCallWithAuthenticationAsync from GatewayBase.
 * Booking-type calls post the request DTO as a JSON body and put its eventId in the path.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using Newtonsoft.Json;
using PriroBex.Core.Service;
using System.Collections.Generic;
using AlbeNor.Model.API;
using AlbeNor.Model.API.TAL;
using System.Globalization;

namespace PriroBex.Core.Gateway
{
	/// <summary>
	/// The TAL gateway that makes it possible to access TAL functionality in AlbeNor
	/// </summary>
    public class TALGateway: GatewayBase
	{
		/// <summary>
		/// Read-only, so the version in every exam path is fixed for the life of the instance.
		/// </summary>
		protected string ApiVersion { get;}
		public TALGateway(string apiVersion = "v1")
		{
			ApiVersion = apiVersion;
		}

		/// <summary>
		/// Performs a search for exams and returns the result.
		/// </summary>
		/// <returns>The search asynchronous.</returns>
		public async Task<GenericRestResponseDTO<TALExamDTO, object>> PeformSearchAsync(string courseCode, string cityCode, string date, string dptCode, string facCode, long offset, long limit)
		{
			// Only non-null filters become parameters, and some are renamed: cityCode is sent as
			// locality, dptCode as department and facCode as faculty. The date string is passed
			// through as given.
			var httpParams = new Dictionary<string, string>();
			if (courseCode != null)
			{
				httpParams.Add("courseCode", courseCode);
			}
			if (cityCode != null)
			{
				httpParams.Add("locality", cityCode);
			}
			if (date != null)
			{
				httpParams.Add("date", date);
			}
			if (dptCode != null)
			{
				httpParams.Add("department", dptCode);
			}
			if (facCode != null)
			{
				httpParams.Add("faculty", facCode);
			}

			// Paging is always sent, written with the invariant culture so the text doesn't depend
			// on device settings; offset 40 and limit 20 become "40" and "20".
			httpParams.Add("offset", offset.ToString(CultureInfo.InvariantCulture));
			httpParams.Add("limit", limit.ToString(CultureInfo.InvariantCulture));

			// Login state decides both the endpoint and the wrapper. Logged-in users get
			// exams/search through the authentication helper, and others get
			// exams/anonymous_search called directly with the same parameters.
			if (ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
			{
				return await PerformCallWithAuthenticationAsync(async () =>
				{
					var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/search", httpParams, 25, 0);
					return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, object>>(json);
				});
			}
			else
			{
				var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/anonymous_search", httpParams, 25, 0);
				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, object>>(json);
			}
		}

        /// <summary>
        /// Gets the todays exams asynchronous. This method will fetch extra data for the
        /// exams if the user is logged in.
        /// </summary>
        /// <returns>The todays exams asynchronous.</returns>
		public async Task<GenericRestResponseDTO<TALExamDTO, object>> GetTodaysExams()
		{
			// Same split as the search: the logged-in path goes through the authentication helper,
			// while the anonymous path calls its endpoint directly.
			if (ServiceFactory.Instance.AuthenticationService.IsLoggedIn()) {
				return await PerformCallWithAuthenticationAsync(async () =>
				{
					var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/today", 25, 1);
					return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, object>>(json);
				});
			} else {
				var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/today/anonymous", 25, 1);
				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, object>>(json);
			}
		}


        /// <summary>
        /// Gets my exams.
        /// </summary>
        /// <returns>The my exams.</returns>
		[Obsolete("Use TALv2Gateway.GetMyExams instead")]
		public async Task<TALMyExamsDTO> GetMyExams()
		{
			// Unlike search there is no anonymous branch; the call always runs through the
			// authentication helper.
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/my", 25, 1);
				return JsonConvert.DeserializeObject<TALMyExamsDTO>(json);
			});
		}
		#region Actions
		/// <summary>
		/// The path's event id is taken from the DTO itself, and the whole DTO is sent as the JSON
		/// body. For example, eventId 123 on a "v1" gateway posts to tal/v1/exams/123/book.
		/// </summary>
		public async Task<GenericRestResponseDTO<TALExamDTO, TALBookingResult>> BookExamAsync(TALExamBookingDTO talExamBookingDto)
		{
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				var serializedOrderData = JsonConvert.SerializeObject(talExamBookingDto);
				var json = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{talExamBookingDto.eventId}/book",serializedOrderData, 25, 1);

				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALBookingResult>>(json);
			});
		}

		public async Task<GenericRestResponseDTO<TALExamDTO, TALUnbookingResult>> UnbookExamAsync(int eventId)
		{
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				// Posts with no body; the event id in the path is the only input.
				var json = await AppProxyHttpClient.Instance.PerformPostAsync($"tal/{ApiVersion}/exams/{eventId}/unbook", 25, 1);

				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALUnbookingResult>>(json);
			});
		}

		[Obsolete("Use TALv2Gateway.PrebookExamAsync with type parameter instead")]
		public async Task<GenericRestResponseDTO<TALExamDTO, TALBookingResult>> PrebookExamAsync(TALExamBookingDTO talExamBookingDto)
		{
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				var serializedOrderData = JsonConvert.SerializeObject(talExamBookingDto);
				// Same body and path pattern as BookExamAsync; only the last path segment differs:
				// prebook here, prebooknotregistered and prebookmissingprerequisites in the two
				// methods below.
				var json = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{talExamBookingDto.eventId}/prebook",serializedOrderData, 25, 1);

				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALBookingResult>>(json);
			});
		}

		[Obsolete("Use TALv2Gateway.PrebookExamAsync with type parameter instead")]
		public async Task<GenericRestResponseDTO<TALExamDTO, TALBookingResult>> PrebookNotRegisteredExamAsync(TALExamBookingDTO talExamBookingDto)
		{
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				var serializedOrderData = JsonConvert.SerializeObject(talExamBookingDto);
				var json = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{talExamBookingDto.eventId}/prebooknotregistered", serializedOrderData, 25, 1);

				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALBookingResult>>(json);
			});
		}

		[Obsolete("Use TALv2Gateway.PrebookExamAsync with type parameter instead")]
		public async Task<GenericRestResponseDTO<TALExamDTO, TALBookingResult>> PrebookMissingPrerequisitesExamAsync(TALExamBookingDTO talExamBookingDto)
		{
			return await PerformCallWithAuthenticationAsync(async () =>
			{
				var serializedOrderData = JsonConvert.SerializeObject(talExamBookingDto);
				var json = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{talExamBookingDto.eventId}/prebookmissingprerequisites", serializedOrderData, 25, 1);

				return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALBookingResult>>(json);
			});
		}
		#endregion
		
		public async Task<GenericRestResponseDTO<TALSpecialNeedTermin, object>> GetMySpecialNeedTermins()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // Uses a fixed v1 path, so ApiVersion has no effect on the special-need calls.
                var json = await AppProxyHttpClient.Instance.PerformGetAsync("tal/v1/specialneedtermins", 25, 0);
                return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALSpecialNeedTermin, object>>(json);
            });
        }

        public async Task<GenericRestResponseDTO<TALExamSpecialNeedDTO, object>> GetSpecialNeedsForEventId(int eventId)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var endpoint = $"tal/v1/exams/{eventId}/specialneeds";
                var json = await AppProxyHttpClient.Instance.PerformGetAsync(endpoint, 25, 0);
                return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamSpecialNeedDTO, object>>(json);
            });
        }

        public async Task<GenericRestResponseDTO<TALExamDTO, TALSaveExamSpecialNeedsResult>> SaveSpecialNeedsForEventId(TALSaveExamSpecialNeedsDTO saveExamSpecialNeedsDTO)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // As with booking, the event id in the path comes from the same DTO that is sent
                // as the body.
                var endpoint = $"tal/v1/exams/{saveExamSpecialNeedsDTO.eventId}/specialneeds";
                var serializedOrderData = JsonConvert.SerializeObject(saveExamSpecialNeedsDTO);
                var json = await AppProxyHttpClient.Instance.PerformJsonPostAsync(endpoint, serializedOrderData, 25, 0);

                return JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALSaveExamSpecialNeedsResult>>(json);
            });
        }
        
	}
}
