/*
 * Fetches news and picks the endpoint by login state. A signed-in user gets the news endpoint
 * through the inherited authenticated-call wrapper, and anyone else gets the anonymous endpoint
 * through a direct proxy call.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using Newtonsoft.Json;
using PriroBex.Core.Http;
using AlbeNor.Model.API.News;
using PriroBex.Core.Service;

namespace PriroBex.Core.Gateway
{
    public class NewsGateway : GatewayBase
    {
        public async Task<GenericRestResponseDTO<NewsDTO, GetNewsResult>> GetNewsAsync()
		{
            // Login state is read once here, before any request is made, so the branch is fixed
            // for this call.
            if (ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
            {
                return await PerformCallWithAuthenticationAsync(async () =>
                {
                    var json = await AppProxyHttpClient.Instance.PerformGetAsync("info/v1/news", 12);
                    var response = JsonConvert.DeserializeObject<GenericRestResponseDTO<NewsDTO, GetNewsResult>>(json);
                    return response;
                });
            }
            else
            {
                // There is no wrapper on this path, so it makes a plain request to the anonymous
                // endpoint and returns the deserialized envelope whole.
                var json = await AppProxyHttpClient.Instance.PerformGetAsync("info/v1/news/anonymous", 12);
                var response = JsonConvert.DeserializeObject<GenericRestResponseDTO<NewsDTO, GetNewsResult>>(json);
                return response;
            }
        }
    }
}
