/*
 * Shows the closed course evaluations in a collection the caller passes in, and supports
 * pull-to-refresh and retry after an error. LoadAsync fetches evaluations through
 * CourseEvaluationController and refills that same collection with the ones not opened, newest
 * close date first. It then calls ChangeVisibleView to show one layout and hide the rest. Tapping
 * a row fetches the evaluation config and pushes a detail page. The _IsLoading flag drops
 * overlapping loads, and finally blocks reset IsRefreshing and end the refresh spinner even when a
 * load fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using PriroBex.Core.Http;

namespace PriroBex.Core.Presentation
{
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class CourseEvaluationClosedEvaluationsPage : DetailPageBase
    {
        /// <summary>
        /// Set and cleared by LoadAsync, so a call that arrives while another load is running
        /// returns at once instead of fetching again.
        /// </summary>
        private bool _IsLoading = false;

        /// <summary>
        /// Same object the caller passed in and the list's ItemsSource, so the caller sees every
        /// change. It is cleared and refilled in place, never replaced.
        /// </summary>
        private readonly ObservableCollection<CourseEvaluationViewModel> _ClosedCourseEvaluations;

        private bool _isRefreshing;

        public CourseEvaluationClosedEvaluationsPage(ObservableCollection<CourseEvaluationViewModel> closedCourseEvaluations) : base(true)
        {
            InitializeComponent();
            ChangeVisibleView(VisibleView.LoadingView);

            _ClosedCourseEvaluations = closedCourseEvaluations;
            _ListView.ItemsSource = _ClosedCourseEvaluations;

            // The selection is cleared after the push so the same row can be tapped again.
            // Clearing it raises ItemSelected with a null item, which the guard below ignores.
            _ListView.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null || !(e.SelectedItem is CourseEvaluationViewModel))
                {
                    return;
                }
                var viewModel = (CourseEvaluationViewModel) e.SelectedItem;
                // The config is fetched again on every tap, before the detail page is pushed.
                var evaluationConfig = await ServiceFactory.Instance.ConfigService
                                                    .GetCourseEvaluationConfigAsync();
                await Navigation.PushAsync(new CourseEvaluationDetailPage(viewModel, evaluationConfig));
                _ListView.SelectedItem = null;
            };

            // Pull-to-refresh runs RefreshCommand, which loads with LoadAsync's default reset of
            // true.
            _ListView.RefreshCommand = RefreshCommand;
            _ListView.IsPullToRefreshEnabled = true;
            _ListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing", BindingMode.OneWay);

            if (Device.RuntimePlatform == Device.Android)
            {
                _ListView.BackgroundColor = Color.White;
            }

            // The error view's retry button goes through RetryAsync, which shows the loading view
            // before loading again.
            _ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;

            // The first view depends only on the supplied collection, and no load starts here. A
            // null or empty collection shows the no-result view until the user refreshes.
            if (closedCourseEvaluations != null && closedCourseEvaluations.Any())
            {
                ChangeVisibleView(VisibleView.ResultView);
            }
            else
            {
                ChangeVisibleView(VisibleView.NoResultView);
            }
        }

        /// <summary>
        /// Each layout is visible only when it matches the argument, so passing None would hide all
        /// five.
        /// </summary>
        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = (visibleView == VisibleView.LoadingView);
            _ErrorViewLayout.IsVisible = (visibleView == VisibleView.ErrorView);
            _ErrorLogInViewLayout.IsVisible = (visibleView == VisibleView.ErrorLogInView);
            _NoResultViewLayout.IsVisible = (visibleView == VisibleView.NoResultView);
            _ResultViewLayout.IsVisible = (visibleView == VisibleView.ResultView);
        }

        private void UpdateViewWithCourseEvaluations(List<CourseEvaluationViewModel> courseEvaluations)
        {
            // Clearing the existing collection keeps the list view bound to it. With a null list,
            // AddCourseEvaluations adds nothing and the collection stays empty.
            _ClosedCourseEvaluations.Clear();
            AddCourseEvaluations(courseEvaluations);
        }

        private void AddCourseEvaluations(IEnumerable<CourseEvaluationViewModel> courseEvaluations)
        {
            if (courseEvaluations != null)
            {
                // Only evaluations whose Opened flag is false are kept. They are sorted by
                // nullable close date, descending, so dates sorting 12, 5 and null come out as 12,
                // 5, then null last.
                foreach (var courseEvaluation in courseEvaluations.Where(ce => !ce.Opened).OrderByDescending(ce => ce.SurveyCloseDayDate))
                {
                    _ClosedCourseEvaluations.Add(courseEvaluation);
                }
            }
        }

        private async Task RetryAsync()
        {
            ChangeVisibleView(VisibleView.LoadingView);
            await LoadAsync();
        }

        /// <summary>
        /// Unlike pull-to-refresh and retry, reset defaults to false here and is passed on to the
        /// controller.
        /// </summary>
        public async Task ReloadAsync(bool reset = false)
        {
            ChangeVisibleView(VisibleView.LoadingView);
            IsRefreshing = true;
            try
            {
                await LoadAsync(reset);
            }
            finally
            {
                IsRefreshing = false;
                _ListView.EndRefresh();
            }
        }

        private async Task LoadAsync(bool reset = true)
        {
            // A call that loses this check returns at once, and its caller's finally still clears
            // IsRefreshing and ends the refresh while the first load keeps running.
            if (_IsLoading)
            {
                return;
            }
            try
            {
                _IsLoading = true;

                // Each catch only records the fault, so every failure goes through the one
                // error-display path below.
                Exception fault = null;
                try
                {
                    var courseEvaluations = await CourseEvaluationController.GetCourseEvaluationsAsync(reset);

                    UpdateViewWithCourseEvaluations(courseEvaluations);
                    if (_ClosedCourseEvaluations.Any())
                    {
                        ChangeVisibleView(VisibleView.ResultView);
                    }
                    else
                    {
                        ChangeVisibleView(VisibleView.NoResultView);
                    }
                }
                catch (HttpClientException ex)
                {
                    fault = ex;
                }
                catch (FailedToGetLocationException ex)
                {
                    fault = ex;
                }
                catch (Exception ex)
                {
                    // Only unexpected exception types are logged here. All three kinds still reach
                    // HandleExceptionAfterHttpRequest below.
                    ServiceFactory.Instance.LogService.WLog(ex.Message, ex, Dependencies.LogTag.GENERAL);
                    fault = ex;
                }

                if (fault != null)
                {
                    var unauthorized = false;
                    // Other exception types keep this generic message. For an HttpClientException,
                    // the out parameter of HandleAppProxyHttpClientException overwrites it.
                    var errorMessage = PriroBexResources.Error_Unknown;
                    if (fault is HttpClientException)
                    {
                        unauthorized = (fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized;
                        HttpUtil.HandleAppProxyHttpClientException((fault as HttpClientException), out errorMessage);
                    }

                    HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning);

                    // A 401 shows the log-in error view. Any other fault shows its message in the
                    // general error view.
                    if (unauthorized)
                    {
                        ChangeVisibleView(VisibleView.ErrorLogInView);
                    }
                    else
                    {
                        _ErrorViewLayout.ErrorLabel.Text = errorMessage;
                        ChangeVisibleView(VisibleView.ErrorView);
                    }
                }
            }
            finally
            {
                _IsLoading = false;
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                // Only stores the value. Nothing in this class raises a change notification.
                if (_isRefreshing != value)
                {
                    _isRefreshing = value;
                }
            }
        }

        private Command _refreshCommand;

        public Command RefreshCommand
        {
            // Created on first access and reused after that.
            get { return _refreshCommand ?? (_refreshCommand = new Command(RefreshAsync)); }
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
                _ListView.EndRefresh();
            }
        }


        private enum VisibleView
        {
            None,
            LoadingView,
            ErrorView,
            ErrorLogInView,
            NoResultView,
            ResultView
        }
    }
}
