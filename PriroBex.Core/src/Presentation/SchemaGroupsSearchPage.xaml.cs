/*
 * Searches student groups page by page and shows the outcome in one of six mutually exclusive
 * views: tips, loading, error, login error, no results, or the result list. PerformSearchAsync
 * starts a fresh search and loads the first page of 20. LoadMoreStudentGroupsAsync appends further
 * pages, triggered either by scrolling near the end or by the "load more" footer entry. Footer,
 * spinner and failure rows live in the same observable collection as the groups. A generation
 * counter lets an older load-more drop its result once a new search has begun. Selecting a group
 * opens either its child-group editor or its info page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
namespace PriroBex.Core.Presentation
{
    public partial class SchemaGroupsSearchPage : SafeContentPage
    {
        /// <summary>
        /// _LoadingMore blocks overlapping page loads. _HasMore mirrors the server's last answer.
        /// _LoadedPages times PageSize gives the next offset. _SearchGeneration grows with each new
        /// search.
        /// </summary>
        ScheduleController Controller = ScheduleController.Instance;
        string _CurrentSearchTerm;
        ObservableCollection<SchemaStudentGroup> _StudentGroupCollection;
        bool _LoadingMore;
        bool _HasMore;
        long _LoadedPages;
        int _SearchGeneration;
        private const long PageSize = 20;

        public SchemaGroupsSearchPage()
        {
            
                InitializeComponent();

                ChangeVisibleView(VisibleView.TipsView);

                // Initialize list view model
                _StudentGroupCollection = new ObservableCollection<SchemaStudentGroup>();
                _ResultGroupsListView.RowHeight = UserPrefScaleHelper.RowHeight72px;
                // Bind list view
                _ResultGroupsListView.ItemsSource = _StudentGroupCollection;
                    _ResultGroupsListView.ItemTemplate = new DataTemplate(typeof(Presentation.Schema.SearchResultStudentGroup));

                // Handle selection of a student group (which also redirects to child group selection)
                _ResultGroupsListView.ItemSelected += async (sender, e) =>
                {
                    // Do not handle, if nothing was selected
                    if (e.SelectedItem == null)
                    {
                        return;
                    }

                    // Handle special case to load more student groups
                    if (e.SelectedItem is SchemaStudentGroupLoadMore)
                    {
                        // Not awaited. The selection is cleared right away so the same footer can
                        // be tapped again.
                        LoadMoreStudentGroupsAsync();

                        _ResultGroupsListView.SelectedItem = null;

                        return;
                    }
                    else if (e.SelectedItem is SchemaStudentGroupLoadingMore)
                    {
                        _ResultGroupsListView.SelectedItem = null;

                        return;
                    }

                    var group = e.SelectedItem as SchemaStudentGroup;

                    // Groups that have child groups go to the child-group editor; all other groups
                    // go to their info page. Both pages are told they were opened from search.
                    if (group.HasChildStudentGroups)
                    {
                        var page = new SchemaChildGroupsEditorPage(group, fromSearch: true);
                        await Navigation.PushAsync(page);
                    }
                    else
                    {
                        var page = new SchemaGroupInfoPage(group, fromSearch: true);
                        await Navigation.PushAsync(page);
                    }

                    // Cleared after returning from the pushed page, so selecting the same row
                    // again raises ItemSelected once more.
                    _ResultGroupsListView.SelectedItem = null;
                };

                // Handle infinite scrolling
                _ResultGroupsListView.ItemAppearing += (sender, e) =>
                {
                    // Ignore, if we are curently loading
                    if (_LoadingMore || !_HasMore)
                    {
                        return;
                    }

                    // Items that are not SchemaStudentGroup become null here, which IndexOf does
                    // not find in a list of groups.
                    var itemIndex = _StudentGroupCollection.IndexOf(e.Item as SchemaStudentGroup);
                    var itemCount = _StudentGroupCollection.Count;

                    // Check for manual load more entry
                    if (e.Item is SchemaStudentGroupLoadMore)
                    {
                        LoadMoreStudentGroupsAsync();
                    }
                    else if ((itemIndex + 2 + 4) > itemCount) // check for near the end of the list
                    {
                        LoadMoreStudentGroupsAsync();
                    }
                };

                // Define the "try again" button, bind its action and add it to the view
                var tryAgainButton = new Button { Text = PriroBexResources.Action_TryAgain, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) };
                tryAgainButton.HorizontalOptions = LayoutOptions.Center;
                tryAgainButton.Clicked += async (sender, e) =>
                {
                    // Retries with the last search term, disabling the button until that search
                    // finishes.
                    tryAgainButton.IsEnabled = false;
                    await PerformSearchAsync(_CurrentSearchTerm);
                    tryAgainButton.IsEnabled = true;
                };
                _ErrorViewTryAgainButtonLayout.Children.Add(tryAgainButton);

                // Define the "log in" button, bind its action and add it to the view
                var loginButton = new Button { Text = PriroBexResources.Label_Login, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) };
                loginButton.HorizontalOptions = LayoutOptions.Center;
                loginButton.Clicked += (sender, e) =>
                {
                    ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage();
                };

                _ErrorLogInViewLoginButtonLayout.Children.Add(loginButton);

                // A search-bar command runs the search on the bar's current text without awaiting
                // it.
                _SearchBar.BindingContext = new SearchBarViewModel(() => PerformSearchAsync(_SearchBar.Text).Forget());
        }

        void ChangeVisibleView(VisibleView visibleView)
        {
            _TipsViewLayout.IsVisible = visibleView == VisibleView.TipsView;
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
            _NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
            _ResultGroupsListView.IsVisible = visibleView == VisibleView.ResultListView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Falls back to the tips view only when the result list is hidden, so results stay on
            // screen after returning from a pushed page.
            if (_ResultGroupsListView != null && !_ResultGroupsListView.IsVisible) // check view state isn't search list view (to keep search list after toggling between views)
            {
                ChangeVisibleView(VisibleView.TipsView);
            }
        }

        /// <summary>
        /// Replaces the whole list; AddStudentGroups sees an empty collection, so its cleanup of
        /// the earlier last entry is skipped.
        /// </summary>
        private void SetStudentGroups(IEnumerable<SchemaStudentGroup> studentGroups, bool hasMore)
        {
            _StudentGroupCollection.Clear();

            AddStudentGroups(studentGroups, hasMore);
        }

        private void AddStudentGroups(IEnumerable<SchemaStudentGroup> studentGroups, bool hasMore)
        {
            // The count before appending marks where the old last entry sits, so it can still be
            // found after the new groups are added behind it.
            var previousCount = _StudentGroupCollection.Count;

            if (studentGroups != null)
            {
                foreach (var group in studentGroups)
                {
                    // Subgroups are left out of the result list.
                    if (!group.IsSubGroup)
                    {
                        _StudentGroupCollection.Add(group);
                    }
                }
            }

            // remove special entries
            if (previousCount > 0)
            {
                // If the entry that was last before appending is a
                // SchemaStudentGroupInternSpecial, it is removed, so an earlier footer or spinner
                // does not stay between two pages of groups.
                if (_StudentGroupCollection.ElementAt(previousCount - 1) is SchemaStudentGroupInternSpecial)
                {
                    _StudentGroupCollection.RemoveAt(previousCount - 1);
                }
            }

            // add new special entries/footers
            if (hasMore)
            {
                // A "load more" footer goes at the end only when the server reports more results.
                // The infinite-scroll check relies on it being there.
                _StudentGroupCollection.Add(new SchemaStudentGroupLoadMore());
            }

            _HasMore = hasMore;
        }

        async Task PerformSearchAsync(string searchTerm)
        {
            _CurrentSearchTerm = searchTerm;
            // Bumping the generation makes any load-more still in flight throw away its result
            // instead of appending to this new search.
            _SearchGeneration++;
            ChangeVisibleView(VisibleView.LoadingView);

            Exception fault = null;

            try
            {
                _StudentGroupCollection.Clear();

                _LoadedPages = 0;
                // The first page is always requested at offset 0. Setting _LoadedPages to 1
                // afterwards makes the next load-more ask for offset 20.
                var collection = await Controller.SearchStudentGroups(searchTerm, _LoadedPages, PageSize);
                _LoadedPages = 1;

                if (collection != null)
                {
                    SetStudentGroups(collection.StudentGroups, collection.HasMore);
                }

                // update list view visibility
                if (collection != null && collection.StudentGroups.Count > 0)
                {
                    ChangeVisibleView(VisibleView.ResultListView);
                }
                else
                {
                    ChangeVisibleView(VisibleView.NoResultView);
                }
            }
            catch (Exception e)
            {
                // The exception is kept and handled after the try block, so every failure goes
                // through the same handling below.
                fault = e; 
            }

            if (fault != null)
            {
                var message = SchemaResources.Message_GroupsSearchError;
                var invalidTokenFault = false;
                if (fault is HttpClientException)
                {
                    // A 401 response shows the login view instead of the error text.
                    if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized) //The status code when the token is outdated
                    {
                        invalidTokenFault = true;
                    }
                    // For any HttpClientException, the out parameter replaces the default
                    // search-error message with whatever this helper returns.
                    HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out message);
                }
                HttpUtil.HandleExceptionAfterHttpRequest(fault);
                if (invalidTokenFault)
                {
                    ChangeVisibleView(VisibleView.ErrorLogInView);
                }
                else
                {
                    _ErrorViewLabel.Text = message;
                    ChangeVisibleView(VisibleView.ErrorView);
                }
            }
        }

        async void LoadMoreStudentGroupsAsync()
        {
            // Ignore, if we are curently loading
            if (_LoadingMore)
            {
                return;
            }

            // Set before any await, so further scroll or tap triggers return early until this load
            // ends.
            _LoadingMore = true;

            // show spinner
            var previousCount = _StudentGroupCollection.Count;
            _StudentGroupCollection.Add(new SchemaStudentGroupLoadingMore());

            // remove load more entry from collection
            _StudentGroupCollection.RemoveAt(previousCount - 1);

            var generation = _SearchGeneration;

            try
            {
                // Example: after two loaded pages, the offset is 2 × 20 = 40.
                var offset = _LoadedPages * PageSize;
                var collection = await Controller.SearchStudentGroups(_CurrentSearchTerm, offset, PageSize);
                // A newer search has replaced the list, so this page is dropped and _LoadedPages
                // is left as the new search set it.
                if (generation != _SearchGeneration)
                {
                    _LoadingMore = false;
                    return;
                }
                _LoadedPages += 1;
                // AddStudentGroups removes the spinner, because it was the last entry before the
                // new groups were appended.
                AddStudentGroups(collection.StudentGroups, collection.HasMore);
                _LoadingMore = false;
            }
            catch (Exception e)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(e);

                if (generation != _SearchGeneration)
                {
                    _LoadingMore = false;
                    return;
                }

                // show load more failed entry instead of spinner
                previousCount = _StudentGroupCollection.Count;
                // The failure entry goes in just before the spinner, which moves to index
                // previousCount and is then removed. Example: count 21 with the spinner at 20; the
                // failure row goes to 20, the spinner moves to 21, and index 21 is removed.
                _StudentGroupCollection.Insert(previousCount - 1, new SchemaStudentGroupLoadMoreFailed());

                // remove loading spinner from collection
                _StudentGroupCollection.RemoveAt(previousCount);

                _LoadingMore = false;
            }
        }

        // Workaround to bind the searchbar's command inside the viewmodel
        class SearchBarViewModel
        {
            /// <summary>
            /// The page's search bar can bind to this command through its binding context.
            /// </summary>
            public System.Windows.Input.ICommand SearchCommand { get; protected set; }

            internal SearchBarViewModel(Action searchAction)
            {
                this.SearchCommand = new Command(searchAction);
            }
        }

        private enum VisibleView
        {
            None = 0, TipsView, LoadingView, ErrorView, ErrorLogInView, NoResultView, ResultListView
        }
    }
}
