/*
 * Shows the special needs the user can request for one exam event as a tree of switches, and saves
 * the chosen set. Each time the page appears, it reloads the event and its special-need semester
 * from TALService, then rebuilds the whole page. The working selection in
 * _ActivatedSpecialNeedsStudentIds starts as a copy of the event's saved ids. Switch toggles edit
 * this copy, and comparing it with the saved ids decides both the Close/Cancel toolbar text and
 * whether leaving the page asks to save. A save sends the working ids, takes the returned event as
 * the new baseline and resynchronises every switch with it.
 */
#nullable enable 
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;


using Xamarin.Forms;

namespace PriroBex.Core.Presentation {
    public class TALEventSpecialNeedsPage : SafeContentPage {
        /// <summary>
        /// Event being edited. It is replaced after a reload or a save. Its CanEditSpecialNeeds
        /// decides whether switches and the save button are usable, and its
        /// SavedSpecialNeedStudentIds is the baseline for change detection.
        /// </summary>
        private TALEventLight _TalEvent;
        /// <summary>
        /// Top-level special needs shown on the page, limited to the ids the event allows. It is
        /// cleared and refilled on every load; nested needs hang off each entry's Children.
        /// </summary>
        private List<TALSmartSpecialNeed> _SpecialNeeds;
        /// <summary>
        /// Working selection edited by the switches. Ids are appended then sorted on activation and
        /// removed on deactivation; it is reset to the saved ids after each load and each save that
        /// returns an event.
        /// </summary>
        private List<int> _ActivatedSpecialNeedsStudentIds;
        /// <summary>
        /// Its text switches between Close and Cancel in UpdateGui, depending on whether the
        /// selection differs from the saved one.
        /// </summary>
        private ToolbarItem closeToolbarItem;
        /// <summary>
        /// Every switch built by SpecialNeedLayout, nested ones included, keyed by special-need
        /// student id. It is recreated on each BuildGUI and used by UpdateGUIFromEvent to push
        /// saved state back into the switches.
        /// </summary>
        private Dictionary<int, Switch> _SpecialNeedSwitchesBySpecialNeedStudentId;
        private Button _SaveButton;
        /// <summary>
        /// This and the two fields below are only assigned when the "no special needs" layout is
        /// built. ShowLoadSpecialNeedsView therefore checks them for null.
        /// </summary>
        private View _RefreshSpecialNeedsLoadingView;
        private View _RefreshSpecialNeedsErrorView;
        private Label _RefreshSpecialNeedsErrorLabel;

        /// <summary>
        /// Starts with empty lists, so before the first load completes the selection equals the
        /// (empty-or-missing) saved list only if the event has no saved ids.
        /// </summary>
        public TALEventSpecialNeedsPage(TALEventLight talEvent) : base() {
            this._TalEvent = talEvent;

            this._SpecialNeeds = new List<TALSmartSpecialNeed>();
            this._ActivatedSpecialNeedsStudentIds = new List<int>();

            // The toolbar button routes through TryClose, so pending edits trigger the save prompt
            // instead of an immediate close.
            closeToolbarItem = new ToolbarItem(PriroBexResources.Action_Close,
                null,
            () => {
                // perform "soft cancel" of this sub-page
                this.TryClose();
            });
            ToolbarItems.Add(closeToolbarItem);
        }

        /// <summary>
        /// Closes by popping the top modal page. When the modal stack is empty, nothing is
        /// navigated and only a debug log is written.
        /// </summary>
        async protected Task CloseAsync() {
            // take care of replacing this subpage back with the timeline
            bool isTopLevelPage = (this.Navigation.ModalStack.Count > 0);
            if (isTopLevelPage) {
                await this.Navigation.PopModalAsync();
                return;
            }

            ServiceFactory.Instance.LogService.DLog("TALEventSpecialNeedsPage: No modal view could be dismissed", LogTag.GENERAL);
        }

        /// <summary>
        /// Fire-and-forget wrapper so a synchronous toolbar or back-button callback can start the
        /// async close flow.
        /// </summary>
        protected void TryClose() {
            // use "forget" to handle exceptions inside the task
            TryCloseAsync().Forget();
        }

