/*
 * Shows a paged, pull-to-refresh list of rooms from RoomBookingController and swaps one of several
 * status layouts (loading, errors, incomplete filter, no results, results) into view. OnAppearing
 * starts LoadAsync, which checks the saved search filter, fetches the first page or all pages
 * loaded so far, and widens the search while results come back empty. LoadMoreAsync appends
 * further pages, using the paging counters and location that LoadAsync leaves behind. Sentinel
 * items at the end of the list stand for the load-more button, its spinner and its failure state.
 * Messages received while the view is shown trigger reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Model;
using PriroBex.Core.Http;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Presentation.StudentBooking;

namespace PriroBex.Core.Presentation
{
	public partial class RoomBookingSearchListView : ContentView
	{
		private bool _IsLoading = false;
		private bool _IsLoaded = false;
		private RoomBookingController Controller = RoomBookingController.Instance;
		private bool _RoomBookingFilterPagePushedOnce = false;
		/// <summary>
		/// Number of PageSize pages requested so far; the next request skips this many pages.
		/// </summary>
		private int _LoadedPages = 0;
		private const int PageSize = 20;
		/// <summary>
		/// Pages fetched per further request. LoadAsync doubles it while searching wider (1, 2, 4,
		/// 8, capped at 8), and LoadMoreAsync keeps using the widened value.
		/// </summary>
		private int _LoadPageInc = 1;
		private bool _LoadingMore = false;
		private bool _LoadingMoreError = false;
		private bool _HasMore = false;
		/// <summary>
		/// Location returned by the latest full load, reused for every later page so that they
		/// match it.
		/// </summary>
		private Location _Location = null;
		private readonly ObservableCollection<StudentRoomViewModel> _Rooms;

		public RoomBookingSearchListView()
		{
			InitializeComponent();

			ChangeVisibleView(VisibleView.LoadingView);

			_Rooms = new ObservableCollection<StudentRoomViewModel>();

			_ListView.ItemsSource = _Rooms;

			_ListView.ItemSelected += async delegate (object sender, SelectedItemChangedEventArgs e) {
				if (e.SelectedItem == null) return;
				if (!(e.SelectedItem is StudentRoomViewModel)) return;
				// Sentinel rows pass the type check above, so they are told apart here; clearing
				// the selection lets the same row be tapped again.
				if (e.SelectedItem is StudentRoomViewModelLoadMore)
				{
					LoadMoreAsync().Forget();
					_ListView.SelectedItem = null;
					return;
				}
				else if (e.SelectedItem is StudentRoomViewModelLoadingMore)
				{
					_ListView.SelectedItem = null;
					return;
				}
				else
				{
					var item = (StudentRoomViewModel) e.SelectedItem;
					await Controller.DidSelectRoomAsync(item, Navigation);
					_ListView.SelectedItem = null;
				}
			};

			_ListView.ItemAppearing += (object sender, ItemVisibilityEventArgs e) => {
				if (_LoadingMore || !_HasMore || _LoadingMoreError) return;

				int position = _Rooms.IndexOf(e.Item as StudentRoomViewModel);
				int count = _Rooms.Count;
				int cutoff = 4;

				// Prefetches near the end of the list: with 20 rooms plus the load-more row (count
				// 21), the rows at index 16 to 20 trigger it, since 16 + 2 + 4 = 22 > 21.
				if (e.Item is StudentRoomViewModelLoadMore || position + 2 + cutoff > count) LoadMoreAsync().Forget();
			};

			_ListView.RefreshCommand = RefreshCommand;
			_ListView.IsPullToRefreshEnabled = true;
			_ListView.SetBinding(ListView.IsRefreshingProperty, nameof(IsRefreshing), BindingMode.TwoWay);

			if (Device.RuntimePlatform == Device.Android) {
				_ListView.BackgroundColor = Color.White;
			}

			// ERRORS

			_ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;
			_ErrorFailedToGetLocationViewLayout.RetryButtonClickedAsync = RetryAsync;

			_ErrorFailedToGetLocationViewLayout.ExtraButtonText = RoomBookingResources.Label_EditSearchFilter;
			_ErrorFailedToGetLocationViewLayout.ExtraButtonClickedAsync = PushRoomBookingFilterPageAndTurnOffLocationAsync;

			_IncompleteFilterViewButtonLayout.Children.Add(CreateEditFilterButton(false));

			_NoRoomsForLocationTooFarAwayViewButtonLayout.Children.Add(CreateEditFilterButton(true));

			ChangeVisibleView(VisibleView.ResultView);
		}

		private Button CreateEditFilterButton(bool turnOffLocation)
		{
			var button = new Button {
			FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
			HorizontalOptions = LayoutOptions.Center,
			Text = RoomBookingResources.Label_EditSearchFilter
			};
			if (Device.RuntimePlatform == Device.Android) {
			button.Padding = new Thickness(8,0);
			}

			// The button stays disabled while the modal push is awaited, so repeated taps cannot
			// push several filter pages.
			button.Clicked += async delegate (object sender, EventArgs e) {
				button.IsEnabled = false;
				if (turnOffLocation) {
					await PushRoomBookingFilterPageAndTurnOffLocationAsync();
				} else {
					await PushRoomBookingFilterPageAsync();
				}
				button.IsEnabled = true;
			};

			return button;
		}

		private enum VisibleView {
			None,
			LoadingView,
			ErrorView,
			ErrorLogInView,
			ErrorFailedToGetLocationView,
			NoResultView,
			IncompleteFilterView,
			NoRoomsForLocationTooFarAwayView,
			ResultView
		}

		private void ChangeVisibleView(VisibleView visibleView) {
			_LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
			_ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
			_ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
			_ErrorFailedToGetLocationViewLayout.IsVisible = visibleView == VisibleView.ErrorFailedToGetLocationView;
			_NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
			_IncompleteFilterViewLayout.IsVisible = visibleView == VisibleView.IncompleteFilterView;
			_NoRoomsForLocationTooFarAwayViewLayout.IsVisible = visibleView == VisibleView.NoRoomsForLocationTooFarAwayView;
			_ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView;
		}

		internal void OnAppearing()
		{
			// Loads on the first appearance and whenever the controller asks for a reload;
			// otherwise the existing list is kept.
			if (!_IsLoaded || Controller.ShouldReloadBookingSearchListView) {
				Controller.BookingSearchListViewReloadLaunched();
				ChangeVisibleView(VisibleView.LoadingView);
				LoadAsync().Forget();
			}
			SubscribeToMessages();
		}

		internal void OnDisappearing() {
			UnsubscribeFromMessages();
		}

		private void UpdateViewWithRooms(StudentRoomCollection rooms) {
			ServiceFactory.Instance.LogService.DLog($"Found {rooms.Rooms.Count} rooms", LogTag.GENERAL);

			_Rooms.Clear();

			AddRooms(rooms.Rooms, rooms.HasMore);

			_IsLoaded = true;
		}

		/// <summary>
		/// Count is taken before adding so the old last row can be checked. With 20 rooms and a
		/// show-more row (count 21), adding 20 rooms gives 41 rows; index 20 is removed, and a new
		/// show-more row is appended if hasMore.
		/// </summary>
		private void AddRooms(IEnumerable<StudentRoom> rooms, bool hasMore) {
			int count = _Rooms.Count;

			if (rooms != null)
			foreach (var room in rooms) {
				_Rooms.Add(Controller.ToViewModel(room));
			}

			// Remove the "show more" button if we add new items
			if (count > 0 && _Rooms.ElementAt(count-1).IsShowMoreButton) {
					_Rooms.RemoveAt(count-1);
			}

			if (hasMore) {
				_Rooms.Add(new StudentRoomViewModelLoadMore());
			}

			_HasMore = hasMore;
		}

		private async Task RetryAsync()
		{
			ChangeVisibleView(VisibleView.LoadingView);
			await LoadAsync();
		}

		/// <summary>
		/// Unlike LoadAsync, reset defaults to false here, so a plain reload re-fetches every page
		/// already shown.
		/// </summary>
		public async Task ReloadAsync(bool reset = false)
		{
			ChangeVisibleView(VisibleView.LoadingView);

			IsRefreshing = true;
			try {
				await LoadAsync(reset);
			} finally {
				IsRefreshing = false;
				_ListView.EndRefresh();
			}
		}

		private async Task LoadAsync(bool reset = true)
		{
			// A load already in progress turns this call into a no-op, so overlapping reloads from
			// messages, retry and pull-to-refresh do not run twice.
			if (_IsLoading) return;

			try {
				_IsLoading = true;

				Exception fault = null;

				try {
					var filter = await ServiceFactory.Instance.RoomBookingService.GetFilterAsync();

					if (filter == null || filter.IsIncomplete())
					{
						ChangeVisibleView(VisibleView.IncompleteFilterView);

						// The filter page opens automatically only once per view instance; later
						// incomplete loads just show the prompt.
						if (!_RoomBookingFilterPagePushedOnce)
						{
							_RoomBookingFilterPagePushedOnce = true;
							PushRoomBookingFilterPageAsync(false).Forget();
						}

						return;
					}

					_LoadingMoreError = false;

					_LoadedPages = reset ? 0 : _LoadedPages;
					_LoadPageInc = reset ? 1 : _LoadPageInc;

					// Start searching without a remembered location
					_Location = null;

					// Without reset, this fetches every page loaded so far in one request from
					// offset 0: 3 pages gives a take of 60, so the list keeps its length. With
					// reset, it takes 20 and counts one page.
					var result = await Controller.FindRooms(0, Math.Max(_LoadedPages, 1) * PageSize, _Location);
					_LoadedPages = reset ? 1 : _LoadedPages;

					// Remember and cache the location regardless of whether or not we found rooms
					_Location = result.Location;

					// Traced from a reset, the pages loaded go 1, 3, 7, 15, 23, 31, 39, 47, 55,
					// taking 40, then 80, then 160 rooms at a time. The loop stops at 50 or more
					// pages, on any room, or when HasMore is false. Only the last result is shown,
					// since the earlier ones were empty.
					while (result?.Rooms != null && !result.Rooms.Any() && result.HasMore && _LoadedPages < 50)
					{
						// Search wider and add more pages until we find some rooms (up to the limit)
						_LoadPageInc = Math.Min(8/* pages */, _LoadPageInc * 2/* pages */);
						var skipCount = _LoadedPages * PageSize;
						result = await Controller.FindRooms(skipCount, _LoadPageInc * PageSize, _Location);
						_LoadedPages += _LoadPageInc;
					}

					// * Done searching *

					UpdateViewWithRooms(result);

					if (result?.Rooms != null && result.Rooms.Any())
					{
						ChangeVisibleView(VisibleView.ResultView);
					}
					else if (result != null && result.NoRoomsForLocationTooFarAway)
					{
						ChangeVisibleView(VisibleView.NoRoomsForLocationTooFarAwayView);
					}
					else
					{
						ChangeVisibleView(VisibleView.NoResultView);
					}
				} catch (HttpClientException ex) {
					fault = ex;
				} catch (FailedToGetLocationException ex) {
					fault = ex;
				} catch (Exception ex) {
					ServiceFactory.Instance.LogService.WLog(ex.Message, ex, LogTag.GENERAL);
					fault = ex;
				}

				// Location faults show their own message and return before the shared HTTP
				// handling.
				if (fault is FailedToGetLocationException) {
					_ErrorFailedToGetLocationViewLayout.ErrorLabel.Text = ((FailedToGetLocationException)fault).LocalizedMessage;
					ChangeVisibleView(VisibleView.ErrorFailedToGetLocationView);
					return;
				}

				if (fault != null) {
					var requiresLogin = false;
					// For HTTP faults, HandleAppProxyHttpClientException sets this text through
					// its out parameter. A 401 shows the log-in layout instead of any text.
					string message = PriroBexResources.Error_Unknown;

					if (fault is HttpClientException) {
						var ex = fault as HttpClientException;
						if (ex.Cause == HttpClientExceptionCauses.Error_401_Unauthorized) requiresLogin = true;
						PriroBex.Core.Util.HttpUtil.HandleAppProxyHttpClientException(ex, out message);
					}

					PriroBex.Core.Util.HttpUtil.HandleExceptionAfterHttpRequest(fault);

					if (requiresLogin) {
						ChangeVisibleView(VisibleView.ErrorLogInView);
					} else {
						_ErrorViewLayout.ErrorLabel.Text = message;
						ChangeVisibleView(VisibleView.ErrorView);
					}
				}
			} finally {
				// Also runs after the early return for an incomplete filter, so later loads are
				// not blocked.
				_IsLoading = false;
			}
		}

		private async Task LoadMoreAsync()
		{
			if (_LoadingMore) return; // Already loading more

			_LoadingMore = true;

			// Replace Load More button with spinner
			var position = _Rooms.Count;
			// The spinner is appended first. The row that was last before it, the load-more
			// button, is then removed at position - 1.
			_Rooms.Add(new StudentRoomViewModelLoadingMore());

			// Remove "Load More" button
			_Rooms.RemoveAt(position - 1);

			try {
				_LoadingMoreError = false;

				var skipCount = _LoadedPages * PageSize;
				var result = await Controller.FindRooms(skipCount, _LoadPageInc * PageSize, _Location);
				_LoadedPages += _LoadPageInc;
				
				AddRooms(result.Rooms, result.HasMore);

				_LoadingMore = false;
			} catch (Exception ex) {
				PriroBex.Core.Util.HttpUtil.HandleExceptionAfterHttpRequest(ex);

				// Remove spinner
				position = _Rooms.Count;
				// Swaps the spinner, still the last row, for a failure row: with count 21, the
				// failure row goes in at 20, which pushes the spinner to 21, and index 21 is then
				// removed.
				_Rooms.Insert(position - 1, new StudentRoomViewModelLoadMoreFailed());
				_Rooms.RemoveAt(position);

				_LoadingMore = false;
				// While set, scrolling near the end no longer prefetches until LoadAsync clears
				// it.
				_LoadingMoreError = true;
			}
		}

		private async Task PushRoomBookingFilterPageAndTurnOffLocationAsync() {
			await PushRoomBookingFilterPageAsync(turnOffLocation: true);
		}

		private async Task PushRoomBookingFilterPageAsync(bool turnOffLocation = false)
		{
			await Navigation.PushModalAsync(new EvdevanNavPage(new RoomBookingFilterPage(false, turnOffLocation)));
		}

		#region Pull To Refresh

		/// <summary>
		/// The setter only stores the value and raises no change notification, so the list's
		/// refresh spinner is stopped by the EndRefresh calls.
		/// </summary>
		public bool IsRefreshing {
			get {
				return _isRefreshing;
			}
			set {
				if (_isRefreshing != value) {
					_isRefreshing = value;
				}
			}
		}

		bool _isRefreshing;

		Command _refreshCommand;

		public Command RefreshCommand {
			get {
				return _refreshCommand ?? (_refreshCommand = new Command (RefreshAsync));
			}
		}

		/// <summary>
		/// Declared async void because Command takes a plain action. Unlike ReloadAsync, it leaves
		/// the current layout visible while loading.
		/// </summary>
		async void RefreshAsync () {
			IsRefreshing = true;
			try {
				await LoadAsync(reset:false);
			} finally {
				IsRefreshing = false;
				_ListView.EndRefresh();
			}
		}

		#endregion

		private bool _subscribedToMessages = false;
		private void SubscribeToMessages() {
			// The flag keeps repeated OnAppearing calls from subscribing twice, and lets
			// unsubscribing run only after a subscribe.
			if (!_subscribedToMessages)
			{
				_subscribedToMessages = true;
				MessagingCenter.Subscribe<MessagingService>(this, Messages.RoomBookingInvalidateSearchListViewResults, HandleInvalidateSearchListViewMessage);
				MessagingCenter.Subscribe<MessagingService>(this, Messages.RoomBookingInvalidateSearchFilter, HandleInvalidateSearchFilterMessage);
			}
		}

		private void UnsubscribeFromMessages()
		{
			if (_subscribedToMessages)
			{
				_subscribedToMessages = false;
				MessagingCenter.Unsubscribe<MessagingService>(this, Messages.RoomBookingInvalidateSearchListViewResults);
				MessagingCenter.Unsubscribe<MessagingService>(this, Messages.RoomBookingInvalidateSearchFilter);
			}
		}

		private void HandleInvalidateSearchListViewMessage(MessagingService sender)
		{
			ReloadAsync(reset:false).Forget();
		}

		private void HandleInvalidateSearchFilterMessage(MessagingService sender)
		{
			// A filter change restarts paging from the first page, while list invalidation above
			// keeps the loaded page count.
			ReloadAsync(reset:true).Forget();
		}
	}
}
