/*
 * Fetches live campus bus data and the bus timetable from the app proxy. Each request runs inside
 * the authenticated-call wrapper inherited from GatewayBase, and each method returns only the
 * first item of the deserialized response.
 */
using System.Linq;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using AlbeNor.Model.API.CampusbussV2;
using PriroBex.Core.Http;
using PriroBex.Core.Service;
using Newtonsoft.Json;

namespace PriroBex.Core.Gateway
{
    public class CampusbussV2Gateway : GatewayBase
    {
        public async Task<LiveBusesDTO> GetBusesAsync()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var javascriptResult = await AppProxyHttpClient.Instance.PerformGetAsync("campusbuss/v2/buses", 12);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<LiveBusesDTO, CampusbussV2Result>>(javascriptResult);
                // The ?. gives null when the response has no results list, and FirstOrDefault
                // gives null for an empty one; any items after the first are dropped.
                return result.results?.FirstOrDefault();
            });
        }

        public async Task<TimeTableDTO> GetTimetableAsync()
        {
            return await PerformCallWithAuthenticationAsync(async () =>
            {
                var javascriptResult = await AppProxyHttpClient.Instance.PerformGetAsync("campusbuss/v2/timetable", 12);
                var result = JsonConvert.DeserializeObject<GenericRestResponseDTO<TimeTableDTO, CampusbussV2Result>>(javascriptResult);
                // Same reduction as the buses call: null for a missing or empty results list,
                // otherwise just the first timetable.
                return result.results?.FirstOrDefault();
            });
        }
    }
}
