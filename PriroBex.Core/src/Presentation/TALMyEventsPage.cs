/*
 * Shows the user's exams in three lists (booked, suggested and pre-booked), with a hidden
 * notifications area and a short hint above them. LoadView builds every view once. OnAppearing
 * then shows the loading view and starts LoadEventsAsync. That method fetches all three lists in
 * one service call and refills the ObservableCollections bound to the ListViews. It then sets each
 * list's empty-state placeholder and swaps Content to either the scrolling list view or the error
 * view. Tapping a row pushes a detail page, and the error view's retry button runs the same fetch
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public class TALMyEventsPage : DetailPageBase
    {
        /// <summary>
        /// Three root views are swapped into Content: the scrolling lists, a spinner shown while
        /// fetching, and an error view with retry. Only one is shown at a time.
        /// </summary>
        ScrollView _ListViewLayout;
        StackLayout _LoadingViewLayout;
        StackLayout _ErrorViewLayout;

        /// <summary>
        /// Each list has a wrapper holding its ListView and a placeholder holding an empty-state
        /// message. LoadEventsAsync makes exactly one of each pair visible.
        /// </summary>
        StackLayout _BookedListWrapper;
        StackLayout _BookedListPlaceholder;
        /// <summary>
        /// Bound as the booked ListView's ItemsSource, so Clear and Add in LoadEventsAsync update
        /// the rows without rebinding.
        /// </summary>
        ObservableCollection<TALEvent> _BookedTalEvents = new ObservableCollection<TALEvent>();

        StackLayout _SuggestedListWrapper;
        StackLayout _SuggestedListPlaceholder;
        ObservableCollection<TALEvent> _SuggestedTalEvents = new ObservableCollection<TALEvent>();

        StackLayout _PreBookedListWrapper;
        StackLayout _PreBookedListPlaceholder;
        /// <summary>
        /// Wraps the whole pre-booked section, heading included, so it can be hidden as one block
        /// when there are no pre-bookings.
        /// </summary>
        StackLayout _PreBookedExamsLayout;
        ObservableCollection<TALEventPreBooking> _PreBookedTalEvents = new ObservableCollection<TALEventPreBooking>();

        /// <summary>
        /// Starts hidden. It sits at the top of the scroll content and is exposed through the
        /// NotifsLayout override.
        /// </summary>
        StackLayout _NotifsLayout;

        public TALMyEventsPage() : base(true)
        {
        }

        /// <summary>
        /// Runs each time the page is shown, including on return from a pushed detail page, so the
        /// lists are fetched again on every visit. It uses _LoadingViewLayout from LoadView, which
        /// must already have run or Content would be set to null.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = _LoadingViewLayout;
            // LoadEventsAsync is async void and catches its own errors. Neither load is awaited,
            // so both start and this method returns at once.
            LoadEventsAsync();
            LoadNotificationsAsync().Forget();
        }

        public override StackLayout NotifsLayout { get { return _NotifsLayout; } }


        protected override void LoadView()
        {
            this.Title = PriroBexResources.Label_MyExams;
            Icon = "ic_assignments.png";


            // RowHeight takes an int, so the scaled size is truncated: a scaled value of 76.8
            // gives rows 76 units tall.
            var bookedListView = new ListView { RowHeight = (int)UserPrefScaleHelper.GetScaledSize(64) };
            bookedListView.ItemsSource = this._BookedTalEvents;
            bookedListView.ItemTemplate = new DataTemplate(typeof(TALEventCell));
            bookedListView.BackgroundColor = Color.Transparent;
            if (Device.RuntimePlatform == Device.Android)
            {
                bookedListView.SeparatorColor = Color.FromHsla(0, 0, 0.5, 0.8);
            }
            bookedListView.Header = new Label { HeightRequest = 0 };
            bookedListView.Footer = new Label { HeightRequest = 0 };
            bookedListView.ItemSelected += async (sender, e) =>
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item,
                // and this return stops that second event from opening another page. Clearing the
                // selection also lets the same row be tapped again later.
                if (e.SelectedItem == null) return;
                var detailPage = new TALEventInfoPage((TALEvent)e.SelectedItem);
                bookedListView.SelectedItem = null;
                await this.Navigation.PushAsync(detailPage);
            };

            this._BookedListWrapper = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                Children = { bookedListView }
            };

            this._BookedListPlaceholder = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(16, 0),
                Children = {
                    new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
                        Text = PriroBexResources.Message_TalNoBookedExams,
                        HorizontalTextAlignment = TextAlignment.Center}
                }
            };


            // Suggested rows are taller (96 before scaling) and use their own cell template rather
            // than the booked-row template.
            var suggestedListView = new ListView { RowHeight = (int)UserPrefScaleHelper.GetScaledSize(96) };
            suggestedListView.ItemsSource = this._SuggestedTalEvents;
            suggestedListView.ItemTemplate = new DataTemplate(typeof(TALSuggestedEventCell));
            suggestedListView.BackgroundColor = Color.Transparent;
            if (Device.RuntimePlatform == Device.Android)
            {
                suggestedListView.SeparatorColor = Color.FromHsla(0, 0, 0.5, 0.8);
            }
            suggestedListView.Header = new Label { HeightRequest = 0 };
            suggestedListView.Footer = new Label { HeightRequest = 0 };
            suggestedListView.ItemSelected += async (sender, e) =>
            {
                // Same guard as the booked list: the null event raised by clearing the selection
                // is ignored.
                if (e.SelectedItem == null) return;
                var detailPage = new TALEventInfoPage((TALEvent)e.SelectedItem);
                suggestedListView.SelectedItem = null;
                await this.Navigation.PushAsync(detailPage);
            };

            this._SuggestedListWrapper = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                Children = { suggestedListView }

            };

            this._SuggestedListPlaceholder = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(16, 0),
                Children = {
                    new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
                        Text = PriroBexResources.Message_TalNoExamSuggestion,
                        HorizontalTextAlignment = TextAlignment.Center}
                }
            };

            // Uses the same row height and cell template as the booked list, although its items
            // are TALEventPreBooking.
            var preBookedListView = new ListView { RowHeight = (int)UserPrefScaleHelper.GetScaledSize(64) };
            preBookedListView.ItemsSource = this._PreBookedTalEvents;
            preBookedListView.ItemTemplate = new DataTemplate(typeof(TALEventCell));
            preBookedListView.BackgroundColor = Color.Transparent;
            if (Device.RuntimePlatform == Device.Android)
            {
                preBookedListView.SeparatorColor = Color.FromHsla(0, 0, 0.5, 0.8);
            }
            preBookedListView.Header = new Label { HeightRequest = 0 };
            preBookedListView.Footer = new Label { HeightRequest = 0 };
            // Selection opens TALEventInfoPreBookingPage with the pre-booking and false, instead
            // of TALEventInfoPage.
            preBookedListView.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var detailPage = new TALEventInfoPreBookingPage((TALEventPreBooking)e.SelectedItem, false);
                preBookedListView.SelectedItem = null;
                await this.Navigation.PushAsync(detailPage);
            };

            this._PreBookedListWrapper = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                Children = { preBookedListView }
            };

            this._PreBookedListPlaceholder = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(16, 0),
                Children = {
                    new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
                        Text = PriroBexResources.Message_TalNoPreBookedExams,
                        HorizontalTextAlignment = TextAlignment.Center}
                }
            };

            // Heading, list wrapper and placeholder are grouped here so LoadEventsAsync can toggle
            // the whole section with one IsVisible.
            this._PreBookedExamsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children = {
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Padding = new Thickness(8, 16, 8, 0),
                        Children = {
                            new Label {
                                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                                FontAttributes = FontAttributes.Bold,
                                Text =  PriroBexResources.Label_PreBookedExams
                            }
                        }
                    },
                    _PreBookedListWrapper,
                    _PreBookedListPlaceholder
                }
            };

            this._NotifsLayout = new StackLayout { IsVisible = false };
            // Scroll content order from top: notifications, the unregister hint, booked exams,
            // suggested exams, then the pre-booked section.
            _ListViewLayout = new ScrollView
            {
                BackgroundColor = EvdevanColors.LightGrayBackgroundColor,
                Content =
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            _NotifsLayout,
                            new StackLayout()
                            {
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalOptions = LayoutOptions.Fill,
                                Padding = new Thickness(16,16,16,0),
                                Children =
                                {
                                    new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
                                        Text =  PriroBexResources.Message_TalPleaseUnregisterIfYouDontPlanToTakeTheExam
                                    }
                                }
                            },
                            new StackLayout
                            {
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalOptions = LayoutOptions.Fill,
                                Children = {
                                    new StackLayout
                                    {
                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                        HorizontalOptions = LayoutOptions.Fill,
                                        Padding = new Thickness(8, 16, 8, 0),
                                        Children = {
                                            new Label {
                                                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                                                FontAttributes = FontAttributes.Bold,
                                                Text =  PriroBexResources.Label_BookedExams
                                            }
                                        }
                                    },
                                    _BookedListWrapper,
                                    _BookedListPlaceholder
                                }
                            },

                            new StackLayout
                            {
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalOptions = LayoutOptions.Fill,
                                Children = {
                                    new StackLayout
                                    {
                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                        HorizontalOptions = LayoutOptions.Fill,
                                        Padding = new Thickness(8, 16, 8, 0),
                                        Children = {
                                            new Label {
                                                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                                                FontAttributes = FontAttributes.Bold,
                                                Text =  PriroBexResources.Label_SuggestedExams
                                            }
                                        }
                                    },
                                    _SuggestedListWrapper,
                                    _SuggestedListPlaceholder
                                }
                            },
                            _PreBookedExamsLayout
                        }
                    }
            };





            // Shown while a fetch runs: on first appearance, on every later appearance, and after
            // a retry tap.
            _LoadingViewLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(32, 16),
                Children = {
                    new ActivityIndicator {
                        IsRunning = true
                    },
                    new Label { HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                        Text = PriroBexResources.TALSearch_LoadingPleaseWait }
                }
            };

            var errorViewButton = new Button
            {
                Text = PriroBexResources.Action_TryAgain,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center
            };
            // Retry only fetches the events again; notifications are not reloaded here.
            errorViewButton.Clicked += (sender, e) =>
            {
                Content = _LoadingViewLayout;
                LoadEventsAsync();
            };
            var moreInfoButton = new Button
            {
                Text = PriroBexResources.TALSearch_ErrorFollowLink,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center
            };
            moreInfoButton.Clicked += (sender, e) =>
            {
                // Hands an external web page to the platform to open outside the app.
                Device.OpenUri(new Uri("http://www.university.example/student/dagens-tentor/"));
            };
            // The message label must stay the first child, because both catch blocks in
            // LoadEventsAsync cast Children.First() to Label and overwrite its text.
            _ErrorViewLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(32, 16),
                Children = {
                    new Label { HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                        Text =  PriroBexResources.TALSearch_Error,
                        TextColor = EvdevanColors.ErrorMessageColor },
                    errorViewButton,
                    new Label { HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                        Text =  PriroBexResources.TALSearch_ErrorFollowLinkIfError  },
                    moreInfoButton
                }
            };
            // The loading view stays in place until the first fetch ends.
            Content = _LoadingViewLayout;
        }

        /// <summary>
        /// Fetches booked, suggested and pre-booked exams in one awaited call, then fills each list
        /// in turn. Content switches to the list view only after all three are filled. Because the
        /// method is async void, nothing can await it, so every failure is caught here and turned
        /// into the error view.
        /// </summary>
        private async void LoadEventsAsync()
        {
            try
            {
                var talEvents = await ServiceFactory.Instance.TALService.GetMyExamsAsync();


                // Clearing first makes a repeat load replace the rows instead of appending to
                // them.
                this._BookedTalEvents.Clear();
                // Unlike PreBookedTalEvents, this list is not null-checked. A null here throws and
                // lands in the general catch, which shows the error view.
                foreach (var talEvent in talEvents.BookedTalEvents)
                {
                    this._BookedTalEvents.Add(talEvent);
                }
                // With two booked events, anyBookedTalEvents is true, so the list shows and the
                // placeholder hides. With zero events, the placeholder shows and the list hides.
                bool anyBookedTalEvents = this._BookedTalEvents.Count() > 0;
                this._BookedListPlaceholder.IsVisible = !anyBookedTalEvents;
                this._BookedListWrapper.IsVisible = anyBookedTalEvents;

                this._SuggestedTalEvents.Clear();
                // The suggested list is also iterated without a null check, with the same outcome
                // as the booked list.
                foreach (var talEvent in talEvents.SuggestedTalEvents)
                {
                    this._SuggestedTalEvents.Add(talEvent);
                }
                bool anySuggestedTalEvents = this._SuggestedTalEvents.Count() > 0;
                this._SuggestedListPlaceholder.IsVisible = !anySuggestedTalEvents;
                this._SuggestedListWrapper.IsVisible = anySuggestedTalEvents;

                this._PreBookedTalEvents.Clear();
                // A null pre-booked list is treated as empty, so the section ends up hidden.
                if (talEvents.PreBookedTalEvents != null)
                {
                    foreach (var preBookedTalEvent in talEvents.PreBookedTalEvents)
                    {
                        this._PreBookedTalEvents.Add(preBookedTalEvent);
                    }
                }
                bool anyPreBookedTalEvents = _PreBookedTalEvents != null && this._PreBookedTalEvents.Count() > 0;
                this._PreBookedListPlaceholder.IsVisible = !anyPreBookedTalEvents;
                this._PreBookedListWrapper.IsVisible = anyPreBookedTalEvents;
                // An empty result hides the whole section, heading included, rather than showing
                // an empty heading.
                this._PreBookedExamsLayout.IsVisible = anyPreBookedTalEvents;
                // Switching Content only at the end means the user sees the spinner until all
                // three lists and their visibility flags are set.
                Content = _ListViewLayout;

            }
            catch (HttpClientException e)
            {
                // This starting value is discarded, because an out parameter must be assigned by
                // the callee. alertMessage ends up holding whatever
                // HandleAppProxyHttpClientException writes.
                string alertMessage = PriroBexResources.TALSearch_Error;
                HttpUtil.HandleAppProxyHttpClientException(e, out alertMessage);
                // The exception is passed on with Warning severity before the error view is shown.
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
                ((Label)_ErrorViewLayout.Children.First()).Text = alertMessage;
                Content = _ErrorViewLayout;
            }
            catch (Exception e)
            {
                // Any other failure, such as a null booked or suggested list, shows the generic
                // error text. This also replaces any message left on the label by an earlier HTTP
                // failure.
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
                ((Label)_ErrorViewLayout.Children.First()).Text = PriroBexResources.TALSearch_Error;
                Content = _ErrorViewLayout;
            }
        }
    }
}
