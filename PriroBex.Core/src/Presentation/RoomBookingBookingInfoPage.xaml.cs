/*
 * Shows a room's free time slots grouped by day and lets the student book, rebook or unbook them
 * through the shared RoomBookingController. On first appearance the view model is refreshed and at
 * most three day grids are built; in edit mode every day with an editable slot is built instead. A
 * "Show all" button appends the remaining days once. Book and unbook share one busy flag, show a
 * loading overlay around the controller call, turn the result code into an alert, and may reload
 * the grids or open the login page. Each ends by telling the controller whether it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace PriroBex.Core.Presentation
{
	public partial class RoomBookingBookingInfoPage : SafeContentPage
	{
		#region Views
		#endregion

		#region Fields
		/// <summary>
		/// Set on the first OnAppearing so that showing the page again, for example after a modal
		/// page closes, does not add a second set of day grids.
		/// </summary>
		bool _loaded = false;
		/// <summary>
		/// Becomes true once a build without showAll has run. Show-all builds are refused before
		/// that, because they only append the days after the first three.
		/// </summary>
		bool _buildAvailabilitiesViewFirstInit = false;
		/// <summary>
		/// Makes sure the remaining days are appended at most once.
		/// </summary>
		bool _buildAvailabilitiesViewSecondInit = false;
		/// <summary>
		/// Ignores further taps on "Show all" while SecondLoadAsync is still running.
		/// </summary>
		bool _showAllButtonClicked = false;
		#endregion

		#region Properties
		/// <summary>
		/// Replaced with the refreshed model by ReloadAvailabilitiesAfterErrorAsync. Button
		/// handlers read it at click time, not at creation time.
		/// </summary>
		StudentRoomViewModel ViewModel { get; set; }
		#endregion

		#region Constructors
		/// <summary>
		/// BookAsync and UnbookAsync take no arguments, so what is booked or unbooked comes from
		/// state the controller holds.
		/// </summary>
		RoomBookingController Controller = RoomBookingController.Instance;

		/// <summary>
		/// Shared by BookAsync and UnbookAsync, so only one booking request can run at a time.
		/// </summary>
		bool _isBooking = false;

		public RoomBookingBookingInfoPage(StudentRoomViewModel viewModel)
		{
			ViewModel = viewModel;
			// InitializeComponent creates the named layouts that AddBottomButtons and AddMapButton
			// fill, so it must run before them.
			InitializeComponent();
			BindingContext = viewModel;

			AddBottomButtons(viewModel);
			AddMapButton(viewModel);
		}
		#endregion

		#region Page life cycle
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// OnAppearing cannot await, so the load runs without blocking. FirstLoadAsync ignores
			// every call after the first.
			FirstLoadAsync(ViewModel).Forget();
		}
		#endregion

		#region Building views
		async Task FirstLoadAsync(StudentRoomViewModel viewModel)
		{
			if (_loaded)
			{
				return;
			}

			_loaded = true;

			using (var waitUtil = WaitUtil.Init())
			{
				// The refreshed model is used only for this build and the show-all handler it
				// creates. The ViewModel property keeps the constructor's instance.
				viewModel = await Controller.RefreshIfNeededAsync(viewModel);
				await waitUtil.IfNeededWaitUntil(Device.RuntimePlatform == Device.Android ? 420 : 80);
			}

			BuildAvailabilitiesView(viewModel);
		}

		async Task SecondLoadAsync(StudentRoomViewModel viewModel)
		{
			if (_buildAvailabilitiesViewSecondInit)
			{
				return;
			}

			_buildAvailabilitiesViewSecondInit = true;

			// Removes the wrapper around the "Show all" button, which holds a Button directly. Day
			// sections hold a label layout and a ScrollView, not a Button, so they stay.
			_BookingTimeSlotsLayouts.Children.Where(c => c is StackLayout && ((StackLayout)c).Children.Any(child => child is Button)).ToList().ForEach(c => _BookingTimeSlotsLayouts.Children.Remove(c));
			// The loading view is added back at the end so it shows below the existing days.
			// BuildAvailabilitiesView removes it again when it finishes.
			_BookingTimeSlotsLayouts.Children.Add(_LoadingViewLayout);
			// The short delays let the layout settle before the scroll and before the heavier
			// build.
			await Task.Delay(30);
			await _ScrollView.ScrollToAsync(_LoadingViewLayout, ScrollToPosition.End, animated: true);
			await Task.Delay(30);

			BuildAvailabilitiesView(viewModel, showAll: true);
		}

		void BuildAvailabilitiesView(StudentRoomViewModel viewModel, bool showAll = false)
		{
			// Will not build all for first init so return
			if (!_buildAvailabilitiesViewFirstInit && showAll)
			{
				return;
			}

			// Records that a base build has run. A later show-all build leaves the flag as it is.
			_buildAvailabilitiesViewFirstInit = _buildAvailabilitiesViewFirstInit || !showAll;

			if (viewModel.Availabilities != null)
			{
				View bookingTimeSlotToScrollTo = null;
				ScrollView scrollViewToScrollTo = null;

				// GroupBy keeps the order in which days first appear. With five days Mon–Fri, the
				// first build shows Mon, Tue and Wed plus the button, and the show-all build
				// appends Thu and Fri.
				var availabilitiesGroupedByDay = viewModel.Availabilities.GroupBy(a => a.Start.Date);
				IEnumerable<IGrouping<DateTime, StudentRoomAvailabilityViewModel>> availabilitiesForGridsList = availabilitiesGroupedByDay;

				if (viewModel.IsEditExistingBooking)
				{
					// In edit mode the button is never added, so every day with an editable slot
					// is shown in a single build.
					availabilitiesForGridsList = availabilitiesForGridsList.Where(apd => apd.Any(a => a.Editable));
				}
				else
				{
					// If there are at least 4 dates and we haven't clicked "All" we only take the first 3
					availabilitiesForGridsList = !showAll ? availabilitiesForGridsList.Take(3) : availabilitiesForGridsList.Skip(3);
				}

				foreach (var availabilitiesForGrid in availabilitiesForGridsList)
				{
					var availabilitiesGridLayout = new Grid
					{
						Padding = new Thickness(14, 8, 14, 32),
						ColumnSpacing = 2
					};

					availabilitiesGridLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
					availabilitiesGridLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

					// Each slot spans two 31-wide columns, offset by one from its time label. For
					// 3 slots there are 2*(3+1)=8 columns: start labels at 0–1, 2–3 and 4–5, the
					// last end label at 6–7, and slot views at 1–2, 3–4 and 5–6, so each slot sits
					// between its times.
					for (int bookingSlotIterator = 0; bookingSlotIterator < 2 * (availabilitiesForGrid.Count() + 1); bookingSlotIterator++)
					{
						availabilitiesGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(31) });
					}

					var availabilitiesScrollView = new ScrollView
					{
						Orientation = ScrollOrientation.Horizontal,
						Content = availabilitiesGridLayout
					};

					_BookingTimeSlotsLayouts.Children.Add(new StackLayout
					{
						Children =
							{
								new StackLayout
								{
									Padding = new Thickness(14, 0),
									Children =
										{
											new Label
											{
												FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
												Text = DateTimeUtil.ToShortWeekDayDateString(availabilitiesForGrid.Key, false)
											}
										}
								},
								availabilitiesScrollView
							}
					});

					int count = 0;

					var lastStudentRoomAvailabilityViewModel = availabilitiesForGrid.Last();

					foreach (var availability in availabilitiesForGrid)
					{
						var startLabel = new Label
						{
							FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
							HorizontalTextAlignment = TextAlignment.Center,
							Text = string.Format("{0:HH:mm}", availability.Start)
						};

						// The Add overload takes left, right, top and bottom with exclusive right
						// and bottom, so this fills row 0, columns 2*count and 2*count+1.
						availabilitiesGridLayout.Children.Add(startLabel, 2 * count, 2 * count + 2, 0, 1);

						// Only the day's last slot gets an end-time label, placed in the two
						// columns after its start label.
						if (availability == lastStudentRoomAvailabilityViewModel)
						{
							var endLabel = new Label
							{
								FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
								HorizontalTextAlignment = TextAlignment.Center,
								Text = string.Format("{0:HH:mm}", availability.End)
							};

							availabilitiesGridLayout.Children.Add(endLabel, 2 * count + 2, 2 * count + 4, 0, 1);
						}

						var bookingTimeSlotView = new BookingTimeSlotView(availability, Controller);
						availabilitiesGridLayout.Children.Add(bookingTimeSlotView, 2 * count + 1, 2 * count + 3, 1, 2);

						count += 1;

						// If several slots are selected, the last one built is the one scrolled
						// to.
						if (availability.Selected)
						{
							bookingTimeSlotToScrollTo = bookingTimeSlotView;
							scrollViewToScrollTo = availabilitiesScrollView;
						}
					}
				}

				// If we are adding brand new and have at least 4 days and we haven't clicked the "Show All" yet then let's add the button
				if (!viewModel.IsEditExistingBooking && availabilitiesGroupedByDay.Count() > 3 && !showAll)
				{
					var showAllButton = UiUtil.CreateLargeButton(PriroBexResources.Action_ShowAll);
					// The handler captures the viewModel of this build and passes it to
					// SecondLoadAsync.
					showAllButton.Clicked += async (sender, e) =>
					{
						if (_showAllButtonClicked)
						{
							return;
						}

						_showAllButtonClicked = true;

						await SecondLoadAsync(viewModel);

						_showAllButtonClicked = false;
					};

					_BookingTimeSlotsLayouts.Children.Add(new StackLayout { Padding = new Thickness(0, 0, 0, 24), Children = { showAllButton } });
				}

				if (bookingTimeSlotToScrollTo != null)
				{
					// Positions are only known after layout. The page is first scrolled so that
					// the day row is visible, and then that row is scrolled sideways.
					Device.BeginInvokeOnMainThread(() =>
					{
						_ScrollView.ScrollToAsync(scrollViewToScrollTo, position: ScrollToPosition.MakeVisible, animated: false).ContinueWith((a) =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								// Aims to leave roughly one more slot visible to the right of the
								// selected slot. For example, with slot X=403, width 64, row X=0
								// and row width 320: 403+2*66-0-320=215. For X=155 the result is
								// -33, which is clamped to 0.
								double scrollX = bookingTimeSlotToScrollTo.X + 2 * (bookingTimeSlotToScrollTo.Width + 2) - scrollViewToScrollTo.X - scrollViewToScrollTo.Width;

								scrollX = Math.Max(0, scrollX);
								double scrollY = scrollViewToScrollTo.ScrollY;

								scrollViewToScrollTo.ScrollToAsync(scrollX, scrollY, animated: false).Forget();
							});
						}).Forget();
					});
				}
			}

			// Runs even when Availabilities is null, so the loading view never stays on screen
			// after a build.
			_BookingTimeSlotsLayouts.Children.Where(c => c is CommonLoadingView).ToList().ForEach(c => _BookingTimeSlotsLayouts.Children.Remove(c));
		}

		void AddBottomButtons(StudentRoomViewModel viewModel)
		{
			_ButtonLayout.Children.Clear();

			if (ViewModel.IsEditExistingBooking)
			{
				var unbookButton = UiUtil.CreateMediumRedButton(PriroBexResources.Action_Unbook);
				unbookButton.Clicked += async (sender, e) =>
				{
					await UnbookAsync();
				};

				_ButtonLayout.Children.Add(new StackLayout { Padding = new Thickness(0, 0, 0, 16), Children = { unbookButton } });
			}

			// Edit mode adds a red Unbook button above this one.
			var bookButton = UiUtil.CreateMediumButton(ViewModel.IsEditExistingBooking ? PriroBexResources.Action_Rebook : PriroBexResources.Action_Book);

			bookButton.Clicked += async (sender, e) =>
			{
				await BookAsync();
			};

			bookButton.BindingContext = viewModel;
			// The caption then follows the view model's BookingLabel. The Book or Rebook text
			// above is only the starting value.
			bookButton.SetBinding(Button.TextProperty, new Binding("BookingLabel"));

			_ButtonLayout.Children.Add(bookButton);
		}

		void AddMapButton(StudentRoomViewModel viewModel)
		{
			if (viewModel.HasMapUrl)
			{
				var mapButton = new Button
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					Image = "ic_action_web_site.png"
				};

				mapButton.Clicked += async (sender, e) =>
				{
					// Checks the current ViewModel at click time, because a reload after an error
					// may have replaced it.
					if (ViewModel == null || !ViewModel.HasMapUrl)
					{
						return;
					}

					var url = ViewModel.MapUrl;
					Uri uri = null;
					try
					{
						// A malformed or relative string makes the Uri constructor throw. The
						// failure is logged and reported, and nothing is opened.
						uri = new Uri(url);
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.ELog("Failed to create url='" + url + "'", ex, LogTag.GENERAL);
						ReportUtil.Report(ex);
						return;
					}

					try
					{
						Device.OpenUri(uri);
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.ELog("Failed to open url='" + url + "'", ex, LogTag.GENERAL);
						ReportUtil.Report(ex);
					}
				};

				_MapButtonLayout.Children.Add(mapButton);
			}
		}
		#endregion

		#region Book/Unbook
		public async Task BookAsync()
		{
			if (_isBooking)
			{
				return;
			}

			_isBooking = true;

			// The finally block clears the flag even if BookCoreAsync throws, so the button keeps
			// working.
			try
			{
				await BookCoreAsync();
			}
			finally
			{
				_isBooking = false;
			}
		}

		public async Task BookCoreAsync()
		{
			UserDialogs.Instance.ShowLoading("");
			StudentRoomBookingResult result = null;
			try
			{
				result = await Controller.BookAsync();
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}

			var success = false;
			var shouldReload = false;
			string errorMessage = null;

			string timeEditStudentBookingLoginUrl = null;

			switch (result.BookRoomResultCode)
			{
				case BookRoomResultCode.Success:
					{
						success = true;
						break;
					}
				case BookRoomResultCode.ErrorUserNotFound:
					{
						// A login URL from the config turns the error alert into a two-button
						// dialog that offers the login page.
						var roomBookingConfig = await ServiceFactory.Instance.ConfigService.GetRoomBookingConfigAsync();
						timeEditStudentBookingLoginUrl = roomBookingConfig.TimeEditStudentBookingLoginUrl;

						errorMessage = RoomBookingResources.Error_RoomBookingUserNotFoundError;
						break;
					}
				// Booking-rule errors show the server's message in the current locale and keep the
				// grids as they are.
				case BookRoomResultCode.ErrorRoomNotFound:
				case BookRoomResultCode.ErrorNotBookableByStudents:
				case BookRoomResultCode.ErrorRoomNotBookableBefore7:
				case BookRoomResultCode.ErrorRoomNotBookableAfter22:
				case BookRoomResultCode.ErrorTooLateToBook:
				case BookRoomResultCode.ErrorTooLateToRebook:
				case BookRoomResultCode.ErrorTooEarlyToBook48H:
				case BookRoomResultCode.ErrorTooEarlyToBook14D:
				case BookRoomResultCode.ErrorReachedMax4Bookings:
				case BookRoomResultCode.ErrorReachedMax4HBooked:
				case BookRoomResultCode.ErrorBookingShouldBeMax4H:
					errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
					break;
				// Generic and scheduling errors, and unknown codes, also trigger a reload of the
				// availabilities.
				case BookRoomResultCode.ErrorGenericError:
					errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
					shouldReload = true;
					break;
				case BookRoomResultCode.ErrorTimeEditError:
					errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
					shouldReload = true;
					break;
				default:
					errorMessage = RoomBookingResources.Error_RoomBookingUnknownError;
					shouldReload = true;
					break;
			}

			Task alertTask = null;
			Task<bool> errorWithToTimeEditAlertTask = null;

			if (success)
			{
				var successTitle = RoomBookingResources.Label_RoomBookingSuccessTitle;
				var successMessage = LocUtil.Format(RoomBookingResources.Message_RoomBookingBookingDidSucceedFormat,
					result.RoomName,
					DateTimeUtil.ToShortWeekDayDateString(result.StartDateTimeString.ToDateTime(), true) ?? "",
					string.Format("{0:HH:mm}", result.StartDateTimeString.ToDateTime()),
					string.Format("{0:HH:mm}", result.EndDateTimeString.ToDateTime()));

				alertTask = DisplayAlert(successTitle, successMessage, PriroBexResources.Button_Ok);
			}
			else if (!string.IsNullOrEmpty(timeEditStudentBookingLoginUrl))
			{
				errorWithToTimeEditAlertTask = DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, RoomBookingResources.Label_ToTimeEdit, PriroBexResources.Button_Ok);
			}
			else
			{
				// The client error message replaces the mapped message only on this plain-error
				// path, not in the login-URL dialog.
				if (result.IsClientError)
				{
					errorMessage = result.ClientErrorMessage;
				}
				else if (errorMessage == null)
				{
					errorMessage = RoomBookingResources.Error_RoomBookingUnknownError;
				}

				alertTask = DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);
			}

			Task reloadAfterErrorTask = null;
			if (!success && shouldReload)
			{
				// The reload starts while the alert is still open, so the grids refresh while the
				// user reads the message.
				reloadAfterErrorTask = ReloadAvailabilitiesAfterErrorAsync();
			}

			if (errorWithToTimeEditAlertTask != null)
			{
				// DisplayAlert with two buttons returns true when the accept button, the login
				// label, is tapped.
				var toTimeEdit = await errorWithToTimeEditAlertTask;
				if (toTimeEdit)
				{
					ServiceFactory.Instance.CompatibilityService.ClearWebViewCaches();
					await Navigation.PushModalAsync(new EvdevanNavPage(new TimeEditLoginPage(timeEditLoginUrl: timeEditStudentBookingLoginUrl)));
				}
			}
			else if (alertTask != null)
			{
				await alertTask;
			}

			// The controller is told about the outcome only after the user has dismissed the
			// alert.
			if (success)
			{
				await Controller.BookDidSucceedAsync(Navigation);
			}
			else
			{
				if (shouldReload && reloadAfterErrorTask != null)
				{
					await reloadAfterErrorTask;
				}

				Controller.BookDidFail();
			}
		}

		async Task ReloadAvailabilitiesAfterErrorAsync()
		{
			// Clearing removes every day section and the "Show all" button. The rebuild then shows
			// only the first three days again, using the refreshed model stored in ViewModel.
			_BookingTimeSlotsLayouts.Children.Clear();
			_buildAvailabilitiesViewSecondInit = false;
			_BookingTimeSlotsLayouts.Children.Add(_LoadingViewLayout);
			await Task.Delay(30);
			ViewModel = await Controller.RefreshAsync(ViewModel);
			BuildAvailabilitiesView(ViewModel);
		}

		public async Task UnbookAsync()
		{
			// Shares _isBooking with BookAsync, so a booking and an unbooking can never overlap.
			if (_isBooking)
			{
				return;
			}

			_isBooking = true;

			try
			{
				await UnbookCoreAsync();
			}
			finally
			{
				_isBooking = false;
			}
		}

		public async Task UnbookCoreAsync()
		{
			UserDialogs.Instance.ShowLoading("");
			StudentRoomUnbookingResult result = null;
			try
			{
				result = await Controller.UnbookAsync();
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}

			var success = false;
			var pop = false;
			string errorMessage = null;

			switch (result.UnbookRoomResultCode)
			{
				case UnbookRoomResultCode.Success:
					{
						success = true;
						break;
					}
				case UnbookRoomResultCode.ErrorBookingNotFound:
					{
						// A missing booking still shows its error, but it is then handled like a
						// success so the controller runs UnbookDidSucceedAsync.
						pop = true;
						errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
						break;
					}
				case UnbookRoomResultCode.ErrorNotAllowedBookingNotStudentBooking:
				case UnbookRoomResultCode.ErrorNotAllowedBookingDoesNotBelongToStudent:
				case UnbookRoomResultCode.ErrorTooLateToUnbook:
				case UnbookRoomResultCode.ErrorRoomNotFound:
					errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
					break;
				// Unlike booking, no unbook error reloads the grids.
				case UnbookRoomResultCode.ErrorTimeEditError:
					errorMessage = LocUtil.LocaleString(result.ErrorSv, result.ErrorEn);
					break;
				default:
					errorMessage = RoomBookingResources.Error_RoomUnbookingUnknownError;
					break;
			}

			Task alertTask = null;
			if (success)
			{
				var successTitle = RoomBookingResources.Label_RoomUnbookingSuccessTitle;
				var successMessage = LocUtil.Format(RoomBookingResources.Message_RoomBookingUnbookingDidSucceedFormat, result.RoomName);

				alertTask = DisplayAlert(successTitle, successMessage, PriroBexResources.Button_Ok);
			}
			else
			{
				if (result.IsClientError)
				{
					errorMessage = result.ClientErrorMessage;
				}
				else if(errorMessage == null)
				{
					errorMessage = RoomBookingResources.Error_RoomUnbookingUnknownError;
				}

				alertTask = DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);
			}

			if (alertTask != null)
			{
				await alertTask;
			}

			// Only after the alert is dismissed does the controller learn the result, with pop
			// counted as success.
			if (success || pop)
			{
				await Controller.UnbookDidSucceedAsync(Navigation);
			}
			else
			{
				Controller.UnbookDidFail();
			}
		}
		#endregion
	}
}
