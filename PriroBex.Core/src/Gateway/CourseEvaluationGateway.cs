/*
 * Fetches course evaluations from the proxy and returns the whole deserialized response, results
 * and status together. Unlike the other gateways, it does not derive from GatewayBase and calls
 * the proxy without the authenticated-call wrapper.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using Newtonsoft.Json;
using PriroBex.Core.Http;
using AlbeNor.Model.API.Evaliuate;
using PriroBex.Core.Service;

namespace PriroBex.Core.Gateway
{
    public class CourseEvaluationGateway
    {
        public async Task<GenericRestResponseDTO<CourseEvaluationDTO, GetCourseEvaluationsResult>> GetCourseEvaluationsAsync()
        {
            var json = await AppProxyHttpClient.Instance.PerformGetAsync("courseEvaluations/v1/evaluations", 12, 0);
            return JsonConvert.DeserializeObject<GenericRestResponseDTO<CourseEvaluationDTO, GetCourseEvaluationsResult>>(json);
        }
	}
}
