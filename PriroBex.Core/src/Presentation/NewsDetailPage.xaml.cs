/*
 * Shows one news item in full: the view model becomes the binding context, and LoadAsync fetches
 * localized HTML built from the item's detailed body, link title and link, then hands it to the
 * embedded WebView. Links tapped inside that HTML open outside the page instead of inside the
 * WebView.
 */
using System;
using Evdevan.Campusbuss.Client;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Presentation.News;
namespace PriroBex.Core.Presentation
{
    public partial class NewsDetailPage : SafeContentPage
    {
        public NewsDetailPage(NewsViewModel viewModel)
        {
            this.InitializeComponent();

            BindingContext = viewModel;
            // Not awaited, so the constructor returns before the HTML is ready, and the WebView
            // stays empty until LoadAsync sets its source.
            LoadAsync(viewModel);
        }

        private async void LoadAsync(NewsViewModel viewModel)
        {
            // Load the HTML string and use it as WebView source
            var html = await PriroBexCoreResourceLoader.GetLocalizedNewsHtml(viewModel.DetailedBody,
                                                                           viewModel.LinkDetailedTitle,
                                                                           viewModel.Link);

            // Handle navigation requests, e.g. clicked links
            _WebView.Navigating += (sender, e) =>
            {
                // The "http" prefix also matches "https". URLs with any other scheme are not
                // cancelled, so the WebView goes on and loads them itself.
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        // Open any HTTP requests in an external application (i.e. browser app)
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch (Exception ex)
                    {
                        ReportUtil.Report(ex);
                    }
                    // The in-page navigation is cancelled even when opening the URL externally
                    // threw, so the WebView never leaves the news HTML for a web link.
                    e.Cancel = true;
                }
            };

            _WebView.Source = new HtmlWebViewSource { Html = html };
        }
    }
}
