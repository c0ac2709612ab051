/*
 * A feedback page whose single button opens an empty mail draft. The button is built in code and
 * added to a container from the page markup after InitializeComponent has run. The recipient comes
 * from config when it is set and is otherwise an empty string. If the platform mail service
 * reports that it cannot send, an error dialog is shown instead of the draft.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class SendFeedbackPage : DetailPageBase
    {
        public SendFeedbackPage() : base(true)
        {
            InitializeComponent();
            AddCreateSendFeedbackButtonToLayout();
        }

        void AddCreateSendFeedbackButtonToLayout()
        {
            var sendFeedbackButton = new Button
            {
                Text = PriroBexResources.Action_SendFeedback,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            sendFeedbackButton.Clicked += async (sender, e) =>
            {
                // Stays disabled across the awaited draft or alert, so repeated taps cannot open
                // anything extra.
                sendFeedbackButton.IsEnabled = false;
                await ShowSendFeedbackFormAsync();
                sendFeedbackButton.IsEnabled = true;
            };

            // Android styling swaps the large font for medium and applies the shared button colors
            // and padding.
            if (Device.OS == TargetPlatform.Android)
            {
                sendFeedbackButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                sendFeedbackButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                sendFeedbackButton.FontFamily = "Roboto";
                sendFeedbackButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                sendFeedbackButton.Padding = new Thickness(8, 0);
            }
            _SendFeedbackButtonLayout.Children.Add(sendFeedbackButton);
        }

        async Task ShowSendFeedbackFormAsync()
        {
            var config = ServiceFactory.Instance.ConfigService.GetConfig();
            var contactEmail = String.Empty;
            // Only a null address falls back to the default; an empty configured string passes
            // through unchanged, and in both cases the draft has an empty recipient.
            if(config != null && config.AppConfig != null && config.AppConfig.InAppFeedbackContactEmail != null)
            {
                contactEmail = config.AppConfig.InAppFeedbackContactEmail;
            }

            // Looked up on every call; CanSend picks between opening the draft and showing the
            // no-account alert.
            var mailService = DependencyService.Get<Dependencies.IEmailService>();
            if (mailService.CanSend)
                await mailService.ShowDraftAsync(PriroBexResources.Message_SendFeedbackMailSubject, 
                                                 string.Empty, 
                                                 false,
                                                 contactEmail,
                                                 PriroBexResources.Message_SendFeedbackSendMailWith);
            else
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_SendFeedbackNoMailAccount, PriroBexResources.Button_Ok);
        }
    }
}
