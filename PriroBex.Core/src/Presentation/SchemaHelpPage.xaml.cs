/*
 * Help page that loads localized HTML into a web view and closes through a toolbar item that pops
 * the modal stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SchemaHelpPage : SafeContentPage
    {
        public SchemaHelpPage()
        {

            var closeToolbarItem = new ToolbarItem(PriroBexResources.Action_Close,
                null,
                async () =>
                {
                    await CloseAsync();
                }, ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(closeToolbarItem);

            // Not awaited. InitializeComponent runs before the first await, so the XAML views
            // exist when the constructor returns, and the HTML arrives later.
            LoadAsync();
        }


        private async void LoadAsync()
        {
            InitializeComponent();

            string htmlValue = await PriroBexCoreResourceLoader.GetLocalizedSchemaHelpInfo();

            _WebView.Navigating += (sender, e) => {
                // http and https links are handed to the device browser and cancelled in the web
                // view, even if opening them throws.
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch (Exception exception)
                    {
                        exception.Report(Severity.Error);
                    }
                    e.Cancel = true;
                }
            };

            _WebView.Source = new HtmlWebViewSource { Html = htmlValue };
        }


        protected async Task CloseAsync()
        {
            // Pops only when a modal page exists; otherwise nothing is popped and a debug message
            // is logged.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                ServiceFactory.Instance.LogService.DLog("SchemaHelpPage: No modal view could be dismissed", Dependencies.LogTag.GENERAL);
            }
        }

    }

}
