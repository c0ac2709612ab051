/*
 * Shows a page that sends the user to the mobile facilities map website in the device browser. The
 * constructor builds a large button and wires its click to GoToFacilitiesMap. It also fills the
 * explanatory label with a message that quotes the button's own text. On a click, the app config
 * is read and the locale-specific URL is opened.
 */
using System;
using Xamarin.Forms;
using PriroBex.Core.Service;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public partial class MobileWebMapPage : SafeContentPage
    {
        public MobileWebMapPage()
        {
            InitializeComponent();
            Button toFacilitiesMapButton = UiUtil.CreateLargeButton(PriroBexResources.Label_FacilitiesMap_FacilitiesSearch);
            toFacilitiesMapButton.Clicked += (object sender, EventArgs e) => 
            {
                // The button is disabled for the duration of the call to block repeated taps, and
                // re-enabled as soon as GoToFacilitiesMap returns.
                toFacilitiesMapButton.IsEnabled = false;
                GoToFacilitiesMap();  
                toFacilitiesMapButton.IsEnabled = true;
            };   
            _FacilitiesSearchWebSiteButtonLayout.Children.Add(toFacilitiesMapButton);


            string buttonLabel = PriroBexResources.Label_FacilitiesMap_FacilitiesSearch;
            // The format string embeds the button label, so the message names the same button the
            // user sees.
            string messageText = string.Format(PriroBexResources.Message_FacilitiesMap_FacilitiesSearchWebsiteFormat, buttonLabel);
            _FacilitiesSearchWebSiteLabel.Text = messageText;
        }

        private void GoToFacilitiesMap()
        {
            var config = ServiceFactory.Instance.ConfigService.GetConfig();
            // Nothing is opened if the config or AppConfig is missing, or if the chosen URL is
            // null or empty.
            if(config != null && config.AppConfig != null)
            {
                var facilitiesMapUrl = LocUtil.LocaleString(config.AppConfig.MapsMobileWebSiteUrlSv, config.AppConfig.MapsMobileWebSiteUrlEn);
                if(!string.IsNullOrEmpty(facilitiesMapUrl))
                {
                    Device.OpenUri(new Uri(facilitiesMapUrl));          
                }
            }
        }
    }
}
