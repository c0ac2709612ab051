using PriroBex.Core.Model;
using AlbeNor.Model.API;

namespace PriroBex.Core.Util
{
    public static class ConfigModelExtensions
    {
        /// <summary>Convert an AuthConfigDTO to an AuthConfig</summary>
        /// <returns>AuthConfig</returns>
        public static AuthConfig ToAuthConfig(this AuthConfigDTO authConfigDto)
        {
            return new AuthConfig
            {
                OAuth2AdfsHost = authConfigDto.OAuth2AdfsHost,
                OAuth2ClientId = authConfigDto.OAuth2ClientId,
                OAuth2Resource = authConfigDto.OAuth2Resource,
                OAuth2CallbackUrl = authConfigDto.OAuth2CallbackUrl,
                IsAdfsWarningEnabled = authConfigDto.IsAdfsWarningEnabled,
                AdfsWarningTextEn = authConfigDto.AdfsWarningTextEn,
                AdfsWarningTextSv = authConfigDto.AdfsWarningTextSv,
                AdfsWarningButtonLabelEn = authConfigDto.AdfsWarningButtonLabelEn,
                AdfsWarningButtonLabelSv = authConfigDto.AdfsWarningButtonLabelSv,
                AdfsWarningButtonUrlEn = authConfigDto.AdfsWarningButtonUrlEn,
                AdfsWarningButtonUrlSv = authConfigDto.AdfsWarningButtonUrlSv
            };
        }
    }
}
