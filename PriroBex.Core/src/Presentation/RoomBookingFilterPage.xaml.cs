/*
 * Shows a modal room-booking filter page. On its first appearance it loads the saved filter and
 * booking config, then builds the date, time and booking-length pickers. It then shows either a
 * text search panel or location switches with a campus list. Every picker, switch and campus page
 * writes straight into one shared view model. The Search button, toolbar item or search bar saves
 * that model through the controller and then pops the top modal page, with `_closing` stopping
 * overlapping saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public partial class RoomBookingFilterPage : SafeContentPage
	{
		/// <summary>
		/// Stays null until LoadAsync finishes; the switch handlers and the location label check
		/// for that.
		/// </summary>
		private RoomBookingFilterViewModel _viewModel;
		private RoomBookingConfig _config;
		/// <summary>
		/// Set before each TryClose call and reset in TryCloseAsync's finally block, so extra taps
		/// during a save are ignored and a failed save can be retried.
		/// </summary>
		private bool _closing;
		/// <summary>
		/// Only the first OnAppearing loads data; later appearances, such as returning from a
		/// campus page, just refresh the location label.
		/// </summary>
		private bool _firstLoad = true;

		private bool _turnOffLocation { get; }

		private bool _isSearchView { get; }

		private Switch _showRoomsNearMeSwitch;

		/// <summary>
		/// Maps each date-picker label to its yyyy-MM-dd string, which is what the view model
		/// stores.
		/// </summary>
		private Dictionary<string, string> _Days;

		/// <summary>
		/// Reads the hour back from a time entry: for "09:15", group 1 is "09".
		/// </summary>
		private readonly Regex TimePickerRegex = new Regex (@"([0-9]+):[0-9]+");

		public RoomBookingFilterPage (bool isSearchView, bool turnOffLocation = false)
		{
			InitializeComponent ();

			_ListView.ItemsSource = new List<RoomBookingCampus> ();

			if (Device.RuntimePlatform == Device.iOS) {
				_DatePicker.HeightRequest = 40;
				_TimePicker.HeightRequest = 40;
				_SaveButtonLayout.BackgroundColor = Color.White;
			}

			// In search view, the keyboard search action copies the typed text into the view model
			// before taking the same close path as the buttons.
			if (isSearchView) {
				_SearchBar.BindingContext = new SearchBarViewModel (
					() => {
						_viewModel.SearchTerm = _SearchBar.Text;
						if (_closing) {
							return;
						}

						_closing = true;
						TryClose ();
					}
				);
			}

			// The button, the toolbar item and the search bar all share the `_closing` guard, so
			// only one save runs at a time.
			var doneButton = UiUtil.CreateLargeButton (PriroBexResources.Action_Search);
			_SaveButtonLayout.Children.Add (doneButton);
			doneButton.Clicked += (s, e) => {
				if (_closing) {
					return;
				}

				_closing = true;
				TryClose ();
			};

			var toolBarItem = new ToolbarItem (PriroBexResources.Action_Search, null, () => {
				if (_closing) {
					return;
				}

				_closing = true;
				TryClose ();
			});
			this.ToolbarItems.Add (toolBarItem);

			_turnOffLocation = turnOffLocation;
			_isSearchView = isSearchView;
		}

		protected void TryClose ()
		{
			TryCloseAsync ().Forget ();
		}

		protected async Task TryCloseAsync ()
		{
			try {
				// Make sure search term set to viewmodel when search was done
				if (_isSearchView && _viewModel.SearchTerm != _SearchBar.Text) {
					_viewModel.SearchTerm = _SearchBar.Text;
				}
				// Saving happens before closing, so if the save throws, the page stays open and
				// the error is logged and reported.
				await RoomBookingController.Instance.SaveFilterAsync (_viewModel);

				await CloseAsync ();
			} catch (Exception ex) {
				ServiceFactory.Instance.LogService.WLog ("TryCloseAsync failed with error", ex, LogTag.GENERAL);
				ReportUtil.Report (ex, Severity.Warning);
			} finally {
				_closing = false;
			}
		}

		protected async Task CloseAsync ()
		{
			// Pops only when a modal page exists; otherwise it just logs.
			if (Navigation.ModalStack.Count > 0) {
				await Navigation.PopModalAsync ();
			} else {
				ServiceFactory.Instance.LogService.DLog ("RoomBookingFilterPage: No modal view could be dismissed");
			}
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			if (_firstLoad == false) {
				SetLocationSelectionLabel ();
				return;
			}

			_firstLoad = false;
			// The continuation runs only on fault, to log and report; a successful load needs
			// nothing more.
			FirstLoadAsync ().ContinueWith (t => {
				ServiceFactory.Instance.LogService.WLog ("FirstLoadAsync failed with error", t.Exception, LogTag.GENERAL);
				ReportUtil.Report (t.Exception, Severity.Warning);
			}, TaskContinuationOptions.OnlyOnFaulted).Forget ();
		}

		private void SetLocationSelectionLabel ()
		{
			if (_viewModel != null) {
				// Campuses get a "Campus " prefix and buildings are sorted; Union keeps campuses
				// first and drops duplicates. For example, campuses ["A"] and buildings
				// ["B2","B1"] give Label_YouSelected followed by "Campus A, B1, B2".
				var filteredCampusNames = _viewModel.FilteredCampuses?.Select (c => { return "Campus " + c; });
				filteredCampusNames = filteredCampusNames ?? new List<string> ();
				var filteredBuildings = _viewModel.FilteredBuildings?.OrderBy (b => { return b; })?.ToList ();
				filteredBuildings = filteredBuildings ?? new List<string> ();
				if (!filteredCampusNames.Any () && !filteredBuildings.Any ()) {
					_LocationSelectionLabel.Text = RoomBookingResources.Message_ChooseOneCampusOrSomeBuildings;
				} else {
					_LocationSelectionLabel.Text = RoomBookingResources.Label_YouSelected + " " + string.Join (", ", filteredCampusNames.Union (filteredBuildings));
				}
			}
		}

		private async Task FirstLoadAsync ()
		{
			// Add small delay for android otherwise there is a serious flickering issue after login
			if (Device.RuntimePlatform == Device.Android) {
				await Task.Delay (300);
			}
			await LoadAsync ();
		}

		private async Task LoadAsync ()
		{
			// Config and filter are both needed before the panels are built, and the When panel
			// must run before the switch and campus panels that read the same model.
			_config = await RoomBookingController.Instance.GetRoomBookingConfigAsync ();
			_viewModel = await RoomBookingController.Instance.GetFilterAsync ();
			// Outside search view a saved search term is cleared; in search view it is put back
			// into the search bar.
			if (!_isSearchView) {
				_viewModel.SearchTerm = string.Empty;
			} else if (string.IsNullOrEmpty (_viewModel.SearchTerm) == false) {
				_SearchBar.Text = _viewModel.SearchTerm;
			}

			if (_turnOffLocation) {
				_viewModel.ShowRoomsNearMe = false;
			}

			InitializeWhenPanel (_config);
			InitializeMainWherePanel ();
			InitializeWherePanel (_config);
		}

		private void InitializeWhenPanel (RoomBookingConfig config)
		{
			var now = DateTime.Now;
			// Index 0 means any day, so day entries start at index 1, which is why selectableIndex
			// starts at 1.
			_DatePicker.Items.Add (RoomBookingResources.Label_Anyday);

			var days = new Dictionary<string, string> ();
			int selectedDay = -1;

			// The upper bound is inclusive and at least 1, so Today and Tomorrow always appear;
			// with 7 forward days, i runs 0..7 for eight entries.
			for (int i = 0, selectableIndex = 1; i <= Math.Max (config.NumberOfForwardBookingDays, 1); i++) {
				var date = now.Date.AddDays (i);
				var dateString = date.ToString ("yyyy'-'MM'-'dd");

				string stringDate;
				switch (i) {
				case 0:
					stringDate = RoomBookingResources.Label_Today;
					break;
				case 1:
					stringDate = RoomBookingResources.Label_Tomorrow;
					break;
				default:
					stringDate = date.ToShortWeekDayDateString (false);
					break;
				}

				// A saved date that is past or out of range never matches, leaving selectedDay at
				// -1 and selecting Anyday.
				if (_viewModel.DayFilter == RoomBookingFilterDay.Specified && _viewModel.SpecifiedStartDate == dateString) {
					selectedDay = selectableIndex;
				}

				days.Add (stringDate, dateString);
				_DatePicker.Items.Add (stringDate);
				selectableIndex++;
			}
			_Days = days;
			_DatePicker.SelectedIndex = selectedDay > 0 ? selectedDay : 0;
			// The handler is attached after the initial selection is set, so preselecting does not
			// write back into the view model.
			_DatePicker.SelectedIndexChanged += DatePickerSelectedIndexChanged;

			// Time picker
			_TimePicker.Items.Add (RoomBookingResources.Label_Anytime);

			var times = new List<int> ();

			int selectedTime = -1;
			// Hours run from the start hour inclusive to the end hour exclusive: 8 and 20 give
			// twelve entries, "08:15" through "19:15". Each label shows quarter past, but only the
			// whole hour i is stored.
			for (int i = config.BookingNotBeforeHourOfDay, selectableIndex = 1; i < config.BookingNotAfterHourOfDay; i++) {
				if (_viewModel.TimeFilter == RoomBookingFilterTime.Specified && _viewModel.SpecifiedStartTime == i) {
					selectedTime = selectableIndex;
				}
				times.Add (i);
				_TimePicker.Items.Add (String.Format ("{0:D2}:15", i));
				selectableIndex++;
			}
			_TimePicker.SelectedIndex = selectedTime > 0 ? selectedTime : 0;
			_TimePicker.SelectedIndexChanged += TimePickerSelectedIndexChanged;

			// The picker gets the daily maximum cast to int plus the current length, and reports
			// changes through BookingLengthSelected.
			var bookLengthPicker = new BookingLengthPicker ((int)config.MaxNumberOfBookedHoursPerDay, _viewModel.BookingLength);
			bookLengthPicker.BookingLengthSelected += BookingLengthPickerBookingLengthSelected;
			_BookingLengthButtonLayout.Children.Add (bookLengthPicker);
		}

		private void DatePickerSelectedIndexChanged (object sender, EventArgs eventArgs)
		{
			var picker = sender as FormPicker;
			if (picker != null) {
				var index = picker.SelectedIndex;
				var value = picker.SelectedItem as string;
				// Index 0, or a label not in `_Days`, means any day. SpecifiedStartDate is left as
				// it was in that case, and only DayFilter changes.
				if (index == 0 || _Days.ContainsKey (value) == false) {
					_viewModel.DayFilter = RoomBookingFilterDay.Anyday;
				} else {
					_viewModel.DayFilter = RoomBookingFilterDay.Specified;
					_viewModel.SpecifiedStartDate = _Days [value];
				}
			}
		}

		private void TimePickerSelectedIndexChanged (object sender, EventArgs eventArgs)
		{
			var picker = sender as FormPicker;
			if (picker != null) {
				var startHour = 0;
				RoomBookingFilterTime timeFilter = RoomBookingFilterTime.Anytime;

				var value = picker.SelectedItem as string;

				// The hour is parsed back from the label rather than from the index. A label
				// without digits and a colon leaves the filter at Anytime with start hour 0.
				Match match = TimePickerRegex.Match (value);
				if (match.Success) {
					string hourStr = match.Groups.Count > 1 ? match.Groups [1].Value : "";

					if (!String.IsNullOrEmpty (hourStr)) {
						timeFilter = RoomBookingFilterTime.Specified;
						startHour = int.Parse (hourStr, CultureInfo.InvariantCulture);
					}
				}

				_viewModel.TimeFilter = timeFilter;
				_viewModel.SpecifiedStartTime = startHour;
			}
		}

		void BookingLengthPickerBookingLengthSelected (object sender, BookingLengthSelectedEventArgs eventArgs)
		{
			_viewModel.BookingLength = eventArgs.SelectedBookingLength;
		}

		private void InitializeMainWherePanel ()
		{
			// Search view hides the location settings; otherwise two switch rows are built from
			// the current model values.
			if (_isSearchView) {
				_LocationLayouts.IsVisible = false;
				_TextSearchLayout.IsVisible = true;
			} else {
				_LocationLayouts.IsVisible = true;
				var availableRoomsFilterLabel = new Label {
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Text = RoomBookingResources.Label_ShowOnlyAvailableRooms
				};

				var showOnlyAvailableRooms = new Switch {
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					IsToggled = _viewModel.ShowOnlyAvailableRooms
				};
				_LocationMainSettingsLayout.Children.Add (MakeLineLayoutFor (availableRoomsFilterLabel, showOnlyAvailableRooms));

				var showRoomsNearMeLabel = new Label {
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Text = RoomBookingResources.Label_ShowRoomsNearMe
				};

				_showRoomsNearMeSwitch = new Switch {
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					IsToggled = _viewModel.ShowRoomsNearMe
				};
				_LocationMainSettingsLayout.Children.Add (MakeLineLayoutFor (showRoomsNearMeLabel, _showRoomsNearMeSwitch));

				showOnlyAvailableRooms.Toggled += ShowOnlyAvailableRoomsSwitch_Toggled;
				_showRoomsNearMeSwitch.Toggled += ShowRoomsNearMeSwitch_Toggled;

				// Campus and building choices are hidden while "near me" is on, and shown again
				// when it is off.
				_LocationDetailedSettingsLayout.IsVisible = !_viewModel.ShowRoomsNearMe;
			}
		}

		void ShowOnlyAvailableRoomsSwitch_Toggled (object sender, ToggledEventArgs e)
		{
			if (_viewModel != null) {
				_viewModel.ShowOnlyAvailableRooms = e.Value;
			}
		}

		void ShowRoomsNearMeSwitch_Toggled (object sender, ToggledEventArgs e)
		{
			if (_viewModel != null) {
				_viewModel.ShowRoomsNearMe = e.Value;
				_LocationDetailedSettingsLayout.IsVisible = !_viewModel.ShowRoomsNearMe;
				if (_viewModel.ShowRoomsNearMe) {
					TryEnableLocationServices ();
				}
			}
		}

		void TryEnableLocationServices ()
		{
			// The permission prompt runs only when neither precise nor crude location is allowed.
			// If permission is refused, the callback waits 350 ms and turns the switch off. That
			// raises Toggled again with false, which clears ShowRoomsNearMe and shows the detailed
			// settings again.
			bool crudeLocationEnabled = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled ();
			bool preciseLocationEnabled = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled ();
			if (!preciseLocationEnabled && !crudeLocationEnabled) {
				var messages = CheckLocationMessages.Default;
				messages.LocationUsageExplanationMessage = RoomBookingResources.Message_LocationUsageExplanationMessage;
				ServiceFactory.Instance.PermissionService.CheckLocationPermission (messages, async (enabled) => {
					if (!enabled) {
						await Task.Delay (350);
						if (_showRoomsNearMeSwitch != null) {
							_showRoomsNearMeSwitch.IsToggled = false;
						}
					}
				});
			}
		}

		private Layout<View> MakeLineLayoutFor (Label label, Switch toggle)
		{
			// On iOS a two-column grid gives the label the star column and the switch an
			// auto-sized column 1; elsewhere a horizontal stack with no spacing holds both.
			if (Device.RuntimePlatform == Device.iOS) {
				var grid = new Grid {
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness (4, 6, 8, 6),
					BackgroundColor = Color.White
				};
				grid.ColumnDefinitions.Add (new ColumnDefinition {
					Width = new GridLength (1, GridUnitType.Star)
				});
				grid.ColumnDefinitions.Add (new ColumnDefinition {
					Width = GridLength.Auto
				});
				grid.Children.Add (label);
				grid.Children.Add (toggle, 1, 0);

				return grid;
			}

			{
				StackLayout layout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness (4, 8, 8, 8),
					BackgroundColor = Color.White,
					Spacing = 0
				};
				layout.Children.Add (label);
				layout.Children.Add (toggle);

				return layout;
			}
		}

		private void InitializeWherePanel (RoomBookingConfig config)
		{
			// Search view has no campus list, so the location label and list are left as they are.
			if (_isSearchView) {
				return;
			}

			SetLocationSelectionLabel ();

			var campuses = config.Campuses.ToArray ();
			_ListView.ItemsSource = campuses;
			// Each campus page gets the same view model, so its building choices land in this
			// filter and show up in the label on return. Clearing SelectedItem lets the same row
			// be tapped again. The resulting null selection re-enters this handler and returns at
			// the null check.
			_ListView.ItemSelected += async (sender, e) => {
				if (e.SelectedItem == null || !(e.SelectedItem is RoomBookingCampus)) {
					return;
				}

				var selectedCampus = (RoomBookingCampus)e.SelectedItem;
				await Navigation.PushAsync (new RoomBookingCampusFilterPage (config, selectedCampus, _viewModel));
				_ListView.SelectedItem = null;
			};

			// Fix rendering issue in android
			if (Device.RuntimePlatform == Device.Android) {
				_ListView.BackgroundColor = Color.White;
			}
		}
	}

	/// <summary>
	/// Wraps a plain action in a Command so the search bar's binding can run it as SearchCommand.
	/// </summary>
	class SearchBarViewModel
	{
		public ICommand SearchCommand { get; protected set; }

		internal SearchBarViewModel (Action searchAction)
		{
			SearchCommand = new Command (searchAction);
		}
	}
}
