/*
 * Second step of the Android subscription flow. It shows the personal schedule link in an entry
 * with a copy button, plus a button that opens the configured Google Calendar add-calendar URL. It
 * also shows the same unavailable-proxy notice and help item as the first page. All setup happens
 * in the constructor, with InitializeComponent first because every later step uses its named
 * controls.
 */
using System;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class AndroidSubscribeScheduleViaWebPage : SafeContentPage
    {
        /// <summary>
        /// Read only by the visibility switch.
        /// </summary>
        TryScheduleProxyResult _TryResult;
        public AndroidSubscribeScheduleViaWebPage(string scheduleUrl, TryScheduleProxyResult tryResult)
        {
            _TryResult = tryResult;

            InitializeComponent();

            ResolveUnavailableScheduleProxyLayoutVisibility();

            var toolbarItem = new ToolbarItem(
                PriroBexResources.Action_Help,
                "ic_help_outline_white.png",
                () =>
                {
                    Navigation.PushModalAsync(new EvdevanNavPage(new SchemaHelpPage()));
                },
                ToolbarItemOrder.Primary);

            ToolbarItems.Add(toolbarItem);
            // The entry holds the link, and the copy button reads it from there rather than from
            // the constructor argument.
            _PersonalScheduleIcsLinkEntry.Text = scheduleUrl;
            AddCopyPersonalLinkButton();
            AddGoToGoogleCalendarButton();
        }

        void AddCopyPersonalLinkButton()
        {
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // iOS gets the plain copy icon, Android the white one and other platforms none.
            var button = UiUtil.CreateImageButton(
                            Device.OnPlatform(
                                "ic_action_copy.png",
                                "ic_action_copy_white.png",
                                null),
                            null,
                            horizontalOptions: LayoutOptions.CenterAndExpand);

            // On Android the button gets a fixed width of 48 units, the Android button background
            // and 8 units of horizontal padding.
            if(Device.OS == TargetPlatform.Android)
            {
                button.WidthRequest = 48d;
				button.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				button.Padding = new Thickness(8, 0);
            }

            button.Clicked += (sender, e) =>
                {
                    button.IsEnabled = false;
                    // Copies whatever text the entry holds at the moment of the tap and passes
                    // along the copied-to-clipboard message.
                    ServiceFactory.Instance.ClipboardService.CopyToClipboard(_PersonalScheduleIcsLinkEntry.Text, PriroBexResources.Message_CopiedToClipboard);
                    button.IsEnabled = true;
                };

            _PersonalScheduleIcsLinkLayout.Children.Add(button);
        }


        void AddGoToGoogleCalendarButton()
        {
            var button = UiUtil.CreateMediumButton(SchemaResources.Action_ToGoogleCalendar);

            button.Clicked += (sender, e) =>
                {
                    button.IsEnabled = false;
                    ConfigDTO cfg = ServiceFactory.Instance.ConfigService.GetConfig();

                    // Nothing opens when no config is available or the add-calendar URL is blank;
                    // the button is re-enabled either way.
                    if(cfg != null
                       && !string.IsNullOrWhiteSpace(cfg.AppConfig.GoogleCalendarAddCalendarUrl))
                    {
                        Device.OpenUri(new Uri(cfg.AppConfig.GoogleCalendarAddCalendarUrl));
                    }

                    button.IsEnabled = true;
                };

            _GoToGoogleCalendarButtonLayout.Children.Add(button);
        }

        /// <summary>
        /// Same mapping as on AndroidSubscribeSchedulePage: Success hides the notice, connectivity
        /// and temporary errors show the general label, and unknown or other values show the
        /// unknown-error label.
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
    }
}
