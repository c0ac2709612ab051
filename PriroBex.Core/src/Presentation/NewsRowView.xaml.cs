/*
 * Builds one news row whose action buttons depend on the bound NewsViewModel. A dismiss button is
 * added when the item can be dismissed. After it comes either a link button, for a simple view
 * with a link, or a "read more" button, for a detailed view; never both. Each click handler
 * disables its own button while it works, then enables it again.
 */
using System;
using System.Threading.Tasks;
using Evdevan.Campusbuss.Client;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.News;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PriroBex.Core.Presentation
{
    public partial class NewsRowView : ContentView
    {
        private Button _DismissButton;
        private Button _LinkButton;
        private Button _MoreButton;
        /// <summary>
        /// Callback from the owner, given this row once the dismissal has been sent to the news
        /// service.
        /// </summary>
        private Action<NewsRowView> _DismissAction;

        public NewsRowView(NewsViewModel viewModel, Action<NewsRowView> dismissAction)
        {
            this.InitializeComponent();

            BindingContext = viewModel;
            _DismissAction = dismissAction;

            if (viewModel.CanDismiss)
            {
                _DismissButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Dismiss);
                // Dismiss is marked as destructive differently per platform: red text on Android,
                // a red background on iOS. Other platforms keep the default button look.
                if (Device.OS == TargetPlatform.Android)
                {
                    _DismissButton.TextColor = EvdevanColors.DestructiveActionColor;
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    _DismissButton.BackgroundColor = EvdevanColors.EVDEVAN_SECONDARY_RED;
                }

                _DismissButton.Clicked += DismissButton_Clicked;
                _ButtonLayout.Children.Add(_DismissButton);
            }

            if (viewModel.IsSimpleView && viewModel.HasLink)
            {
                _LinkButton = UiUtil.CreateMediumButton(viewModel.LinkTitle);

                _LinkButton.Clicked += LinkButton_Clicked;
                _ButtonLayout.Children.Add(_LinkButton);
            }
            else if (viewModel.IsDetailedView)
            {
                _MoreButton = UiUtil.CreateMediumButton(PriroBexResources.Action_ReadMore);

                _MoreButton.Clicked += MoreButton_Clicked;
                _ButtonLayout.Children.Add(_MoreButton);
            }
        }

        /// <summary>
        /// The service call is awaited before the owner's callback, so the row is handed over only
        /// after DismissNewsAsync has completed. If it throws, the callback is skipped and the
        /// button stays disabled.
        /// </summary>
        private async void DismissButton_Clicked(object sender, EventArgs e)
        {
            _DismissButton.IsEnabled = false;

            var viewModel = BindingContext as NewsViewModel;

            await ServiceFactory.Instance.NewsService.DismissNewsAsync(viewModel.Guid);
            _DismissAction?.Invoke(this);

            _DismissButton.IsEnabled = true;
        }

        private async void LinkButton_Clicked(object sender, EventArgs e)
        {
            _LinkButton.IsEnabled = false;

            var viewModel = BindingContext as NewsViewModel;

            Uri uri;
            // A link that is not a well-formed absolute URI is skipped silently; nothing is
            // opened.
            if (Uri.TryCreate(viewModel.Link, UriKind.Absolute, out uri))
            {
                Device.OpenUri(uri);
            }
            // Keeps the button disabled for a further 120 ms after the open request, so a quick
            // double tap does not open the link twice.
            await Task.Delay(120);

            _LinkButton.IsEnabled = true;
        }

        private async void MoreButton_Clicked(object sender, EventArgs e)
        {
            _MoreButton.IsEnabled = false;

            // The button is enabled again only once the push of the detail page has completed.
            await Navigation.PushAsync(new NewsDetailPage(BindingContext as NewsViewModel));

            _MoreButton.IsEnabled = true;
        }
    }
}
