/*
 * Talks to the mobile authorization service over SimpleHttpClient. Authorize sends a
 * caller-supplied bearer token together with device details and gets back a user token and a logon
 * token. Token sends the user token as bearer to get a logon token, and RevokeAsync posts the user
 * token to the revoke endpoint. Responses are JSON deserialized into AuthorizeResult and
 * TokenResult.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Newtonsoft.Json;
using System;

namespace PriroBex.Core.Gateway
{
	/// <summary>
	/// Both tokens are filled from matching JSON property names in the authorize response; any
	/// property absent from the JSON stays null.
	/// </summary>
	public class AuthorizeResult
	{
		public string UserToken { get; set; }
		public string LogonToken { get; set; }
	}

	public class TokenResult
	{
		public string LogonToken { get; set; }
	}

	/// <summary>
	/// The endpoint where AlbeNor authorizes and fetch information about the mobile app user.
	/// </summary>
	public class MobileAuthGateway
	{
		public MobileAuthGateway()
		{
		}

		public async Task<AuthorizeResult> Authorize(string adfsToken)
		{
			var osName = ServiceFactory.Instance.CompatibilityService.GetOsName();
			var deviceModelName = ServiceFactory.Instance.CompatibilityService.GetDeviceModelName();
			var osVersion = ServiceFactory.Instance.CompatibilityService.GetOsVersion();
			var appVersion = ServiceFactory.Instance.CompatibilityService.GetAppVersion();
			var uri = "https://mobileauth.example/oauth/authorize";
            var parameters = new Dictionary<string, string>();
            // Each device detail is added only when the compatibility service returns a non-null
            // value, so unknown details are left out of the parameters rather than added with
            // null.
            if (osName != null)
            {
                parameters.Add("deviceOsName", osName);
            }
            if (deviceModelName != null)
            {
                parameters.Add("deviceModelName", deviceModelName);
            }
            if (osVersion != null)
            {
                parameters.Add("deviceOsVersion", osVersion);
            }
            if (appVersion != null)
            {
                parameters.Add("clientVersion", appVersion);
            }
            // The caller's token travels only in the bearer authorization header, not among the
            // parameters.
            var authorizeResponse = await SimpleHttpClient.Instance.PerformGetAsync(new Uri(uri), parameters, 45, 0, new AuthenticationHeaderValue("Bearer", adfsToken));
			return JsonConvert.DeserializeObject<AuthorizeResult>(authorizeResponse);
		}

		public async Task<TokenResult> Token(string userToken)
		{
			// Only OS version and app version are sent here; OS name and device model go with
			// Authorize alone.
			var osVersion = ServiceFactory.Instance.CompatibilityService.GetOsVersion();
			var appVersion = ServiceFactory.Instance.CompatibilityService.GetAppVersion();
			var uri = "https://mobileauth.example/oauth/token";

            var parameters = new Dictionary<string, string>();
            if (osVersion != null)
            {
                parameters.Add("deviceOsVersion", osVersion);
            }
            if (appVersion != null)
            {
                parameters.Add("clientVersion", appVersion);
            }
            var tokenResponse = await SimpleHttpClient.Instance.PerformGetAsync(new Uri(uri), parameters, 35, 0, new AuthenticationHeaderValue("Bearer", userToken));
			return JsonConvert.DeserializeObject<TokenResult>(tokenResponse);
		}

		/// <summary>
		/// Invalidates the endpoints authentication tocken used in the session with the specific endpoint.
		/// </summary>
		/// <returns>The async.</returns>
		public async Task RevokeAsync(string userToken)
		{
			var uri = "https://mobileauth.example/oauth/revoke";

			var parameters = new Dictionary<string, string>();
			// The token goes in a form-encoded body rather than a header, with a hint naming its
			// type as UserToken; whatever the post returns is discarded.
			parameters.Add("token", userToken);
			parameters.Add("token_type_hint", "UserToken");

			var postData = HttpUtil.FormEncode(parameters);
			await SimpleHttpClient.Instance.PerformPostAsync(new Uri(uri), postData, "application/x-www-form-urlencoded", 16, 0);
		}
	}
}
