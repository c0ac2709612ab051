/*
 * Builds a scrollable debug page whose rows let a tester set date, NIN and LIN override values
 * held by TestService.Instance. When PriroBexProdConf.IsCrashGenerationAvailable is set, it also
 * adds rows that clear cached TAL data, throw crashes or run a failing HTTP request. LoadView
 * calls one Create…Layout method per row, and each passes its control to CreateLineLayout to get a
 * label-plus-control line; thin gray BoxViews separate the lines. Override controls are filled
 * from TestService when built and write back to it from their event handlers, so the stored values
 * outlive this page.
 */
using Acr.UserDialogs;
using PriroBex.Core;
using PriroBex.Core.Conf;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Http;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class DebugSettingsPage : DetailPageBase
    {
        /// <summary>
        /// Kept as fields so handlers built in the Create…Layout methods can reach the controls
        /// later; only the NIN and LIN handlers read their field, while the date handler uses the
        /// event args.
        /// </summary>
        private FormDatePicker _OverrideDatePicker;
        private FormEntry _OverrideNinEntry;
        private FormEntry _OverrideLinEntry;

        public DebugSettingsPage() : base(true)
        {
        }

        /// <summary>
        /// Rows are added in a fixed order, each followed by a separator. Content is assigned
        /// before the rows are added, which works because the same overrideLayout instance is
        /// filled afterwards.
        /// </summary>
        protected override void LoadView()
        {
            Title = "Debug";

            StackLayout overrideDateLayout = CreateOverrideDateLayout();
            StackLayout overrideNinLayout = CreateOverrideNINLayout();
            StackLayout overrideLinLayout = CreateOverrideLINLayout();

            StackLayout overrideLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(20.0, 0.0, 0.0, 8.0)
            };

            Content = new ScrollView
            {
                Content = overrideLayout
            };

            overrideLayout.Children.Add(overrideDateLayout);
            overrideLayout.Children.Add(new BoxView
            {
                Color = Color.Gray,
                HeightRequest = 1.0,
                Opacity = 0.333
            });

            overrideLayout.Children.Add(overrideNinLayout);
            overrideLayout.Children.Add(new BoxView
            {
                Color = Color.Gray,
                HeightRequest = 1.0,
                Opacity = 0.333
            });

            overrideLayout.Children.Add(overrideLinLayout);
            overrideLayout.Children.Add(new BoxView
            {
                Color = Color.Gray,
                HeightRequest = 1.0,
                Opacity = 0.333
            });

            // The four tool rows and their separators appear only when crash generation is
            // enabled; otherwise the page shows just the three override rows.
            if (PriroBexProdConf.IsCrashGenerationAvailable)
            {
                StackLayout clearTalCacheLayout = CreateClearTalCacheLayout();
                StackLayout crashAppNRELayout = CreateCrashAppNRELayout();
                StackLayout crashAppNREAsyncLayout = CreateCrashAppNREAsyncLayout();
                StackLayout http404ErrorLayout = CreateHttp404ErrorLayout();

                overrideLayout.Children.Add(clearTalCacheLayout);
                overrideLayout.Children.Add(new BoxView
                {
                    Color = Color.Gray,
                    HeightRequest = 1.0,
                    Opacity = 0.333
                });

                overrideLayout.Children.Add(crashAppNRELayout);
                overrideLayout.Children.Add(new BoxView
                {
                    Color = Color.Gray,
                    HeightRequest = 1.0,
                    Opacity = 0.333
                });

                overrideLayout.Children.Add(crashAppNREAsyncLayout);
                overrideLayout.Children.Add(new BoxView
                {
                    Color = Color.Gray,
                    HeightRequest = 1.0,
                    Opacity = 0.333
                });

                overrideLayout.Children.Add(http404ErrorLayout);
                overrideLayout.Children.Add(new BoxView
                {
                    Color = Color.Gray,
                    HeightRequest = 1.0,
                    Opacity = 0.333
                });
            }
        }

        private StackLayout CreateOverrideDateLayout()
        {
            // An empty or whitespace stored value means no override, so the picker starts at the
            // current local date.
            string overrideDate = TestService.Instance.OverrideDateString;
            DateTime dateTime = DateTime.Now;

            if (!string.IsNullOrWhiteSpace(overrideDate))
            {
                // The stored string must be exactly a four-digit year, two-digit month and
                // two-digit day with no separators; any other non-blank value makes ParseExact
                // throw FormatException while the page is being built.
                dateTime = DateTime.ParseExact(overrideDate, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            _OverrideDatePicker = new FormDatePicker
            {
                WidthRequest = 160.0,
                Date = dateTime
            };

            // Every selection writes the picked date back in the same yyyyMMdd invariant format
            // the parse above expects, so the value round-trips between visits.
            _OverrideDatePicker.DateSelected += (sender, e) =>
            {
                TestService.Instance.OverrideDateString = e.NewDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            };

            return CreateLineLayout("Override date:", _OverrideDatePicker);
        }

        private StackLayout CreateOverrideNINLayout()
        {
            _OverrideNinEntry = new FormEntry
            {
                WidthRequest = 160.0,
                Placeholder = "T.ex: 19700101P001"
            };

            // Only a non-blank stored NIN is copied in; otherwise the placeholder stays visible.
            string overrideNIN = TestService.Instance.OverrideNIN;

            if (!string.IsNullOrWhiteSpace(overrideNIN))
            {
                _OverrideNinEntry.Text = overrideNIN;
            }

            // The value is saved when the entry loses focus, not on each keystroke; whatever text
            // is present then, including empty, replaces the stored NIN.
            _OverrideNinEntry.Unfocused += (sender, e) =>
            {
                TestService.Instance.OverrideNIN = _OverrideNinEntry.Text;
            };

            return CreateLineLayout("Override NIN:", _OverrideNinEntry);
        }

        private StackLayout CreateOverrideLINLayout()
        {
            _OverrideLinEntry = new FormEntry
            {
                WidthRequest = 160.0,
                Placeholder = "T.ex: 3f2a1b4c-0000-4000-8000-000000000001"
            };

            string overrideLIN = TestService.Instance.OverrideLIN;

            if (!string.IsNullOrWhiteSpace(overrideLIN))
            {
                _OverrideLinEntry.Text = overrideLIN;
            }

            // As with the NIN row, the stored LIN is replaced only when the entry loses focus,
            // with whatever text it holds.
            _OverrideLinEntry.Unfocused += (sender, e) =>
            {
                TestService.Instance.OverrideLIN = _OverrideLinEntry.Text;
            };

            return CreateLineLayout("Override LIN:", _OverrideLinEntry);
        }

        private StackLayout CreateClearTalCacheLayout()
        {
            Button clearTalCacheButton = new Button
            {
                Text = "Clear",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Shows a loading indicator, then clears the TAL event store and the special-need
            // semester store one after the other through the same CleanOnLogoutAsync calls, then
            // hides the indicator.
            clearTalCacheButton.Clicked += async (sender, e) =>
            {
                UserDialogs.Instance.ShowLoading("");
                await DAOFactory.Instance.TALEventDao.CleanOnLogoutAsync();
                await DAOFactory.Instance.TALSpecialNeedSemestersDao.CleanOnLogoutAsync();
                UserDialogs.Instance.HideLoading();
            };

            // Android buttons get the shared Android colors, the Roboto font and horizontal
            // padding; other platforms keep the default button look.
            if (Device.OS == TargetPlatform.Android)
            {
                clearTalCacheButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                clearTalCacheButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                clearTalCacheButton.FontFamily = "Roboto";
                clearTalCacheButton.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                clearTalCacheButton.Padding = new Thickness(8.0, 0.0);
            }

            return CreateLineLayout("Clear TAL Cache:", clearTalCacheButton);
        }

        private StackLayout CreateCrashAppNRELayout()
        {
            Button crashButton = new Button
            {
                Text = "Crash!",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Reading Length on a null string throws NullReferenceException synchronously on the
            // UI thread inside the click handler, and nothing here catches it.
            crashButton.Clicked += (sender, e) =>
            {
                string dontKnowWhy = null;
                int crashVariable = dontKnowWhy.Length;
            };

            if (Device.OS == TargetPlatform.Android)
            {
                crashButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                crashButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                crashButton.FontFamily = "Roboto";
                crashButton.Padding = new Thickness(8.0, 0.0);
            }

            return CreateLineLayout("Crash (NRE):", crashButton);
        }

        private StackLayout CreateCrashAppNREAsyncLayout()
        {
            Button crashButton = new Button
            {
                Text = "Crash!",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            crashButton.Clicked += async (sender, e) =>
            {
                // The null dereference happens inside a Task.Run delegate on a thread-pool thread.
                // Awaiting that task rethrows the exception in this async void handler, which has
                // no caller to observe it, so it is raised on the captured synchronization
                // context.
                await Task.Run(() =>
                {
                    string dontKnowWhy = null;
                    int crashVariable = dontKnowWhy.Length;
                });
            };

            if (Device.OS == TargetPlatform.Android)
            {
                crashButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                crashButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                crashButton.FontFamily = "Roboto";
                crashButton.Padding = new Thickness(8.0, 0.0);
            }

            return CreateLineLayout("Crash (NRE, async):", crashButton);
        }

        private StackLayout CreateHttp404ErrorLayout()
        {
            Button createHttp404ErrorButton = new Button
            {
                Text = "Create!",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            createHttp404ErrorButton.Clicked += async (sender, e) =>
            {
                // Both start empty; if the GET succeeds, neither catch runs and the alert below
                // shows an empty title and message.
                string errorMessage = "";
                string errorTitle = "";

                try
                {
                    // Any exception from this GET is turned into dialog text by the catch blocks
                    // below.
                    await AppProxyHttpClient.Instance.PerformGetAsync("public/whoamii");
                }
                catch (HttpClientException ex)
                {
                    // For the client's own exception type, HandleAppProxyHttpClientException fills
                    // errorMessage through its out parameter, and the exception is then reported
                    // at warning severity.
                    errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                    HttpUtil.HandleAppProxyHttpClientException(ex, out errorMessage);
                    HttpUtil.HandleExceptionAfterHttpRequest(ex, Util.Severity.Warning);
                }
                catch (Exception ex)
                {
                    // Any other exception gets the generic unknown-error text but is reported the
                    // same way.
                    errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                    errorMessage = PriroBexResources.Error_Unknown;
                    HttpUtil.HandleExceptionAfterHttpRequest(ex, Util.Severity.Warning);
                }

                // Runs after success and after either catch, so every click ends in a dialog.
                await DisplayAlert(errorTitle, errorMessage, PriroBexResources.Button_Ok);
            };

            if (Device.OS == TargetPlatform.Android)
            {
                createHttp404ErrorButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                createHttp404ErrorButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                createHttp404ErrorButton.FontFamily = "Roboto";
                createHttp404ErrorButton.Padding = new Thickness(8.0, 0.0);
            }

            return CreateLineLayout("HTTP 404 Error:", createHttp404ErrorButton);
        }

        /// <summary>
        /// Lays out one row: a small, start-aligned label that takes the spare width, with the
        /// control at the end inside its own horizontal StackLayout. inputViewFill stretches that
        /// holder instead of pinning it to the end; every caller here leaves it false.
        /// </summary>
        private static StackLayout CreateLineLayout(string lineLabel, View inputView, bool inputViewFill = false)
        {
            Label label = new Label
            {
                Text = lineLabel,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            StackLayout inputViewLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = inputViewFill ? LayoutOptions.FillAndExpand : LayoutOptions.End
            };

            inputViewLayout.Children.Add(inputView);

            if (Device.OS == TargetPlatform.iOS)
            {
                // On iOS the control is given a fixed 40-unit height.
                inputView.HeightRequest = 40.0;
            }

            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // iOS rows get no bottom padding while the others get 8 at top and bottom.
            StackLayout lineLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = Device.OnPlatform(new Thickness(0.0, 8.0, 20.0, 0.0),
                    new Thickness(0.0, 8.0, 20.0, 8.0),
                    new Thickness(0.0, 8.0, 20.0, 8.0))
            };

            lineLayout.Children.Add(label);
            lineLayout.Children.Add(inputViewLayout);

            return lineLayout;
        }
    }
}
