/*
 * Presents a modal page asking the user to confirm booking an exam computer for one event. The
 * constructor only stores the event and the caller's texts and adds a close toolbar item. Each
 * time the page appears, it refetches the full event by id and then builds the layout from
 * whichever event it holds. The accept button hands the event to
 * TALEventController.BookComputerAsync, whose callback writes any returned event back into
 * _TalEvent. The page pops itself off the modal stack once booking succeeds.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using PriroBex.Core.Service;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using PriroBex.Core.Http;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Presentation
{
    public class TALEventBookComputerPage : SafeContentPage
    {
        /// <summary>
        /// Starts as the caller's light event and is later replaced by the refetched full event or
        /// by the event a booking returns, so it is reassigned after construction.
        /// </summary>
        TALEventLight _TalEvent;
        readonly string _Title;
        /// <summary>
        /// _Message becomes the small disclaimer text below the exam lines, _Accept the send
        /// button's text and _Cancel the close toolbar item's text.
        /// </summary>
        readonly string _Message;
        readonly string _Accept;
        readonly string _Cancel;

        ToolbarItem closeToolbarItem;
        /// <summary>
        /// Kept as a field so the click handler can disable it while a booking runs and enable it
        /// again on failure.
        /// </summary>
        Button _SendButton;

        StackLayout _MainStackLayout;
        ScrollView _ScrollView;

        public TALEventBookComputerPage(TALEventLight talEvent, string title, string message, string accept, string cancel)
        {
            _TalEvent = talEvent;
            _Title = title;
            _Message = message;
            _Accept = accept;
            _Cancel = cancel;

            // The toolbar item's action is synchronous, so closing goes through TryClose instead
            // of being awaited here.
            closeToolbarItem = new ToolbarItem(_Cancel, null, () => { TryClose(); });
            ToolbarItems.Add(closeToolbarItem);
        }

        protected async Task CloseAsync()
        {
            // Only a modal presentation can be dismissed here; if the modal stack is empty the
            // page stays open and the miss is only logged.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                ServiceFactory.Instance.LogService.DLog("TALEventBookComputerPage: No modal view could be dismissed", LogTag.GENERAL);
            }
        }

        protected void TryClose()
        {
            TryCloseAsync().Forget();
        }

        protected async Task TryCloseAsync()
        {
            await CloseAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing cannot be awaited, so loading is started without waiting; the whole
            // content is rebuilt each time the page appears.
            DelayedLoadViewAsync().Forget();
        }

        async Task DelayedLoadViewAsync()
        {
            if (_TalEvent != null)
            {
                // A null answer keeps the event already held, so the page still builds from the
                // light data when the full event cannot be found.
                var talEvent = await ServiceFactory.Instance.TALService.GetTALEventWithIdAsync(_TalEvent.EventId);
                if (talEvent != null)
                {
                    _TalEvent = talEvent;
                }
            }
            DelayedLoadView();
        }

        void DelayedLoadView()
        {
            BuildGUI();
        }

        async Task<bool> BookComputerAsync()
        {
            // The callback keeps the current event when the controller passes null, so a booking
            // never clears _TalEvent.
            return await TALEventController.BookComputerAsync(this, _TalEvent, (TALEventLight e) => { _TalEvent = e ?? _TalEvent; });
        }

        /// <summary>
        /// Shared defaults for every info line on this page: medium size, black text, start-aligned
        /// and word-wrapped.
        /// </summary>
        class EvenInfoLabel : Label
        {
            public EvenInfoLabel()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                TextColor = EvdevanColors.BlackTextColor;
                HorizontalOptions = LayoutOptions.Start;
                LineBreakMode = LineBreakMode.WordWrap;
            }
        }

        void BuildGUI()
        {
            Title = _Title;

            var views = new List<View>();

            AddExamNameLine(views);
            AddExamDateLine(views);
            AddDisclaimerLine(views);

            // The action line is built separately so it can sit below the scroll view instead of
            // inside it.
            var actionLine = BuildActionLine();

            _MainStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(14, 0, 14, 0)
            };

            _ScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(0, 16, 0, 4),
                    Children = { _MainStackLayout }
                }
            };

            // The scroll view expands into the free height while the action line stays under it,
            // so the button remains visible however long the texts are.
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children = { _ScrollView, actionLine }
            };

            foreach (var view in views)
            {
                _MainStackLayout.Children.Add(view);
            }

            BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
        }

        void AddExamNameLine(List<View> views)
        {
            // Reads _TalEvent members directly, so the page expects a non-null event by the time
            // it builds.
            var localizedCourseLabel = _TalEvent.LocalizedCourseLabel;

            var courseNameLabel = new EvenInfoLabel { Text = localizedCourseLabel, HorizontalOptions = LayoutOptions.Start, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), LineBreakMode = LineBreakMode.WordWrap };

            string examText = string.Format("{0}: {1}", _TalEvent.TestCode, _TalEvent.LocalizedTestName);
            // Points are appended only when present and positive: TestCode TEN1, test name Exam
            // and 7.5 points give "TEN1: Exam (7.5p)" under a dot-decimal culture, while null or 0
            // points leave "TEN1: Exam".
            if (_TalEvent.TestPoints != null && _TalEvent.TestPoints > 0.0m)
            {
                examText = examText + " (" + _TalEvent.TestPoints.ToString() + "p)";
            }

            var examLabel = new EvenInfoLabel { Text = examText };
            var courseNameStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { courseNameLabel, examLabel }
            };

            views.Add(courseNameStack);
        }

        void AddExamDateLine(List<View> views)
        {
            // Only the full TALEvent carries date and times, so a page still holding the light
            // event shows no date line; TimeFrom 8 and TimeTo 13 end the text in ", 8:00-13:00".
            if (_TalEvent is TALEvent talEvent)
            {
                var examDateText = string.Format("{0}, {1}:00-{2}:00", talEvent.FormatedDateString, talEvent.TimeFrom, talEvent.TimeTo);
                var examDateLabel = new EvenInfoLabel { Text = examDateText };
                var examDateStack = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { examDateLabel } };

                views.Add(examDateStack);
            }
        }

        void AddDisclaimerLine(List<View> views)
        {
            var messageLabel = new EvenInfoLabel { Text = _Message, HorizontalOptions = LayoutOptions.Start, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), LineBreakMode = LineBreakMode.WordWrap };
            var messageStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 8, 0, 0), Children = { messageLabel } };

            views.Add(messageStack);
        }

        StackLayout BuildActionLine()
        {
            _SendButton = UiUtil.CreateMediumButton(_Accept);
            _SendButton.HorizontalOptions = LayoutOptions.Center;
            _SendButton.VerticalOptions = LayoutOptions.Start;
            _SendButton.Clicked += async (object sender, EventArgs e) =>
            {
                // Disabling first stops a second tap from sending another booking while one is in
                // flight.
                _SendButton.IsEnabled = false;
                // On success the page closes; on failure, after the controller's error alert, the
                // button is enabled again so the user can retry.
                if (await BookComputerAsync())
                {
                    await CloseAsync();
                }
                else
                {
                    _SendButton.IsEnabled = true;
                }
            };

            var buttonLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new StackLayout {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Padding = new Thickness(16, 8, 16, 8),
                        Children = { _SendButton }
                    }
                }
            };

            return buttonLayout;
        }
    }
}
