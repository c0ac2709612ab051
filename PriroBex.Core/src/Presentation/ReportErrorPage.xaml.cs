/*
 * A help page with two buttons that are created in code and added to containers declared in the
 * page markup. One button opens a system-status web page; the other opens a prefilled error-report
 * mail draft. InitializeComponent must run before the buttons are added, because it creates
 * _DriftInfoButtonLayout and _ReportButtonLayout. The report body carries the user id or
 * "anonymous", the app name, the version and the platform. When the mail service cannot send, an
 * error dialog is shown instead of the draft.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class ReportErrorPage : DetailPageBase
    {
        public ReportErrorPage() : base(true)
        {
            InitializeComponent();
            AddDriftInfoButtonToLayout();
            AddCreateReportButtonToLayout();
        }

        void AddDriftInfoButtonToLayout()
        {
            var driftInfoButton = new Button
            {
                Text = PriroBexResources.Label_SystemStatus,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            driftInfoButton.Clicked += (sender, e) =>
            {
                // The handler runs synchronously, so the button is disabled only while the URL is
                // chosen and opened.
                driftInfoButton.IsEnabled = false;
                var config = ServiceFactory.Instance.ConfigService.GetConfig();
                // Built-in address used when there is no config, no AppConfig, or an empty
                // DriftInfoUrl; any non-empty configured value replaces it.
                var driftInfoUrl = "http://www.university.example/insidan/it/driftinfo?l=sv";
                if (config != null && config.AppConfig != null && !string.IsNullOrEmpty(config.AppConfig.DriftInfoUrl))
                {
                    driftInfoUrl = config.AppConfig.DriftInfoUrl;
                }
                Device.OpenUri(new Uri(driftInfoUrl));
                driftInfoButton.IsEnabled = true;
            };

            // On Android the button gets the shared Android colors, a medium font in place of
            // large and 8 units of horizontal padding, matching UiUtil.CreateLargeButton.
            if (Device.OS == TargetPlatform.Android)
            {
                driftInfoButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                driftInfoButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                driftInfoButton.FontFamily = "Roboto";
                driftInfoButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                driftInfoButton.Padding = new Thickness(8, 0);
            }
            _DriftInfoButtonLayout.Children.Add(driftInfoButton);
        }

        void AddCreateReportButtonToLayout()
        {
            var reportButton = new Button
            {
                Text = PriroBexResources.Action_Report,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            reportButton.Clicked += async (sender, e) =>
            {
                // Stays disabled across the awaited draft or alert, so a second tap cannot open
                // another one while the first is pending.
                reportButton.IsEnabled = false;
                await ShowReportFormAsync();
                reportButton.IsEnabled = true;
            };

            if (Device.OS == TargetPlatform.Android)
            {
                reportButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                reportButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                reportButton.FontFamily = "Roboto";
                reportButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                reportButton.Padding = new Thickness(8, 0);
            }
            _ReportButtonLayout.Children.Add(reportButton);
        }

        async Task ShowReportFormAsync()
        {
            // Resolved from the dependency registry on every call; CanSend decides between
            // drafting mail and showing the no-account alert.
            var mailService = DependencyService.Get<Dependencies.IEmailService>();
            if (mailService.CanSend)
            {
                var whoami = await ServiceFactory.Instance.ConfigService.GetWhoamiFromDbAsync();
                // Falls back to "anonymous" when no whoami record is stored or the stored one is
                // not authenticated.
                var liUid = whoami != null && whoami.IsAuthenticated ? whoami.LiUid : "anonymous";
                var appName = "PriroBex";
                var appVersion = ServiceFactory.Instance.CompatibilityService.GetAppVersion();
                // Interpolating the platform enum yields its member name, for example Android or
                // iOS.
                var device = $"{Device.OS}";


                // The arguments fill the localized format in this order: user id, app name,
                // version, platform.
                var bodyMessage = LocUtil.Format(PriroBexResources.Message_ReportErrorMailBodyFormat,
                                                                          liUid,
                                                                          appName,
                                                                          appVersion,
                                                                          device);

                // Opens a draft with the localized subject, the body built above, a fixed helpdesk
                // recipient and the localized send-with text.
                await mailService.ShowDraftAsync(PriroBexResources.Message_ReportErrorMailSubject, 
                                                 bodyMessage, 
                                                 false, 
                                                 "helpdesk@student.university.example",
                                                 PriroBexResources.Message_ReportErrorSendMailWith);
            }
            else
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_ReportErrorNoMailAccount, PriroBexResources.Button_Ok);
        }
    }
}
