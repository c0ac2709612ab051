/*
 * Drives a paged course search screen. A search command or the try-again button runs
 * PerformSearchAsync, which fetches the first page of PageSize events, fills the observable
 * collection bound to the list and picks the one layout to show. When a row near the end appears,
 * or the load-more row is tapped, LoadMoreCourseEventsAsync swaps the trailing row for a loading
 * row, fetches the next offset and appends the results. Each new search bumps _SearchGeneration so
 * that pages arriving for an older term are dropped. _LoadingMore keeps new page requests from
 * starting while it is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;

using PriroBex.Core.Model;
using PriroBex.Core.Service;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Presentation.Schema;
using PriroBex.Core.Util;

using Microsoft.AppCenter.Analytics;

namespace PriroBex.Core.Presentation
{
	public partial class SchemaCoursesSearchPage : SafeContentPage
	{
		ScheduleController Controller = ScheduleController.Instance;
		private string _CurrentSearchTerm;
		ObservableCollection<SchemaCourseEvent> _CourseEventCollection;

		enum VisibleView
		{
			None,
			TipsView,
			LoadingView,
			ErrorView,
            ErrorLogInView,
			NoResultView,
			ResultListView
		}

		bool _LoadingMore;
		bool _HasMore;
		/// <summary>
		/// Incremented by every new search; a load-more request compares it with the value it
		/// captured, so results for an older search are discarded.
		/// </summary>
		int _SearchGeneration;

		/// <summary>
		/// Pages already fetched for the current term; the next offset is _LoadedPages * PageSize,
		/// e.g. 1 * 20 = 20 after the first page.
		/// </summary>
		long _LoadedPages;
		const long PageSize = 20;

		public SchemaCoursesSearchPage()
		{
			InitializeComponent();
			ChangeVisibleView(VisibleView.TipsView);

			_CourseEventCollection = new ObservableCollection<SchemaCourseEvent>();
			_ResultCoursesListView.RowHeight = (int)UserPrefScaleHelper.GetScaledSize(92);
			_ResultCoursesListView.ItemsSource = _CourseEventCollection;

			_ResultCoursesListView.ItemTemplate = new DataTemplate(typeof(SearchResultCourseEvent));


			// Setting SelectedItem to null below raises this event again with a null item, which
			// the first check ignores.
			_ResultCoursesListView.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
			{
				if (e.SelectedItem == null)
					return;
				
				if (e.SelectedItem is SchemaCourseEventLoadMore)
				{
					LoadMoreCourseEventsAsync();

					_ResultCoursesListView.SelectedItem = null;
				}
				else if ((e.SelectedItem is SchemaCourseEventLoadingMore))
				{
					_ResultCoursesListView.SelectedItem = null;
				}
				else
				{
					var courseInfoPage = new SchemaCourseInfoPage (e.SelectedItem as SchemaCourseEvent, fromSearch: true);

					await Navigation.PushAsync (courseInfoPage);

					_ResultCoursesListView.SelectedItem = null;
				}
			};

			// Example: with 20 events plus the load-more row (21 rows), index 15 gives 21, which
			// is not above 21, while index 16 gives 22, so loading starts once one of the last
			// five rows appears.
			_ResultCoursesListView.ItemAppearing += (sender, e) =>
			{
				if (_LoadingMore || !_HasMore)
					return;

				var currentIndex = _CourseEventCollection.IndexOf (e.Item as SchemaCourseEvent);
				var countAll = _CourseEventCollection.Count;
			
				if (e.Item is SchemaCourseEventLoadMore || ((currentIndex + 2 + 4) > countAll))
				{
					LoadMoreCourseEventsAsync();
				}						
			};

			var tryAgainButton = new Button 
			{ 
				Text = PriroBexResources.Action_TryAgain,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
				HorizontalOptions = LayoutOptions.Center
			};
			// The button stays disabled during the awaited search, so repeated taps can't start
			// overlapping searches.
			tryAgainButton.Clicked += async (sender, e) => 
			{
				tryAgainButton.IsEnabled = false;
				await PerformSearchAsync(_CurrentSearchTerm);
				tryAgainButton.IsEnabled = true;
			};

			_ErrorViewTryAgainButtonLayout.Children.Add(tryAgainButton);

			var loginButton = new Button
			{
				Text = PriroBexResources.Label_Login,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
				HorizontalOptions = LayoutOptions.Center
			};
			loginButton.Clicked += (sender, e) =>
			{
				ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage();
			};

			_ErrorLogInViewLoginButtonLayout.Children.Add(loginButton);

			// Forget discards the returned task, so the command returns without waiting for the
			// search.
			_SearchBar.BindingContext = new SearchBarViewModel (() => 
			{
				PerformSearchAsync(_SearchBar.Text).Forget();
			});
		}

		/// <summary>
		/// Exactly one layout becomes visible for each value; None hides them all.
		/// </summary>
		void ChangeVisibleView(VisibleView visibleView)
		{
			_TipsViewLayout.IsVisible = visibleView == VisibleView.TipsView;

			_LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;

			_ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;

			_NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;

			_ResultCoursesListView.IsVisible = visibleView == VisibleView.ResultListView;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// Any state other than a shown result list, such as an old error or empty result, goes
			// back to the tips view when the page reappears.
			if (_ResultCoursesListView != null && !_ResultCoursesListView.IsVisible)
			{
				ChangeVisibleView (VisibleView.TipsView);
			}
		}

		void SetCourseEvents (IEnumerable<SchemaCourseEvent> courseEvents, bool hasMore)
		{
			_CourseEventCollection.Clear ();

			AddEvents (courseEvents, hasMore);
		}

		void AddEvents (IEnumerable<SchemaCourseEvent> courseEvents, bool hasMore)
		{
			var countBefore = _CourseEventCollection.Count;

			if (courseEvents != null)
			{
				foreach (var courseEvent in courseEvents)
				{
					_CourseEventCollection.Add (courseEvent);
				}
			}

			// The row that was last before the append is removed when it is a
			// SchemaCourseEventInternSpecial, so it doesn't stay between older and newer events;
			// with countBefore 0 nothing is removed.
			if (countBefore > 0 && _CourseEventCollection.ElementAt (countBefore - 1) is SchemaCourseEventInternSpecial)
			{
				_CourseEventCollection.RemoveAt (countBefore - 1);
			}

			if (hasMore)
			{
				_CourseEventCollection.Add (new SchemaCourseEventLoadMore ());
			}
			// _HasMore also gates the ItemAppearing handler, so without a load-more row no further
			// page requests start from scrolling.
			_HasMore = hasMore;		
		}

		async Task PerformSearchAsync (string searchTerm)
		{
			_CurrentSearchTerm = searchTerm;
			ChangeVisibleView (VisibleView.LoadingView);

			Exception fault = null;
			try
			{
				_CourseEventCollection.Clear ();
				_LoadedPages = 0;
				// Bumping the generation and clearing _LoadingMore makes a pending page request
				// for the previous term return without touching the list, and lets loading restart
				// for the new term.
				_SearchGeneration++;
				_LoadingMore = false;

				// _LoadedPages is 0 here, so this asks for offset 0.
				var searchResult = await Controller.SearchCourseEvents(searchTerm, _LoadedPages, PageSize);
				_LoadedPages = 1;

				if (searchResult != null)
				{
					SetCourseEvents(searchResult.CourseEvents, searchResult.HasMore);
				}

				// A null result and an empty event list both show the no-result view.
				if (searchResult != null && searchResult.CourseEvents.Count > 0)				
					ChangeVisibleView (VisibleView.ResultListView);
				else
					ChangeVisibleView (VisibleView.NoResultView);
			}
			catch (Exception ex)
			{
				fault = ex;
			}

			if (fault != null)
			{	
                bool isLogInError = false;
                string reason = SchemaResources.Message_CoursesSearchError;

                // A 401 leads to the login view; otherwise the out parameter of
                // HandleAppProxyHttpClientException replaces the default message shown in the
                // error view.
                if (fault is HttpClientException)
				{
					if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
					{
						isLogInError = true;
					}
					HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out reason);
				}

				HttpUtil.HandleExceptionAfterHttpRequest (fault);

                if (isLogInError)
                {
                    ChangeVisibleView(VisibleView.ErrorLogInView);
                }
                else
                {
                    _ErrorViewLabel.Text = reason;
                    ChangeVisibleView(VisibleView.ErrorView);
                }
			}
		}

		/// <summary>
		/// Being async void, callers don't await it, so every failure is handled in the catch
		/// below.
		/// </summary>
		async void LoadMoreCourseEventsAsync()
		{
			if (_LoadingMore)
				return;

			_LoadingMore = true;

			// Example: 20 events plus a trailing load-more row make 21 rows; adding the loading
			// row makes 22, and removing index 20 leaves the loading row last at index 20.
			var countBefore = _CourseEventCollection.Count;
			_CourseEventCollection.Add (new SchemaCourseEventLoadingMore ());
			_CourseEventCollection.RemoveAt (countBefore - 1);

			var generation = _SearchGeneration;
			try
			{
				var offset = _LoadedPages * PageSize;
				var searchResult = await Controller.SearchCourseEvents (_CurrentSearchTerm, offset, PageSize);
				// A new search has run since this request started, so its list and flags are left
				// alone.
				if (generation != _SearchGeneration)
					return;
				_LoadedPages += 1;

				AddEvents (searchResult.CourseEvents, searchResult.HasMore);

				_LoadingMore = false;
			}
			catch (Exception ex)
			{
				HttpUtil.HandleExceptionAfterHttpRequest (ex);

				if (generation != _SearchGeneration)
					return;

				countBefore = _CourseEventCollection.Count;
				// Example: with 21 rows ending in the loading row, inserting at 20 and then
				// removing index 21 leaves the failed row last in place of the loading row.
				_CourseEventCollection.Insert (countBefore - 1, new SchemaCourseEventLoadMoreFailed ());
				_CourseEventCollection.RemoveAt (countBefore);

				_LoadingMore = false;
			}
		}

		/// <summary>
		/// Exposes the search action as an ICommand for the search bar, which gets this object as
		/// its binding context.
		/// </summary>
		private class SearchBarViewModel
		{
			public ICommand SearchCommand { get; protected set; }

			internal SearchBarViewModel(Action searchAction)
			{	
				SearchCommand = new Command(searchAction);
			}
		}
	}
}
