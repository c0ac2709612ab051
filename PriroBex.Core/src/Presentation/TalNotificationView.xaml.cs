/*
 * Shows a TAL notification banner bound to its view model. When there are notifications, it adds
 * one action button: a single notification opens its event info page, and several open a list of
 * all of them. Each click handler disables its button while the page is pushed and enables it
 * afterwards. Pushes go through PushPageAsync so detail pages get their navigation hook.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    public partial class TalNotificationView : ContentView
    {
        TalNotificationViewModel ViewModel { get; }

        public TalNotificationView(TalNotificationViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            BindingContext = ViewModel;

            // Android uses the smaller named size, other platforms the medium one.
            _Label.FontSize = Device.GetNamedSize(Device.RuntimePlatform == Device.Android ? NamedSize.Small : NamedSize.Medium, typeof(Label));

            if (ViewModel.HasNotification)
            {
                Button button;
                // The button is chosen once at construction from NotificationCount, so later
                // changes to the view model do not swap it.
                if (viewModel.NotificationCount == 1)
                {
                    button = UiUtil.CreateMediumButton(PriroBexResources.Action_Register);
                    button.Clicked += RegisterButton_Clicked;
                }
                else
                {
                    button = UiUtil.CreateMediumButton(PriroBexResources.Action_ShowAll);
                    button.Clicked += ShowAllButton_Clicked;
                }
                _ButtonLayout.Children.Add(button);
            }
        }

        async void RegisterButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }

            // Null-conditional access lets a missing view model, a missing notification or an
            // empty list skip navigation while still re-enabling the button.
            var talEvent = ViewModel?.TalNotification?.Notifications?.FirstOrDefault();
            if (talEvent != null)
            {
                await PushPageAsync(new TALEventInfoPage(talEvent)); 
            }

            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        async void ShowAllButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }

            var talEvents = ViewModel?.TalNotification?.Notifications;
            if (talEvents != null)
            {
                await PushPageAsync(new TALStaticEventListPage(talEvents)); 
            }

            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        async void DismissButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }

            var talEvents = ViewModel?.TalNotification?.Notifications;
            // Pushes the list only when the count is not exactly one, so a single notification
            // leads nowhere from this handler.
            if (talEvents != null && talEvents.Count != 1)
            {
                await PushPageAsync(new TALStaticEventListPage(talEvents));
            }

            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        async Task PushPageAsync(Page page)
        {
            // OnNavigating is called after the push has completed, and only for pages derived from
            // DetailPageBase.
            await Navigation.PushAsync(page);

            (page as DetailPageBase)?.OnNavigating();
        }
    }
}
