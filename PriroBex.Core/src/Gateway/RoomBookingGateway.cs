/*
 * Searches for and changes student room bookings through the app proxy. The three GetRoomsAsync
 * overloads each fill a FindStudentRoomsQueryDTO for one kind of search (campus and building
 * lists, a position, or free text) and hand it to GetRoomsInternalAsync, which logs the page range
 * and posts the query as JSON. Single-room lookup, listing bookings, booking and unbooking are
 * separate calls, and each request runs inside the inherited authenticated-call wrapper.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using Newtonsoft.Json;
using PriroBex.Core.Http;
using PriroBex.Core.Service;
using System.Collections.Generic;
using System.Linq;
using AlbeNor.Model.API.StudentRoomBooking;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Gateway
{
    public class RoomBookingGateway : GatewayBase
    {
        /// <summary>
        /// Filters by campus and building lists, which are copied into arrays, so a null list
        /// throws here before any request is sent. Unavailable rooms are always requested as well.
        /// </summary>
        public async Task<GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>> GetRoomsAsync(List<string> campuses, List<string> buildings, string dayFilter, int bookingLength, int startHour, int offset, int limit)
        {
            var queryDto = new FindStudentRoomsQueryDTO
            {
                Campuses = campuses.ToArray(),
                Buildings = buildings.ToArray(),
                DayFilter = dayFilter,
                ShowEvenUnavailableRooms = true,
                StartHour = startHour,
                BookingLength = bookingLength,
                Offset = offset,
                Limit = limit,
            };
            var response = await GetRoomsInternalAsync(queryDto);
            return response;
        }

        /// <summary>
        /// Searches near a position: ShowRoomsNearMe turns on the location filter and the
        /// coordinates go in the two matching fields. The campus, building and text fields keep
        /// their defaults.
        /// </summary>
        public async Task<GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>> GetRoomsAsync(double latitude, double longitude, string dayFilter, int bookingLength, int startHour, int offset, int limit)
        {
            var queryDto = new FindStudentRoomsQueryDTO
            {
                DayFilter = dayFilter,
                ShowRoomsNearMe = true,
                ShowRoomsNearMeLat = latitude,
                ShowRoomsNearMeLon = longitude,
                ShowEvenUnavailableRooms = true,
                StartHour = startHour,
                BookingLength = bookingLength,
                Offset = offset,
                Limit = limit,
            };

            var response = await GetRoomsInternalAsync(queryDto);
            return response;
        }

        /// <summary>
        /// Free-text search: the term goes into Query, with the same day, hour, length and paging
        /// settings as the other overloads.
        /// </summary>
        public async Task<GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>> GetRoomsAsync(string searchTerm, string dayFilter, int bookingLength, int startHour, int offset, int limit)
        {
            var queryDto = new FindStudentRoomsQueryDTO
            {
                DayFilter = dayFilter,
                Query = searchTerm,
                ShowEvenUnavailableRooms = true,
                StartHour = startHour,
                BookingLength = bookingLength,
                Offset = offset,
                Limit = limit,
            };
            var response = await GetRoomsInternalAsync(queryDto);
            return response;
        }

        private async Task<GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>> GetRoomsInternalAsync(FindStudentRoomsQueryDTO queryDto)
        {
            // Logs the one-based range of the requested page. For example, Offset 20 and Limit 10
            // logs "GetRooms 21 to 30".
            ServiceFactory.Instance.LogService.DLog($"GetRooms {queryDto.Offset + 1} to {queryDto.Offset + queryDto.Limit}", LogTag.GENERAL);
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // The whole query DTO is sent as the JSON body, and the full response, status
                // included, goes back to the caller.
                var json = JsonConvert.SerializeObject(queryDto);
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync("studentroombooking/v1/roomsavailability", json, 18);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>>(javascriptResult);
                return result;
            });
        }

        public async Task<StudentRoomDTO> GetRoomAsync(string extId)
        {
            ServiceFactory.Instance.LogService.DLog("GetRoom " + extId, LogTag.GENERAL);
            return  await PerformCallWithAuthenticationAsync(async () =>
            {
                // The room id travels as a query-string parameter rather than in a JSON body.
                var queryParams = new Dictionary<string, string>
                {
                    { "extId", extId },
                };
                var javascriptResult = await AppProxyHttpClient.Instance.PerformGetAsync("studentroombooking/v1/roomavailability", queryParams, 8, 0);
                // This endpoint's body is read as a single StudentRoomDTO, not as the generic
                // results-and-status envelope.
                var result = JsonConvert.DeserializeObject<StudentRoomDTO>(javascriptResult);
                return result;
            });
        }

        public async Task<List<StudentRoomBookingDTO>> GetBookingsAsync()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var javascriptResult = await AppProxyHttpClient.Instance.PerformGetAsync("studentroombooking/v1/bookings", 18);
                // The status part of the envelope is typed as object and is not used; only the
                // results are kept.
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<StudentRoomBookingDTO, object>>(javascriptResult);
                // Returns null when the response has no results list, otherwise a new list holding
                // every booking returned.
                var bookings = result.results?.ToList();
                return bookings;
            });
        }

        public async Task<GenericRestResponseDTO<StudentRoomBookingDTO, BookRoomResult>> BookAsync(StudentRoomBookingDTO bookingDto)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // The caller's booking DTO is posted as it is, and the response comes back whole
                // so the caller can read the BookRoomResult status.
                var json = JsonConvert.SerializeObject(bookingDto);
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync("studentroombooking/v1/book", json, 15);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<StudentRoomBookingDTO, BookRoomResult>>(javascriptResult);
                return result;
            });
        }

        public async Task<GenericRestResponseDTO<StudentRoomBookingDTO, UnbookRoomResult>> UnbookAsync(StudentRoomBookingDTO bookingDto)
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                // Unbooking posts the same booking DTO shape to a separate endpoint and returns
                // the UnbookRoomResult envelope whole.
                var json = JsonConvert.SerializeObject(bookingDto);
                var javascriptResult = await AppProxyHttpClient.Instance.PerformJsonPostAsync("studentroombooking/v1/unbook", json, 15);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<StudentRoomBookingDTO, UnbookRoomResult>>(javascriptResult);
                return result;
            });
        }
    }
}
