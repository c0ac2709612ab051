/*
 * Loads the user's room bookings through RoomBookingController and shows them in a pull-to-refresh
 * list. It switches between loading, error, login-error, empty and result panels. A load starts
 * when the view first appears or when the controller asks for a reload, from the retry and reload
 * buttons, from pull-to-refresh, and when an invalidate message arrives while the view is
 * subscribed. Every path runs through LoadAsync, which returns at once if a load is already
 * running. The host must call OnAppearing and OnDisappearing so the message subscription follows
 * the view's visibility.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public partial class MyRoomBookingsView : ContentView
	{
		// UI State
		private enum VisibleView { None, LoadingView, ErrorView, ErrorLogInView, NoResultView, NoResultInLadokInfoView, ResultView }
		/// <summary>
		/// Set for the whole of LoadAsync so that overlapping load requests are dropped rather than
		/// queued.
		/// </summary>
		private bool _IsLoading = false;
		/// <summary>
		/// Set after the first fetch that does not throw, even when it returns null; after that,
		/// OnAppearing reloads only when the controller asks for it.
		/// </summary>
		private bool _IsLoaded = false;

		// View Model
		private readonly RoomBookingController Controller = RoomBookingController.Instance;
		/// <summary>
		/// Bound once as the list's ItemsSource and refilled in place, so the list follows changes
		/// without being rebound.
		/// </summary>
		private readonly ObservableCollection<StudentRoomBookingViewModel> _Bookings;
		private bool _isRefreshing = false;
		private Command _refreshCommand;

		// Messaging
		private bool _subscribedToMessages = false;

		#region Constructor(s)

		public MyRoomBookingsView()
		{
			InitializeComponent();

			// Opens the booking-info URL in the current locale; any failure, such as config or URI
			// errors, is reported instead of escaping the event handler.
			Button readMoreButton = UiUtil.CreateMediumButton(PriroBexResources.Action_ReadMoreAtStudentEvdevanSe);
			readMoreButton.Clicked += (sender, e) =>
			{
				try
				{
					var roomBookingConfig = ServiceFactory.Instance.ConfigService.GetRoomBookingConfig();
					Device.OpenUri(new Uri(LocUtil.LocaleString(roomBookingConfig.BookingInfoUrlSv, roomBookingConfig.BookingInfoUrlEn)));
				}
				catch (Exception exc)
				{
					ReportUtil.Report(exc, Severity.Error);
				}
			};
			_ReadMoreButtonLayout.Children.Add(readMoreButton);

			ChangeVisibleView(VisibleView.LoadingView);

			_Bookings = new ObservableCollection<StudentRoomBookingViewModel>();
			_ListView.ItemsSource = _Bookings;
			_ListView.ItemSelected += async (sender, e) =>
			{
				// Setting SelectedItem to null below raises ItemSelected again with a null item,
				// and this check ignores that second event.
				if (e.SelectedItem == null || !(e.SelectedItem is StudentRoomBookingViewModel))
				{
					return;
				}
				StudentRoomBookingViewModel vm = (StudentRoomBookingViewModel)e.SelectedItem;
				await Controller.DidSelectBookingAsync(vm, Navigation);
				// Clearing the selection lets the same row be tapped again later.
				_ListView.SelectedItem = null;
			};

			_ListView.RefreshCommand = RefreshCommand;
			_ListView.IsPullToRefreshEnabled = true;
			_ListView.SetBinding(ListView.IsRefreshingProperty, nameof(IsRefreshing), BindingMode.TwoWay);

			if (Device.RuntimePlatform == Device.Android)
			{
				_ListView.BackgroundColor = Color.White;
			}

			// The error panel's retry and the reload button share RetryAsync, which shows the
			// loading panel before fetching.
			_ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;
			Button reloadButton = UiUtil.CreateLargeButton(PriroBexResources.Action_Reload);
			reloadButton.Clicked += async (sender, e) =>
			{
				await RetryAsync();
			};
			_ButtonLayout.Children.Add(reloadButton);

			// The constructor ends on the empty result panel; OnAppearing switches to the loading
			// panel before the first fetch.
			ChangeVisibleView(VisibleView.ResultView);
		}

		#endregion

		#region Update View

		private void ChangeVisibleView(VisibleView visibleView)
		{
			_LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
			_ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
			_ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
			_NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
			_ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView;
		}

		internal void OnAppearing()
		{
			if (!_IsLoaded || Controller.ShouldReloadMyBookingsListView)
			{
				ChangeVisibleView(VisibleView.LoadingView);
				// Not awaited; LoadAsync catches its own exceptions and sets the panel itself.
				LoadAsync().Forget();
			}
			SubscribeToMessages();
		}

		internal void OnDisappearing()
		{
			UnsubscribeFromMessages();
		}

		private void UpdateViewWithRoomBookings(List<StudentRoomBooking> roomBookings)
		{
			// Cleared first so a null result leaves zero rows rather than stale bookings.
			_Bookings.Clear();
			if (roomBookings != null)
			{
				foreach (var roomBooking in roomBookings)
				{
					_Bookings.Add(Controller.ToViewModel(roomBooking));
				}
			}
			_IsLoaded = true;
		}

		#endregion
		#region Load
		// Retry button is clicked
		private async Task RetryAsync()
		{
			ChangeVisibleView(VisibleView.LoadingView);
			await LoadAsync();
		}

		// Loaded by code
		public async Task ReloadAsync()
		{
			ChangeVisibleView(VisibleView.LoadingView);
			IsRefreshing = true;
			try
			{
				await LoadAsync();
			}
			finally
			{
				IsRefreshing = false;
				_ListView.EndRefresh();
			}
		}

		// Loaded at startup and by user request
		private async Task LoadAsync()
		{
			// A request made during a running load returns without fetching, so its callers end
			// their refresh state early.
			if (_IsLoading)
			{
				return;
			}

			try
			{
				_IsLoading = true;
				List<StudentRoomBooking> roomBookings = null;
				Exception fault = null;
				try
				{
					roomBookings = await Controller.GetMyBookingsAsync();
					UpdateViewWithRoomBookings(roomBookings);
					// A null list and an empty list both show the no-result panel.
					if (roomBookings != null && roomBookings.Any())
					{
						ChangeVisibleView(VisibleView.ResultView);
					}
					else
					{
						ChangeVisibleView(VisibleView.NoResultView);
					}
				}
				catch (HttpClientException httpClientException)
				{
					fault = httpClientException;
				}
				catch (Exception exc)
				{
					// Only non-HTTP faults are written to the log here.
					ServiceFactory.Instance.LogService.WLog(exc.Message, exc);
					fault = exc;
				}

				if (fault != null)
				{
					bool notLoggedIn = false;
					// Generic text is kept for non-HTTP faults; HTTP faults get their message from
					// HandleAppProxyHttpClientException.
					string message = PriroBexResources.Error_Unknown;
					if (fault is HttpClientException)
					{
						HttpClientException httpEx = fault as HttpClientException;
						// A 401 shows the login panel instead of the error text.
						if (httpEx.Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
						{
							notLoggedIn = true;
						}
						HttpUtil.HandleAppProxyHttpClientException(httpEx, out message);
					}

					// Every fault, HTTP or not, is passed on at Warning severity.
					HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning);

					if (notLoggedIn)
					{
						ChangeVisibleView(VisibleView.ErrorLogInView);
					}
					else
					{
						_ErrorViewLayout.ErrorLabel.Text = message;
						ChangeVisibleView(VisibleView.ErrorView);
					}
				}
			}
			finally
			{
				// Clears the guard even if the error handling throws, so later loads are not
				// blocked.
				_IsLoading = false;
			}
		}

		#endregion
		#region Pull-to-refresh

		public bool IsRefreshing
		{
			get
			{
				return _isRefreshing;
			}
			set
			{
				if (_isRefreshing != value)
				{
					_isRefreshing = value;
				}
			}
		}

		public Command RefreshCommand
		{
			get
			{
				// Created on first access and reused, so the list keeps one command instance.
				return _refreshCommand ?? (_refreshCommand = new Command(RefreshAsync));
			}
		}

		private async void RefreshAsync()
		{
			IsRefreshing = true;
			try
			{
				await LoadAsync();
			}
			finally
			{
				IsRefreshing = false;
				// Stops the list's refresh indicator once the load finishes or is skipped.
				_ListView.EndRefresh();
			}
		}
		#endregion
		#region Messaging

		private void SubscribeToMessages()
		{
			// The flag keeps repeated OnAppearing calls from subscribing twice.
			if (!_subscribedToMessages)
			{
				_subscribedToMessages = true;

				MessagingCenter.Subscribe<MessagingService>(this, Messages.RoomBookingInvalidateMyBookings, HandleInvalidateMyBookingsMessage);
			}
		}

		private void UnsubscribeFromMessages()
		{
			if (_subscribedToMessages)
			{
				_subscribedToMessages = false;

				MessagingCenter.Unsubscribe<MessagingService>(this, Messages.RoomBookingInvalidateMyBookings);
			}
		}

		private void HandleInvalidateMyBookingsMessage(MessagingService sender)
		{
			// Not awaited; shows the loading panel and refresh state until the reload ends.
			ReloadAsync().Forget();
		}

		#endregion
	}
}
