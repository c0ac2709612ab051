
/*
 * Bundles the four texts used around location access: location turned off on the phone, turned off
 * for the app, denied for the app, and the explanation of why it is needed.
 */
namespace PriroBex.Core.Dependencies
{
    public class CheckLocationMessages
    {
        /// <summary>
        /// Each read returns a new instance filled from the resource strings, so a caller that
        /// edits its copy's messages leaves every later Default unchanged.
        /// </summary>
        public static CheckLocationMessages Default
        {
            get
            {
                return new CheckLocationMessages
                {
                    LocationDeniedForApplication = PriroBexResources.Map_Location_Message_LocationDeniedForApplication,
                    LocationDisabledForAppMessage = PriroBexResources.Map_Location_Message_LocationDisabledForAppMessage,
                    LocationDisabledOnPhoneMessage = PriroBexResources.Map_Location_Message_LocationDisabledOnPhoneMessage,
                    LocationUsageExplanationMessage = PriroBexResources.Map_Location_Message_LocationUsageExplanationMessage
                };
            }
        }

        public string LocationDisabledOnPhoneMessage
        {
            get;
            set;
        }

        public string LocationDisabledForAppMessage
        {
            get;
            set;
        }

        public string LocationUsageExplanationMessage
        {
            get;
            set;
        }

        public string LocationDeniedForApplication
        {
            get;
            set;
        }
    }
}
