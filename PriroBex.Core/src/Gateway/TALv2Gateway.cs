/*
 * Exam calls built on TALGateway: reading the user's exams and exam notifications, prebooking an
 * exam, saving special needs for a prebooked event, and booking or unbooking an exam computer.
 * Most request paths combine ApiVersion with an event id. Each call runs inside the
 * authenticated-call wrapper and returns the deserialized response to the caller without further
 * processing.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using PriroBex.Core.Http;
using AlbeNor.Model.API.TAL;
using PriroBex.Core.Service;
using Newtonsoft.Json;

namespace PriroBex.Core.Gateway
{
    public class TALv2Gateway : TALGateway
    {
        /// <summary>
        /// The version string defaults to v2 and is handed to the TALGateway constructor; callers
        /// may pass a different one.
        /// </summary>
        public TALv2Gateway(string apiVersion = "v2") : base(apiVersion)
        {
        }

        public async Task<TALMyExamsV2DTO> GetMyExams()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var json = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/my", 25);
                // This endpoint is read as a bare TALMyExamsV2DTO, not the generic
                // results-and-status envelope used by the other calls here.
                var talExamsDto = JsonConvert.DeserializeObject<TALMyExamsV2DTO>(json);
                return talExamsDto;
            });
        }

        public async Task<GenericRestResponseDTO<TALExamDTO, object>> GetNotifications()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var javascriptResult = await AppProxyHttpClient.Instance.PerformGetAsync($"tal/{ApiVersion}/exams/notifications", 8);
                // Notifications come back as exam items in the envelope, with a status part typed
                // as object.
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, object>>(javascriptResult);
                return result;
            });
        }

        public async Task<GenericRestResponseDTO<TALExamDTO, TALBookingResult>> PrebookExamAsync(TALExamBookingDTO talExamBookingDto)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var json = JsonConvert.SerializeObject(talExamBookingDto);
                // The event id from the DTO appears both in the URL and in the serialized body.
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{talExamBookingDto.eventId}/prebook", json, 25);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALBookingResult>>(javascriptResult);
                return result;
            });
        }

        public async Task<GenericRestResponseDTO<TALExamLightDTO, TALSaveExamSpecialNeedsResult>> SaveSpecialNeedsForPreBookEventId(TALSaveExamSpecialNeedsDTO saveExamSpecialNeedsDTO)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // The path is built by concatenating the DTO's event id, and the whole DTO is also
                // sent as the JSON body.
                var path = "tal/v1/exams/" + saveExamSpecialNeedsDTO.eventId.ToString() + "/specialneeds";
                var json = JsonConvert.SerializeObject(saveExamSpecialNeedsDTO);
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync(path, json, 25, 0);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamLightDTO, TALSaveExamSpecialNeedsResult>>(javascriptResult);
                return result;
            });
        }
        
        public async Task<GenericRestResponseDTO<TALExamDTO, TALComputerBookingResult>> BookComputerAsync(int eventId)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // Only the event id is needed, so it goes in the path and the posted body is an
                // empty string.
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{eventId}/computerbook", "", 25);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALComputerBookingResult>>(javascriptResult);

                return result;
            });
        }

        public async Task<GenericRestResponseDTO<TALExamDTO, TALComputerUnbookingResult>> UnbookComputerAsync(int eventId)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // Mirrors computer booking, with the same empty body, a different endpoint and a
                // TALComputerUnbookingResult status in the returned envelope.
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync($"tal/{ApiVersion}/exams/{eventId}/computerunbook", "", 25);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TALExamDTO, TALComputerUnbookingResult>>(javascriptResult);
                return result;
            });
        }
    }
}
