/*
 * Holds settings for signing in through OAuth2 against an ADFS host, and for an ADFS warning whose
 * text, button label and button link each come as En and Sv variants.
 */
namespace AlbeNor.Model.API
{
    public class AuthConfigDTO
    {        
        public string OAuth2AdfsHost { get; set; }
        public string OAuth2ClientId { get; set; }
        public string OAuth2Resource { get; set; }
        public string OAuth2CallbackUrl { get; set; }
        public bool IsAdfsWarningEnabled { get; set; }
        public string AdfsWarningTextEn { get; set; }
        public string AdfsWarningTextSv { get; set; }
        public string AdfsWarningButtonLabelEn { get; set; }
        public string AdfsWarningButtonLabelSv { get; set; }
        public string AdfsWarningButtonUrlEn { get; set; }
        public string AdfsWarningButtonUrlSv { get; set; }
    }
}
