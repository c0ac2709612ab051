/*
 * Shows how to subscribe to a schedule in Google Calendar on Android, with a help toolbar item, a
 * local HTML info view and two action buttons. The constructor stores the schedule URL and the
 * proxy-check result, then starts LoadAsync. LoadAsync builds the XAML controls, sets the
 * unavailable-proxy notice from the stored result, loads the localized HTML and only then adds the
 * buttons. One button pushes AndroidSubscribeScheduleViaWebPage with the same URL and result. The
 * other opens a mail draft that embeds the URL and the configured Google Calendar links.
 */
using System;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class AndroidSubscribeSchedulePage : ContentPage
    {
        /// <summary>
        /// Schedule address that is handed on to the via-web page and written into the mail body.
        /// </summary>
        string _ScheduleUrl;
        /// <summary>
        /// Outcome of the schedule proxy check; here and on the via-web page it only decides which
        /// unavailable-proxy labels are shown.
        /// </summary>
        TryScheduleProxyResult _TryResult;
        public AndroidSubscribeSchedulePage (string scheduleUrl, TryScheduleProxyResult tryResult)
        {
            _ScheduleUrl = scheduleUrl;
            _TryResult = tryResult;

            // The help item opens the schema help page modally, wrapped in its own navigation
            // page, and the push is not awaited.
            var toolbarItem = new ToolbarItem(
                PriroBexResources.Action_Help,
                "ic_help_outline_white.png",
                () =>
                {
                    Navigation.PushModalAsync(new EvdevanNavPage(new SchemaHelpPage()));
                },
                ToolbarItemOrder.Primary);

            ToolbarItems.Add(toolbarItem);
            // Not awaited: LoadAsync runs synchronously up to its first await, so the controls
            // exist and the proxy notice is set before the constructor returns, while the HTML and
            // the buttons arrive later.
            LoadAsync();
        }

        void AddGoToWebButton()
        {
            var goToWebButton = UiUtil.CreateMediumButton(SchemaResources.Action_ToGoogleCalendar);
            goToWebButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
            goToWebButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            // The button stays disabled while the push is awaited, so taps during the push are
            // ignored.
            goToWebButton.Clicked += async (sender, e) =>
                {
                    goToWebButton.IsEnabled = false;
                    await GoToWebAsync();
                    goToWebButton.IsEnabled = true;
                };

            _ButtonLayout.Children.Add(goToWebButton);
        }


        async System.Threading.Tasks.Task GoToWebAsync()
        {
            var scheduleSubPage = new AndroidSubscribeScheduleViaWebPage(_ScheduleUrl, _TryResult);
            await Navigation.PushAsync(scheduleSubPage);
        }


        void AddEmailButton()
        {
            var emailButton = UiUtil.CreateLargeButton(SchemaResources.Action_EmailSubscribeGoogleCalendarInfo);
            emailButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
            emailButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            // Disabled for the whole draft or alert flow, so taps meanwhile raise no further
            // drafts.
            emailButton.Clicked += async (sender, e) =>
                {
                    emailButton.IsEnabled = false;
                    await EmailAsync();
                    emailButton.IsEnabled = true;
                };

            _ButtonLayout.Children.Add(emailButton);
        }
            

        async System.Threading.Tasks.Task EmailAsync()
        {
            // Send mail with instructions to user
            var mailService = DependencyService.Get<IEmailService>();

            // When no mail can be sent, only an error alert is shown and no draft is built.
            if(mailService.CanSend)
            {
                // Stays empty when no stored user exists or its email is blank, so the draft then
                // opens with no recipient.
                string mailAddress = "";
                Whoami user = await ServiceFactory.Instance.ConfigService.GetWhoamiFromDbAsync();
                if(user != null
                   && !string.IsNullOrWhiteSpace(user.Email))
                {
                    mailAddress = user.Email;
                }

                ConfigDTO config = ServiceFactory.Instance.ConfigService.GetConfig();
                var calendarAdd = config.AppConfig.GoogleCalendarAddCalendarUrl;
                var address = _ScheduleUrl;
                // Picks one of the two configured help URLs, Sv or En, through
                // LocUtil.LocaleString.
                var howTo = LocUtil.LocaleString(
                    config.AppConfig.GoogleCalendarHelpAddCalendarUrlSv,
                    config.AppConfig.GoogleCalendarHelpAddCalendarUrlEn);

                // The body has five lines in this order: the add-calendar link, a plain step, the
                // schedule URL, another plain step and the read-more help link.
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(string.Format(SchemaResources.Message_GoogleCalSubEmailInfo1Format, calendarAdd));
                sb.AppendLine(SchemaResources.Message_GoogleCalSubEmailInfo2);
                sb.AppendLine(string.Format(SchemaResources.Message_GoogleCalSubEmailInfo3Format, address));
                sb.AppendLine(SchemaResources.Message_GoogleCalSubEmailInfo4);
                sb.AppendLine(string.Format(SchemaResources.Message_GoogleCalSubEmailInfoReadMoreFormat, howTo));

                await mailService.ShowDraftAsync(
                    SchemaResources.Message_GoogleCalSubEmailInfoSubject,
                    sb.ToString(),
                    false,
                    mailAddress,
                    SchemaResources.Message_GoogleCalSubEmailInfoSendMailWith);
            }
            else
            {
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_NoMailAccount, PriroBexResources.Button_Ok);
            }
        }


        /// <summary>
        /// Maps the proxy result to the notice: Success hides the whole notice; ConnectivityError
        /// and TemporaryError show it with the general label; UnknownError and any other value show
        /// it with the unknown-error label instead.
        /// </summary>
        void ResolveUnavailableScheduleProxyLayoutVisibility()
        {
            switch (_TryResult)
            {
                case TryScheduleProxyResult.Success:
                    {
                        _UnavailableScheduleProxyLayout.IsVisible = false;
                        break;
                    }

                case TryScheduleProxyResult.ConnectivityError:
                case TryScheduleProxyResult.TemporaryError:
                    {
                        _UnavailableScheduleProxyLayout.IsVisible = true;
                        _UnavailableScheduleProxyLabel.IsVisible = true;
                        _UnavailableScheduleProxyUnknownErrorLabel.IsVisible = false;
                        break;
                    }

                case TryScheduleProxyResult.UnknownError:
                default:
                    _UnavailableScheduleProxyLayout.IsVisible = true;
                    _UnavailableScheduleProxyLabel.IsVisible = false;
                    _UnavailableScheduleProxyUnknownErrorLabel.IsVisible = true;
                    break;
            }
        }

        async void LoadAsync()
        {
            // Must run before the visibility switch, the WebView setup and the buttons, since all
            // of them use the named controls it creates.
            InitializeComponent();

            ResolveUnavailableScheduleProxyLayoutVisibility();

            var html = await Util.PriroBexCoreResourceLoader.GetLocalizedAndroidSchemaInfo();
            _WebView.Source = new HtmlWebViewSource { Html = html };
            // Links starting with "http", which includes https, are opened outside the app and
            // cancelled in the WebView; other navigations, such as loading the local HTML itself,
            // go ahead.
            _WebView.Navigating += (sender, e) =>
            {
                if(e.Url.StartsWith("http"))
                {
                    try
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch(Exception ex)
                    {
                        ReportUtil.Report(ex);
                    }
                    // Cancelled even when opening the link failed, so the WebView stays on the
                    // info page for any web link.
                    e.Cancel = true;
                }
            };

            // Added only after the HTML has loaded, go-to-web first and email second, which fixes
            // their order in _ButtonLayout.
            AddGoToWebButton();
            AddEmailButton();
        }
    }
}
