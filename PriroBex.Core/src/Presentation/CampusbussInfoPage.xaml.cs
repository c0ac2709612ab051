/*
 * Shows a modal page whose web view renders locally built HTML about the campus bus, filled with a
 * localized link, read-more text and messages from the remote configuration. The constructor
 * starts loading without awaiting it, so any failure is only reported and the page stays empty.
 * Links starting with http that are tapped inside the page open outside the app.
 */
using System;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public partial class CampusbussInfoPage : ModalPageBase
    {
		public CampusbussInfoPage() : base(modal: true)
        {
            InitializeComponent();

            LoadAsync();
        }

        private async void LoadAsync()
        {
            try
            {
            if (Device.RuntimePlatform == Device.Android)
            {
                await System.Threading.Tasks.Task.Delay(300);    
            }

            var config = await ServiceFactory.Instance.ConfigService.GetCampusbussV2ConfigAsync();

            var url = LocUtil.LocaleString(config.WwwOstgoUrlSv, config.WwwOstgoUrlEn);
            var readMoreText = LocUtil.LocaleString(config.WwwCampusbussReadMoreSv, config.WwwCampusbussReadMoreEn);
            var messages = LocUtil.LocaleStrings(config.CampusbussInfoMessagesSv, config.CampusbussInfoMessagesEn);

            var html = await PriroBexCoreResourceLoader.GetLocalizedCampusbussInfo(url, readMoreText, messages);

            // The handler is attached before Source is set, so it already applies to the first
            // page shown.
            _WebView.Navigating += (sender, e) =>
            {
                if (e.Url.StartsWith("http"))
                {
                    try 
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch (Exception ex) {
                        PriroBex.Core.Util.ReportUtil.Report(ex, PriroBex.Core.Util.Severity.Error);
                    }                    
                    // Cancel is set even when opening the URI throws, so the web view stays on the
                    // local HTML.
                    e.Cancel = true;
                }
            };

            _WebView.Source = new HtmlWebViewSource { Html = html };
            }
            catch (Exception ex)
            {
                PriroBex.Core.Util.ReportUtil.Report(ex, PriroBex.Core.Util.Severity.Error);
            }
        }
    }
}
