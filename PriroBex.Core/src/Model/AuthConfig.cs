/*
 * Holds the OAuth2/ADFS sign-in settings, plus the texts, labels and URLs for an optional warning
 * shown during sign-in; it derives from ExpiringServerObject.
 */
namespace PriroBex.Core.Model
{
    /// <summary>
    /// ADFS settings.
    /// </summary>
    public class AuthConfig : ExpiringServerObject
    {
        public string OAuth2AdfsHost { get; set; }

        public string OAuth2ClientId { get; set; }

        public string OAuth2Resource { get; set; }

        public string OAuth2CallbackUrl { get; set; }

        // Big warning message UI when waiting for 2FA.

        public bool IsAdfsWarningEnabled { get; set; }

        /// <summary>
        /// Each warning text, button label and button URL comes as a Sv and En pair, so a caller
        /// picks one of each pair by language.
        /// </summary>
        public string AdfsWarningTextEn { get; set; }

        public string AdfsWarningTextSv { get; set; }

        public string AdfsWarningButtonLabelEn { get; set; }

        public string AdfsWarningButtonLabelSv { get; set; }

        public string AdfsWarningButtonUrlEn { get; set; }

        public string AdfsWarningButtonUrlSv { get; set; }
    }
}