        /// <summary>
        /// The prompt only appears when the event is editable and the working ids differ from the
        /// saved ones. DisplayAlert returns true for the Save button. After a failed save the page
        /// stays open, because SaveAsync has already shown the error. Discard closes without
        /// restoring anything.
        /// </summary>
        protected async Task TryCloseAsync() {
            if (_TalEvent.CanEditSpecialNeeds && SpecialNeedsHaveChanged()) {
                // if some data is unsaved, then warn the user
                if (await DisplayAlert(PriroBexResources.Label_InfoDialogTitle,
                                             PriroBexResources.Message_TalSpecialNeedSaveBeforeLeaving,
                                             PriroBexResources.Action_Save,
                                             PriroBexResources.Action_Discard)) {
                    // if the user wants to save
                    bool saveResult = await PerformSaveAsync(true);
                    // A false result covers both a save error and a non-editable event; in both
                    // cases the page stays open.
                    if (saveResult) {
                        await this.CloseAsync();
                    }
                } else {
                    // if the user does not wants to save, close the page
                    await CloseAsync();
                }
            } else {
                // if everything was saved, or if the page is not editable
                // -> just close the page without warning the user
                await CloseAsync();
            }
        }

        /// <summary>
        /// Called after every toggle and save so the toolbar tells the user whether closing now
        /// would drop edits.
        /// </summary>
        protected void UpdateGui() {
            if (SpecialNeedsHaveChanged()) {
                closeToolbarItem.Text = PriroBexResources.Action_Cancel;
            } else {
                closeToolbarItem.Text = PriroBexResources.Action_Close;
            }
        }

        /// <summary>
        /// Every appearance reloads the event and rebuilds the page, so the working selection is
        /// reset to the saved ids each time.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            DelayedLoadViewAsync().Forget();
        }

