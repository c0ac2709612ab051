/*
 * Shows an about screen rendered from localized HTML. The constructor sets the title and starts a
 * load that it does not await. The load reads the app version, builds the HTML from the app name
 * and version, then replaces the page content with a web view. Taps on links whose URL starts with
 * http go to the system URI handler instead of navigating inside the view.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class AboutPrirobexPage : SafeContentPage
    {
        public AboutPrirobexPage()
        {
            LoadView();
        }

        void LoadView()
        {
            Title = PriroBexResources.Label_AboutPriroBex;
            // Not awaited, so the constructor returns at once and the page has no content until
            // the HTML has been built.
            LoadContentAsync().Forget();
        }

        public async Task LoadContentAsync()
        {
            string appName = "PriroBex";
            string appVersion = ServiceFactory.Instance.CompatibilityService.GetAppVersion();
            string aboutHtml = await PriroBexCoreResourceLoader.GetLocalizedAboutPrirobex(appName, appVersion);

            EvdevanWebView webView = new EvdevanWebView
            {
                Source = new HtmlWebViewSource
                {
                    Html = aboutHtml,
                }
            };

            webView.Navigating += (sender, e) =>
            {
                //Open all links in external client
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch (Exception ex)
                    {
                        ReportUtil.Report(ex, Severity.Error);
                    }
                    // Cancelled even when opening the URI threw, so the view keeps showing the
                    // about text.
                    e.Cancel = true;
                }
            };

            Content = webView;
        }
    }
}
