/*
 * Fetches the student's course list from the proxy inside the inherited authenticated-call
 * wrapper. It returns the whole deserialized response, with results and the GetCoursesResult
 * status together.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using Newtonsoft.Json;
using PriroBex.Core.Http;
using AlbeNor.Model.API.StudentServices;
using Evdevan.Campusbuss.Model;
using PriroBex.Core.Service;

namespace PriroBex.Core.Gateway
{
    public class StudentServicesGateway : GatewayBase
	{
		public async Task<GenericRestResponseDTO<StudentCourseDTO, GetCoursesResult>> GetCoursesAsync()
		{
            return await PerformCallWithAuthenticationAsync(async () => {
                var json = await AppProxyHttpClient.Instance.PerformGetAsync("studentServices/v1/courses", 25);
				// The envelope is returned whole, so callers handle a missing results list
				// themselves.
				var response = JsonConvert.DeserializeObject<GenericRestResponseDTO<StudentCourseDTO, GetCoursesResult>>(json);
					return response;
			});
		}
	}
}