        /// <summary>
        /// Returning true consumes the back press while TryClose decides asynchronously whether to
        /// save. Returning false lets the default back navigation close the page when nothing
        /// changed.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            // intercept the Android back button when special needs have changed: propose a "Save" choice to the user
            if (SpecialNeedsHaveChanged()) {
                TryClose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load sequence: refresh the event by its concrete type, reset the selection to the saved
        /// ids, fetch the semester's special needs, keep only allowed ones, then rebuild the GUI.
        /// Clearing first keeps repeated loads (appearing again, or the Update button) from
        /// duplicating entries.
        /// </summary>
        private async Task DelayedLoadViewAsync() {
            _SpecialNeeds.Clear();

            // When _TalEvent is null, nothing is fetched, but the GUI is still rebuilt from the
            // empty lists.
            if (_TalEvent != null) {
                if (_TalEvent is TALEvent) {
                    // If the service returns null, the event passed to the constructor (or loaded
                    // earlier) is kept.
                    var newTalEvent = await ServiceFactory.Instance.TALService.GetTALEventWithIdAsync(_TalEvent.EventId);
                    if (newTalEvent != null) { _TalEvent = newTalEvent; }
                }
                if (_TalEvent is TALEventPreBooking) {
                    var newTalEvent = await ServiceFactory.Instance.TALService.GetTALEventPreBookingWithIdAsync(_TalEvent.EventId);
                    if (newTalEvent != null) { _TalEvent = newTalEvent; }
                }

                // Resetting here drops any unsaved toggles from before the reload.
                _ActivatedSpecialNeedsStudentIds = SavedSpecialNeedStudentIds.ToList();

                var specialNeedSemester = await ServiceFactory.Instance.TALService.GetSpecialNeedSemesterForEventAsync(_TalEvent);

                if (specialNeedSemester != null && specialNeedSemester.SpecialNeeds != null) {
                    // Only top-level entries are checked against the allowed ids; children are
                    // kept as they come. Example: allowed ids [4, 9] and semester ids 4 and 5 show
                    // need 4, while 5 is only logged as a warning.
                    foreach (TALSmartSpecialNeed specialNeed in TALSmartSpecialNeed.FromTALSpecialNeed(specialNeedSemester.SpecialNeeds)) {
                        if (PossibleSpecialNeedStudentIds.Contains(specialNeed.SpecialNeedStudentId)) {
                            _SpecialNeeds.Add(specialNeed);
                        } else {
                            ServiceFactory.Instance.LogService.WLog($"Special need with SpecialNeedStudentId={specialNeed.SpecialNeedStudentId} does not appear in TalEvent.PossibleSpecialNeedStudentIds", LogTag.GENERAL);
                        }
                    }
                }
            }

                // Runs after the awaits, so the page content is replaced once all data for this
                // load is in place.
                DelayedLoadView();
        }

        private void DelayedLoadView() {
            BuildGUI();
        }

        /// <summary>
        /// For a non-editable event it returns false without calling SaveAsync, so no loading
        /// dialog or request happens. UpdateGui follows the save because the baseline may have
        /// changed.
        /// </summary>
        private async Task<bool> PerformSaveAsync(bool force=false) {
            if (_TalEvent.CanEditSpecialNeeds) {
                var success = await SaveAsync(force);
                UpdateGui();
                return success;
            }
            return false;
        }

        /// <summary>
        /// With a returned event, both the baseline and the working selection move to its saved
        /// ids. With null, both stay as they were, but the switches are still reset to the current
        /// saved ids.
        /// </summary>
        private void UpdateTalEvent(TALEventLight? updatedTalEvent) {
            if (updatedTalEvent != null) {
                _TalEvent = updatedTalEvent;
                _ActivatedSpecialNeedsStudentIds = SavedSpecialNeedStudentIds.ToList();
            }
            // Setting a switch's IsToggled raises its Toggled event, so this resync also flows
            // back through ToggleSpecialNeed and brings the working list in line with the
            // switches.
            UpdateGUIFromEvent();
        }

        private List<int> PossibleSpecialNeedStudentIds {
            // Returns a fresh list each call, with null treated as empty, so callers can modify or
            // keep the result without touching the event.
            get => _TalEvent.PossibleSpecialNeedStudentIds != null ? _TalEvent.PossibleSpecialNeedStudentIds.ToList() : new List<int>();
        }

        private List<int> SavedSpecialNeedStudentIds {
            get => _TalEvent.SavedSpecialNeedStudentIds != null ? _TalEvent.SavedSpecialNeedStudentIds.ToList() : new List<int>();
        }

        /// <summary>
        /// Membership in the working selection, not the saved one, decides a switch's initial
        /// state. After a rebuild the two are equal, because the load resets the selection first.
        /// </summary>
        private bool IsSpecialNeedActivated(TALSpecialNeed talSpecialNeed) {
            return _ActivatedSpecialNeedsStudentIds.Contains(talSpecialNeed.SpecialNeedStudentId);
        }

        /// <summary>
        /// Adding an id that is already present, or removing one that is missing, changes nothing.
        /// Example: [2, 8] plus 5 becomes [2, 5, 8]; removing 2 then leaves [5, 8] in the same
        /// order.
        /// </summary>
        private void ToggleSpecialNeed(TALSpecialNeed talSpecialNeed, Boolean value) {
            if (value) {
                if (!_ActivatedSpecialNeedsStudentIds.Contains(talSpecialNeed.SpecialNeedStudentId)) {
                    _ActivatedSpecialNeedsStudentIds.Add(talSpecialNeed.SpecialNeedStudentId);
                    _ActivatedSpecialNeedsStudentIds.Sort();
                }
            } else {
                if (_ActivatedSpecialNeedsStudentIds.Contains(talSpecialNeed.SpecialNeedStudentId)) {
                    _ActivatedSpecialNeedsStudentIds.Remove(talSpecialNeed.SpecialNeedStudentId);
                }
            }
            UpdateGui();
        }

        /// <summary>
        /// SequenceEqual is order-sensitive. Working [3, 7] against saved [7, 3] counts as changed,
        /// and saved [3, 7] against working [3, 7] counts as unchanged.
        /// </summary>
        private bool SpecialNeedsHaveChanged() {
            return !_ActivatedSpecialNeedsStudentIds.SequenceEqual(SavedSpecialNeedStudentIds.ToList());
        }

        /// <summary>
        /// Builds the full page from the current event and _SpecialNeeds. It creates a new switch
        /// map, a new save button and, when there are no needs, new refresh views, then replaces
        /// Content.
        /// </summary>
        private void BuildGUI() {
            this.Title = PriroBexResources.Label_SpecialNeedsShort;

            List<View> eventInfoViews = new List<View>();
            AddExamNameLine(eventInfoViews);
            AddExamDateLine(eventInfoViews);
            // A non-empty list gets the select-and-save disclaimer. An empty list gets the message
            // with an Update button that fetches the special needs again.
            if (_SpecialNeeds != null && _SpecialNeeds.Any()) {
                AddDisclaimerLine(eventInfoViews);
            } else {
                AddNoSpecialNeedsLayout(eventInfoViews);
            }

            // --- Special needs checkboxes
            StackLayout specialNeedsLayout = SpecialNeedsLayout();
            // ---

            // --- Bottom buttons
            StackLayout buttonsLayout = BuildActionLine();
            // ---

            var eventInfoStackLayout = new StackLayout() {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(14.0, 0.0, 14.0, 0.0)
            };

            // The scrollable area takes the free height, so the action line added below stays at
            // the bottom outside the scroll view.
            StackLayout pageStackLayoutAboveActionButtons = new StackLayout() {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children = {
                    new StackLayout() {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Children = {
                            new ScrollView() {
                                Content = new StackLayout() {
                                    VerticalOptions = LayoutOptions.StartAndExpand,
                                    HorizontalOptions = LayoutOptions.Fill,
                                    Padding = new Thickness(0.0, 16.0, 0.0, 4.0),
                                    Children = {
                                        eventInfoStackLayout,
                                        specialNeedsLayout
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // Add action buttons layout to the end of the page stacklayout
            pageStackLayoutAboveActionButtons.Children.Add(buttonsLayout);

            // The content of a page can only be set once, at the end of the declaration of this page.
            this.Content = pageStackLayoutAboveActionButtons;

            // Init event infos
            foreach (View eventInfoView in eventInfoViews) {
                // The info views are added after Content is set. They are collected earlier
                // because the target layout is created only once the rest of the page structure
                // exists.
                eventInfoStackLayout.Children.Add(eventInfoView);
            }

            this.BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
        }

        /// <summary>
        /// Applies the current event to existing controls without rebuilding. It sets editability
        /// on the save button and every switch, and moves each switch to the saved state of its id.
        /// </summary>
        private void UpdateGUIFromEvent() {
            var isEditable = _TalEvent.CanEditSpecialNeeds;

            _SaveButton.IsVisible = isEditable;
            _SaveButton.IsEnabled = isEditable;

            foreach (var switchKv in _SpecialNeedSwitchesBySpecialNeedStudentId) {
                Switch snSwitch = switchKv.Value;
                int specialNeedStudentId = switchKv.Key;
                bool isSet = SavedSpecialNeedStudentIds.Contains(specialNeedStudentId);
                // Only switches whose state differs are set, so unchanged switches fire no Toggled
                // event.
                if (isSet != snSwitch.IsToggled) {
                    snSwitch.IsToggled = isSet;
                }
                snSwitch.IsEnabled = isEditable;
            }
        }

        /// <summary>
        /// Adds the course label and a "code: test name" line. Example: code "AB1", test "Written",
        /// 3.5 points gives "AB1: Written (3.5p)"; null or zero points gives "AB1: Written".
        /// </summary>
        private void AddExamNameLine(List<View> views) {
            string examName = _TalEvent.LocalizedCourseLabel;

            // The initializer's FontSize and options are applied after the EvenInfoLabel
            // constructor, so they override its defaults.
            var examNamelabel = new EvenInfoLabel() {
                Text = examName,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
            };


            string testInfoString = _TalEvent.TestCode + ": " + _TalEvent.LocalizedTestName;
            if (_TalEvent.TestPoints != null && _TalEvent.TestPoints > 0m) {
                testInfoString += " (" + _TalEvent.TestPoints.ToString() + "p)";
            }

            var testInfoLabel = new EvenInfoLabel() {
                Text = testInfoString,
            };


            var examLayout = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Children={
                    examNamelabel,
                    testInfoLabel
                }
            };

            views.Add(examLayout);
        }

        private void AddExamDateLine(List<View> views) {
            // Only TALEvent instances have a date and time here; pre-bookings get no date line.
            if (_TalEvent is TALEvent) {
                var talEvent = _TalEvent as TALEvent;
                // TimeFrom and TimeTo are printed as whole hours with ":00" added. Example: 9 and
                // 11 give "<date>, 9:00-11:00".
                string examDateString = talEvent.FormatedDateString + ", " + talEvent.TimeFrom + ":00-" + talEvent.TimeTo + ":00";

                var examDateLabel = new EvenInfoLabel() {
                    Text = examDateString
                };

                var examDateLayout = new StackLayout() {
                    Orientation = StackOrientation.Horizontal,
                    Children={
                        examDateLabel
                    }
                };

                views.Add(examDateLayout);
            }
        }

        private void AddRegistrationDateLine(List<View> views) {
            if (_TalEvent is TALEvent) {
                var talEvent = _TalEvent as TALEvent;
                if (talEvent.IsCancelled) { return; } // In this case we dont need to display nothing, because the exam is cancelled anyway. Also there is no registration date. (for cancelled exams the GetRegistrationPeriod throws an exception).
                // A missing or empty start or end date is shown as "?".
                string registrationStartDate = !string.IsNullOrEmpty(talEvent.FormatedRegistrationStartDate) ? talEvent.FormatedRegistrationStartDate : "?";
                string registrationEndDate = !string.IsNullOrEmpty(talEvent.FormatedRegistrationEndDate) ? talEvent.FormatedRegistrationEndDate : "?";

                string registrationDateString = "";
                // An event bookable now or later shows the open-from-to text; any other event
                // shows only the closing date.
                if (talEvent.IsBookableInFuture || talEvent.IsBookable) {
                    registrationDateString = LocUtil.Format(PriroBexResources.Message_TalEventRegistrationOpenedFromToFormat, registrationStartDate, registrationEndDate);
                } else {
                    registrationDateString = LocUtil.Format(PriroBexResources.Message_TalEventRegistrationClosedOn, registrationEndDate);
                }

                var registrationDateLabel = new EvenInfoLabel() {
                    Text = registrationDateString
                };

                var registrationDateLayout = new StackLayout() {
                    Orientation = StackOrientation.Horizontal,
                    Children={
                        registrationDateLabel
                    }
                };

                views.Add(registrationDateLayout);
            }
        }

        /// <summary>
        /// Adds the hint shown above the switches when there are special needs to choose from.
        /// </summary>
        private void AddDisclaimerLine(List<View> views) {
            var disclaimerLabel = new EvenInfoLabel() {
                Text = PriroBexResources.SpecialNeed_SelectAndSaveDisclaimer,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
            };

            var disclaimerLayout = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0.0, 8.0, 0.0, 0.0),
                Children={
                    disclaimerLabel
                }
            };

            views.Add(disclaimerLayout);
        }

        /// <summary>
        /// Builds the empty-state block: explanation text, a hidden loading view, a hidden error
        /// view and an Update button. The refresh views are kept in fields so LoadSpecialNeedsAsync
        /// can show its progress and errors in them.
        /// </summary>
        private void AddNoSpecialNeedsLayout(List<View> views) {
            var noSpecialNeedMessageLabel = new EvenInfoLabel() {
                Text = PriroBexResources.SpecialNeed_NoSpecialNeedTryUpdateMessage,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
            };

            var messageLayout = new StackLayout() {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Children={
                    noSpecialNeedMessageLabel
                }
            };

            var updateButton = new Button() {
                Text = PriroBexResources.Action_Update,
                FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            // The button stays disabled while the request runs, which prevents concurrent reloads
            // from repeated taps.
            updateButton.Clicked += async (sender, e) => {
                updateButton.IsEnabled = false;
                await LoadSpecialNeedsAsync(true);
                updateButton.IsEnabled = true;
            };
            // Android gets explicit colours, a Roboto font, a smaller font size and padding; other
            // platforms keep the default button look.
            if (Device.RuntimePlatform == Device.Android) {
                updateButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                updateButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                updateButton.FontFamily = "Roboto";
                updateButton.FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Button));
                updateButton.Padding = new Thickness(8.0, 0.0);
            }

            // Starts with the generic error text; ShowLoadSpecialNeedsView overwrites it for each
            // error shown.
            _RefreshSpecialNeedsErrorLabel = new Label() {
                Text = PriroBexResources.Error_Unknown,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = EvdevanColors.ErrorMessageColor,
            };
            // Hidden until a refresh fails.
            this._RefreshSpecialNeedsErrorView = new StackLayout() {
                Padding = new Thickness(0.0, 16.0),
                IsVisible = false,
                Children = {
                        _RefreshSpecialNeedsErrorLabel
                },
            };

            // Hidden until a refresh starts.
            _RefreshSpecialNeedsLoadingView = new CommonLoadingView() {
                IsVisible = false,
                Padding = new Thickness(0.0, 4.0),
            };

            var errorMessageLayout = new StackLayout() {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Children={
                    new StackLayout() {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Orientation = StackOrientation.Vertical,
                        Children={
                            new Label() {
                                Text = PriroBexResources.SpecialNeed_NoSpecialNeedTryUpdateDisclaimer,
                                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
                            },
                            this._RefreshSpecialNeedsLoadingView,
                            this._RefreshSpecialNeedsErrorView,
                        }
                    },
                    new StackLayout() {
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children={
                            updateButton
                        }
                    },
                }
            };

            var layout = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0.0, 16.0),
                Children={
                    messageLayout,
                    errorMessageLayout
                }
            };

            views.Add(layout);
        }

        /// <summary>
        /// Shows only the view passed in and hides the other; passing null hides both. The error
        /// label is reset on every call, to the generic error when no message is given.
        /// </summary>
        private void ShowLoadSpecialNeedsView(View? v, string? errorMessage = null) {
            if (this._RefreshSpecialNeedsLoadingView != null) {
                this._RefreshSpecialNeedsLoadingView.IsVisible = this._RefreshSpecialNeedsLoadingView == v;
            }
            if (this._RefreshSpecialNeedsErrorView != null) {
                this._RefreshSpecialNeedsErrorView.IsVisible = this._RefreshSpecialNeedsErrorView == v;
                // The label is assigned in the same method as the error view, so checking the view
                // is enough here.
                this._RefreshSpecialNeedsErrorLabel.Text = errorMessage ?? PriroBexResources.Error_Unknown;
            }
        }

        /// <summary>
        /// Creates a fresh switch map, then builds one block per top-level need. Nested blocks are
        /// created recursively by SpecialNeedLayout.
        /// </summary>
        private StackLayout SpecialNeedsLayout() {
            _SpecialNeedSwitchesBySpecialNeedStudentId = new Dictionary<int, Switch>();

            List<View> specialNeedLayouts = new List<View>();
            foreach (TALSmartSpecialNeed specialNeed in _SpecialNeeds) {
                specialNeedLayouts.Add(SpecialNeedLayout(specialNeed));
            }

            var layout = new StackLayout() {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                Spacing = 0,
                Padding = new Thickness(20.0, 0.0, 0.0, 0.0),
            };

            // --- First level special needs container...        
            foreach (View specialNeedView in specialNeedLayouts) {
                // Each need block is followed by a thin grey line, including the last one.
                layout.Children.Add(specialNeedView);
                layout.Children.Add(new BoxView {
                    Color = Color.Gray,
                    HeightRequest = 1.0,
                    Opacity = 0.333
                });
            }
            // ---

            return layout;
        }

        /// <summary>
        /// Builds one need's row (label and switch) plus, for smart needs with children, an
        /// indented child block built recursively. Each level adds 20 left padding.
        /// </summary>
        private StackLayout SpecialNeedLayout(TALSpecialNeed specialNeed) {
            bool isActivated = IsSpecialNeedActivated(specialNeed);
            var isEditable = _TalEvent.CanEditSpecialNeeds;

            // Extra text is appended after a space only when HasExtraText is set.
            string specialNeedName = specialNeed.LocalizedText + (specialNeed.HasExtraText ? " " + specialNeed.ExtraText : "");

            var label = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
                Text = specialNeedName
            };

            var snSwitch = new Switch {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsEnabled = isEditable
            };

            // The map is keyed by id, so a second need with the same id replaces the earlier
            // switch in the map.
            _SpecialNeedSwitchesBySpecialNeedStudentId[specialNeed.SpecialNeedStudentId] = snSwitch;

            Layout<View> lineLayout = MakeLineLayoutFor(label, snSwitch);

            //Build children layout if any
            StackLayout childrenLayout = null;

            //do we need children
            bool hasChildren = (specialNeed is TALSmartSpecialNeed  && ((TALSmartSpecialNeed)specialNeed).Children.Count > 0);

            if (hasChildren) {

                //extract list of children views
                List<View> childrenLayouts = new List<View>();
                foreach (TALSpecialNeed childSpecialNeed in ((TALSmartSpecialNeed)specialNeed).Children) {
                    childrenLayouts.Add(SpecialNeedLayout(childSpecialNeed));
                }

                //create children layout
                childrenLayout = new StackLayout() {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White,
                    Spacing = 0,
                    Padding = new Thickness(20.0, 0.0, 0.0, 0.0),
                };

                //put children in children layout
                foreach (var child in childrenLayouts) {
                    childrenLayout.Children.Add(child);
                }
                // Children are visible only while the parent is activated; the handler below keeps
                // this in sync.
                childrenLayout.IsVisible = isActivated; //will be displayed only if the parent switch is ON
            }

            //set correct value
            snSwitch.IsToggled = isActivated;

            //observe changed
            snSwitch.Toggled += (object sender, ToggledEventArgs eventArgs) => {

                // Every toggle, whether from the user or from code, updates the working selection
                // and the toolbar text.
                ToggleSpecialNeed(specialNeed, eventArgs.Value);

                if (hasChildren) {
                    childrenLayout.IsVisible = eventArgs.Value;

                    //remove children layout content = set all switches OFF
                    if (!eventArgs.Value) {
                        // Turning a parent off switches each child off. Their own handlers then
                        // remove the child ids and cascade further down. Turning the parent back
                        // on shows the children but does not reactivate them.
                        foreach (var child in childrenLayout.Children) {
                            ((Switch)((Layout<View>)((Layout<View>)child).Children.First()).Children.ElementAt(1)).IsToggled = false;
                        }
                    }
                }
            };

            var finalLayout = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children={
                    lineLayout
                }
            };
            if (hasChildren) {
                finalLayout.Children.Add(childrenLayout);
            }

            return finalLayout;
        }

