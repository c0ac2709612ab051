using System.Threading.Tasks;
using PriroBex.Core.Http;
using Newtonsoft.Json;
using Evdevan.Maps.Model.GeoJSON;
using AlbeNor.Model.API;

namespace PriroBex.Core.Gateway
{
    /// <summary>
    /// The boundry point that towards the backend system for configuration purpose. Such as ping/whoami, and initial data downloads.
    /// </summary>
    public class ConfigGateway
    {
        public ConfigGateway()
        {
        }

        /// <summary>
        /// Pings the albeNor.
        /// </summary>
        /// <returns>null or PingDTO</returns>
		public async Task<PingDTO> GetPingAsync()
		{
			var json = await AppProxyHttpClient.Instance.PerformGetAsync("public/ping", 12, 0);
			return JsonConvert.DeserializeObject<PingDTO>(json);
		}

        /// <summary>
        /// Gets the whoami information.
		/// </summary>
		/// <returns>WhomaiDTO</returns>
		public async Task<WhoamiDTO> GetWhoamiAsync()
		{
			var json = await AppProxyHttpClient.Instance.PerformGetAsync("public/whoami", 16, 0);
			return JsonConvert.DeserializeObject<WhoamiDTO>(json);
		}

        /// <summary>
        /// On application launch.
        /// </summary>
        /// <returns>nothing</returns>
        public async Task OnApplicationLaunchAsync()
        {
			await AppProxyHttpClient.Instance.PerformGetAsync("public/onapplicationlaunch", 25, 0);
        }
        
        /// <summary>
        /// Gets key-value pairs containing top-down implementation specific configuration values.
        /// </summary>
        public async Task<ConfigDTO> GetConfigAsync()
        {
			var json = await AppProxyHttpClient.Instance.PerformGetAsync("v1/config", 30, 0);
			return JsonConvert.DeserializeObject<ConfigDTO>(json);
		}

        /// <summary>
        /// Gets the geo data.
        /// </summary>
        /// <returns>GeoJFeatureCollection</returns>
        public async Task<GeoJFeatureCollection> GetGeoDataAsync()
        {
			var json = await AppProxyHttpClient.Instance.PerformGetResourceAsync("geodata.json", 30, 1);
			return JsonConvert.DeserializeObject<GeoJFeatureCollection>(json);
        }
    }
}