        /// <summary>
        /// iOS uses a grid: the label takes a star-width column and the switch an auto-width column
        /// in column 1. Other platforms use a horizontal stack. In both, the label is child 0 and
        /// the switch child 1, which the child cascade above depends on.
        /// </summary>
        private Layout<View> MakeLineLayoutFor(Label label, Switch snSwitch) {
            if (Device.OS == TargetPlatform.iOS) {
                // --- Setup line grid
                var lineGrid = new Grid() {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0.0, 6.0, 8.0, 6.0),
                    ColumnDefinitions = {
                        // Label: 1*, fill space
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        // Switch: Auto, dimension itself to its children size
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                    Children = {
                        // Column 0 (1*)
                        label,
                        // Column 1 (Auto)
                        {snSwitch, 1 ,0},
                    }
                };
                return lineGrid;
            } else {
                var lineStackLayout = new StackLayout() {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0.0, 8.0, 8.0, 8.0),
                    Spacing = 0,
                    Children={
                        label,
                        snSwitch,
                    }
                };

                return lineStackLayout;
            }
        }

        /// <summary>
        /// Builds the bottom Save button. It is visible and enabled only for editable events, and a
        /// successful save closes the page.
        /// </summary>
        private StackLayout BuildActionLine() {
            _SaveButton = new Button() {
                Text = PriroBexResources.Action_Save,
                FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
            };
            if (Device.OS == TargetPlatform.Android) {
                _SaveButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                _SaveButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                _SaveButton.FontFamily = "Roboto";
                _SaveButton.FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Button));
            }

            // The button is disabled during the save to block double submissions. It is re-enabled
            // afterwards, even after a successful close.
            this._SaveButton.Clicked += async (sender, e) => {
                _SaveButton.IsEnabled = false;
                var success = await PerformSaveAsync(true);
                if (success) {
                    await this.CloseAsync();
                }
                _SaveButton.IsEnabled = true;
            };

            _SaveButton.IsVisible = _TalEvent.CanEditSpecialNeeds;
            _SaveButton.IsEnabled = _TalEvent.CanEditSpecialNeeds;

            // --- Button layouts
            var buttonsLayout = new StackLayout() {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children={
                    new StackLayout() {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Padding = new Thickness(16.0, 8.0, 16.0, 8.0),
                        Children={
                            this._SaveButton
                        }
                    }
                }
            };
            // ---

            return buttonsLayout;
        }

        /// Performs save of the TALEvent through an HTTP request.
        /// Returns True if the save was successful
        private async Task<bool> SaveAsync(bool force = false) {
            bool success = false;

            UserDialogs.Instance.ShowLoading("");

            // This only logs. A forced save with no changes still goes to the server below.
            if (!SpecialNeedsHaveChanged()) {
                ServiceFactory.Instance.LogService.DLog($"No special need changes to save for eventId={_TalEvent.EventId}", LogTag.GENERAL);
            }
            string? errorTitle = null;
            string? errorMessage = null;

            // Both callers pass force true, so from this page the request is always sent.
            if (force || SpecialNeedsHaveChanged()) {
                using (WaitUtil waitUtil = WaitUtil.Init()) {

                    try {
                        TALSaveSpecialNeedsResult result;
                        // Anything that is not a TALEvent is sent as a TALEventPreBooking.
                        if (_TalEvent is TALEvent) {
                            result = await ServiceFactory.Instance.TALService.SaveSpecialNeedStudentIdsForEvent<TALEvent>(_TalEvent as TALEvent, _ActivatedSpecialNeedsStudentIds);
                        } else {
                            result = await ServiceFactory.Instance.TALService.SaveSpecialNeedStudentIdsForEvent<TALEventPreBooking>(_TalEvent as TALEventPreBooking, _ActivatedSpecialNeedsStudentIds);
                        }
                        // The returned event is applied before the result code is examined, so
                        // even a failed save can update the baseline and the switches.
                        UpdateTalEvent(result.TalEvent);
                        switch (result.ResultCode) {
                            // Saved and the partial-save warning both count as success. The
                            // warning still shows its dialog, after which callers close the page.
                            case TALSaveSpecialNeedsResultCode.Saved:
                                success = true;
                                break;
                            case TALSaveSpecialNeedsResultCode.WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved:
                                success = true;
                                errorTitle = PriroBexResources.Label_InfoDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsWarnSomeSavedSomeNot;
                                break;
                            case TALSaveSpecialNeedsResultCode.ErrorExaminationIsClosedForBooking:
                                errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsTooLate;
                                break;
                            case TALSaveSpecialNeedsResultCode.ErrorExaminationIsCancelled:
                                errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsErrorExamIsCancelled;
                                break;
                            case TALSaveSpecialNeedsResultCode.ErrorNoBooking:
                                errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsErrorNotRegistered;
                                break;
                            case TALSaveSpecialNeedsResultCode.ErrorNoSpecialNeedsTimePeriod:
                                errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsErrorNoSpecialNeedsTimePeriod;
                                break;
                            // Unknown codes share the internal-error message.
                            case TALSaveSpecialNeedsResultCode.InternalError:
                            default:
                                errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                                errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsErrorUnknownError;
                                break;
                        }
                    } catch (HttpClientException appProxyEx) {
                        errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                        HttpUtil.HandleAppProxyHttpClientException(appProxyEx, out errorMessage);
                        // Since we display an error message to the user after this exception, we wont throw the exception. We simple log to the server.
                        HttpUtil.HandleExceptionAfterHttpRequest(appProxyEx, Severity.Warning);
                    } catch (Exception ex) {
                        errorTitle = PriroBexResources.Label_ErrorDialogTitle;
                        // Since we display an error message to the user after this exception, we wont throw the exception. We simple log to the server.
                        errorMessage = PriroBexResources.Message_TalSaveSpecialNeedsErrorUnknownError;
                        HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                    }

                    // With a message, the loading dialog is hidden before the alert so the alert
                    // is not covered. The wait passed to waitUtil is 500 on the error path and
                    // 1200 on success.
                    if (errorMessage != null) {
                        await waitUtil.IfNeededWaitUntil(500);
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert(errorTitle, errorMessage, PriroBexResources.Button_Ok);
                    } else {
                        await waitUtil.IfNeededWaitUntil(1200);
                        UserDialogs.Instance.HideLoading();
                    }

                    return success;
                }
            } else {
                success = true;
                await Task.Delay(1200);
                UserDialogs.Instance.HideLoading();
                return success;
            }
        }

        /// <summary>
        /// Fetches the user's special-need semesters through TALService and shows loading or error
        /// state in the empty-state block. The result only signals success: on non-null, the full
        /// load runs again and refetches the semester for this event before rebuilding the page.
        /// </summary>
        private async Task LoadSpecialNeedsAsync(bool forceUpdate = false) {
            ShowLoadSpecialNeedsView(this._RefreshSpecialNeedsLoadingView);

            TALSpecialNeedSemesters? specialNeeds = null;
            try {
                specialNeeds = await ServiceFactory.Instance.TALService.GetMySpecialNeedSemestersAsync(forceUpdate);
                // Hides both the loading and error views once the fetch returns without throwing,
                // including when it returns null.
                ShowLoadSpecialNeedsView(null);
            } catch (HttpClientException appProxyEx) {
                string? errorMessage = PriroBexResources.Error_Unknown;
                HttpUtil.HandleAppProxyHttpClientException(appProxyEx, out errorMessage);
                // Since we display an error message to the user after this exception, we wont throw the exception. We simple log to the server.
                HttpUtil.HandleExceptionAfterHttpRequest(appProxyEx, Severity.Warning);
                ShowLoadSpecialNeedsView(this._RefreshSpecialNeedsErrorView, errorMessage);
            } catch (Exception ex) {
                string? errorMessage = PriroBexResources.Error_Unknown;
                // Unexpected failures are sent to the report service in the background, then
                // logged like HTTP failures. The page shows the generic error text.
                ServiceFactory.Instance.ReportService.ReportRequestAsync("TALEventSpecialNeedsPage.GetMySpecialNeedSemesters", 0, 0L, ex).Forget();
                // Since we display an error message to the user after this exception, we wont throw the exception. We simple log to the server.
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ShowLoadSpecialNeedsView(this._RefreshSpecialNeedsErrorView, errorMessage);
            }

            // Null results and failures leave the current page in place; only a non-null result
            // triggers a rebuild.
            if (specialNeeds != null) {
                DelayedLoadViewAsync().Forget();
            }
        }

        /// <summary>
        /// Label with the page's shared info-text defaults (medium size, black text, start
        /// alignment, word wrap). Object initializers on instances can still override these.
        /// </summary>
        class EvenInfoLabel : Label {
            public EvenInfoLabel() : base() {
                this.FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label));
                this.TextColor = EvdevanColors.BlackTextColor;
                this.HorizontalOptions = LayoutOptions.Start;
                this.LineBreakMode = LineBreakMode.WordWrap;
            }
        }
    }
}
