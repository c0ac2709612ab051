/*
 * Shows the user's course evaluations, split into opened and closed ones, together with disclaimer
 * texts and a loading, error or log-in state. On first appearance OnAppearing starts LoadAsync,
 * which fetches the evaluations and the config, refills both collections through
 * UpdateViewWithCourseEvaluations and then switches the visible layout. Pull-to-refresh, the error
 * view's retry button and ReloadAsync all go through LoadAsync as well. The _IsLoading flag makes
 * overlapping loads return early, and _IsLoaded stops later appearances from reloading. Closed
 * evaluations are not listed here; their collection is handed to a separate page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation {
    public partial class CourseEvaluationPage : DetailPageBase
    {
        /// <summary>
        /// ChangeVisibleView shows at most one of these layouts; None hides all of them.
        /// </summary>
        private enum VisibleView
        {
            None,
            LoadingView,
            ErrorView,
            ErrorLogInView,
            ResultView
        }

        /// <summary>
        /// True while LoadAsync is running; a second call that starts during that time returns
        /// without doing anything.
        /// </summary>
        private bool _IsLoading;
        /// <summary>
        /// Set only after a successful update, so a failed first load is tried again the next time
        /// the page appears.
        /// </summary>
        private bool _IsLoaded;

        private readonly ObservableCollection<CourseEvaluationViewModel> _OpenedCourseEvaluations;
        /// <summary>
        /// Filled on every load but never bound here; it is only passed to the closed-evaluations
        /// page.
        /// </summary>
        private readonly ObservableCollection<CourseEvaluationViewModel> _ClosedCourseEvaluations;

        public CourseEvaluationPage() : base(true)
        {
            InitializeComponent();

            this.ChangeVisibleView(VisibleView.LoadingView);

            _OpenedCourseEvaluations = new ObservableCollection<CourseEvaluationViewModel>();
            _OpenedListView.ItemsSource = _OpenedCourseEvaluations;
            _OpenedListView.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem below raises ItemSelected again with null, and this guard
                // ignores that second event.
                if (e.SelectedItem == null || !(e.SelectedItem is CourseEvaluationViewModel)) return;
                CourseEvaluationViewModel viewModel = (CourseEvaluationViewModel) e.SelectedItem;

                CourseEvaluationConfig config = await ServiceFactory.Instance.ConfigService.GetCourseEvaluationConfigAsync();

                await Navigation.PushAsync(new CourseEvaluationDetailPage(viewModel, config));

                // Resetting the selection lets the user tap the same row again after returning.
                _OpenedListView.SelectedItem = null;
            };
            _OpenedListView.RefreshCommand = RefreshCommand;
            _OpenedListView.IsPullToRefreshEnabled = true;
            _OpenedListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing", BindingMode.OneWay);

            if (Device.RuntimePlatform == Device.Android)
            {
                _OpenedListView.BackgroundColor = Color.White;
            }

            _ClosedCourseEvaluations = new ObservableCollection<CourseEvaluationViewModel>();

            _ErrorViewLayout.RetryButtonClickedAsync = this.RetryAsync;

            AddShowFullDisclaimerButton();
            AddToClosedEvaluationsButton();

            // The constructor ends on the empty result view; OnAppearing switches back to the
            // loading view while nothing has been loaded yet.
            this.ChangeVisibleView(VisibleView.ResultView);
        }

        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;

            _ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_IsLoaded)
            {
                this.ChangeVisibleView(VisibleView.LoadingView);

                // Fire-and-forget, so OnAppearing returns without waiting for the network.
                LoadAsync(reset: true).Forget();
            }

            // Notifications are reloaded on every appearance, not just the first.
            LoadNotificationsAsync().Forget();
        }

        public override StackLayout NotifsLayout => _NotifsLayout;

        private void UpdateViewWithCourseEvaluations(List<CourseEvaluationViewModel> courseEvaluations, CourseEvaluationConfig courseEvaluationConfig)
        {
            // Both lists are cleared before refilling, so each load replaces the earlier data
            // instead of adding to it.
            _OpenedCourseEvaluations.Clear();
            _ClosedCourseEvaluations.Clear();

            // A null result is treated as an empty list, so both collections end up empty and the
            // "no opened evaluations" layout is shown.
            AddCourseEvaluations(courseEvaluations ?? new List<CourseEvaluationViewModel>());

            _ShortDisclaimer.Text = LocUtil.LocaleString(courseEvaluationConfig.ShortGeneralDisclaimerSv, courseEvaluationConfig.ShortGeneralDisclaimerEn);
            _FullDisclaimer.Text = LocUtil.LocaleString(courseEvaluationConfig.GeneralDisclaimerSv, courseEvaluationConfig.GeneralDisclaimerEn);
            _VfuDisclaimer.Text = LocUtil.LocaleString(courseEvaluationConfig.VfuDisclaimerSv, courseEvaluationConfig.VfuDisclaimerEn);

            // Any on a null list yields a null bool?, and comparing with true makes that false.
            // The VFU disclaimer appears only when at least one opened evaluation has Vfu set.
            _VfuDisclaimer.IsVisible = courseEvaluations?.Any(ce => ce.Opened && ce.Vfu) == true;

            _IsLoaded = true;
        }

        private void AddCourseEvaluations(IEnumerable<CourseEvaluationViewModel> courseEvaluations)
        {
            // Opened evaluations are sorted by ascending close date, so one closing on the 3rd
            // comes before one closing on the 10th.
            foreach (CourseEvaluationViewModel courseEvaluation in courseEvaluations.Where(ce => ce.Opened).OrderBy(ce => ce.SurveyCloseDayDate))
            {
                _OpenedCourseEvaluations.Add(courseEvaluation);
            }

            // Checked before closed items are added, so it reflects opened evaluations only.
            bool noOpenedCourseEvaluations = !_OpenedCourseEvaluations.Any();
            _NoOpenedEvaluationsViewLayout.IsVisible = noOpenedCourseEvaluations;

            // Closed evaluations are sorted by descending close date, so the most recently closed
            // comes first.
            foreach (CourseEvaluationViewModel courseEvaluation in courseEvaluations.Where(ce => !ce.Opened).OrderByDescending(ce => ce.SurveyCloseDayDate))
            {
                _ClosedCourseEvaluations.Add(courseEvaluation);
            }
        }

        private void AddShowFullDisclaimerButton()
        {
            // A synchronous config read fills the disclaimers before any load finishes;
            // UpdateViewWithCourseEvaluations later overwrites them with the async config.
            CourseEvaluationConfig courseEvaluationConfig = ServiceFactory.Instance.ConfigService.GetCourseEvaluationConfig();

            _ShortDisclaimer.Text = LocUtil.LocaleString(courseEvaluationConfig.ShortGeneralDisclaimerSv, courseEvaluationConfig.ShortGeneralDisclaimerEn);
            _FullDisclaimer.Text = LocUtil.LocaleString(courseEvaluationConfig.GeneralDisclaimerSv, courseEvaluationConfig.GeneralDisclaimerEn);

            Button showFullDisclaimerButton = UiUtil.CreateMediumButton(PriroBexResources.Action_ReadMore);
            showFullDisclaimerButton.HorizontalOptions = LayoutOptions.End;
            showFullDisclaimerButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            showFullDisclaimerButton.Clicked += (sender, e) =>
            {
                showFullDisclaimerButton.IsEnabled = false;

                // Hiding the wrapper also hides this button, because the button is a child of that
                // wrapper; the full text stays open until the page is rebuilt.
                _ShortDisclaimerWrapper.IsVisible = false;
                _FullDisclaimer.IsVisible = true;

                showFullDisclaimerButton.IsEnabled = true;
            };
            _ShortDisclaimerWrapper.Children.Add(showFullDisclaimerButton);
        }

        private void AddToClosedEvaluationsButton()
        {
            Button toClosedEvaluationsButton = UiUtil.CreateMediumButton(CourseEvaluationResources.Action_GoToClosedEvaluations);
            toClosedEvaluationsButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
            toClosedEvaluationsButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            toClosedEvaluationsButton.Clicked += async (sender, e) =>
            {
                // Disabled until the navigation push completes, so repeated taps cannot push the
                // page twice.
                toClosedEvaluationsButton.IsEnabled = false;

                await ShowClosedEvaluationsPageAsync();

                toClosedEvaluationsButton.IsEnabled = true;
            };
            _ToClosedEvaluationsStackLayout.Children.Add(toClosedEvaluationsButton);
        }

        private async Task ShowClosedEvaluationsPageAsync()
        {
            CourseEvaluationClosedEvaluationsPage closedEvaluationsPage = new CourseEvaluationClosedEvaluationsPage(_ClosedCourseEvaluations);
            await Navigation.PushAsync(closedEvaluationsPage);
        }

        private async Task RetryAsync()
        {
            this.ChangeVisibleView(VisibleView.LoadingView);

            await LoadAsync(reset: true);
        }

		/// <summary>
		/// Unlike LoadAsync, reset defaults to false here. It shows the loading view first and
		/// always ends the list's refresh indicator, even if loading throws.
		/// </summary>
		public async Task ReloadAsync(bool reset = false)
		{
			this.ChangeVisibleView(VisibleView.LoadingView);
			IsRefreshing = true;
			try
			{
				await LoadAsync(reset);
			}
			finally
			{
				IsRefreshing = false;
				_OpenedListView.EndRefresh();
			}
		}

		private async Task LoadAsync(bool reset = true)
        {
            // Returns silently while another load is running; callers such as RefreshAsync still
            // end the refresh in their finally blocks.
            if (_IsLoading) return;
            
            try
            {
                _IsLoading = true;

                // Exceptions are kept in fault, so one block after the try decides which view to
                // show for every failure type.
                Exception fault = null;
                try
                {
			        List<CourseEvaluationViewModel> courseEvaluations = await CourseEvaluationController.GetCourseEvaluationsAsync( reset );
			        CourseEvaluationConfig courseEvaluationConfig = await ServiceFactory.Instance.ConfigService.GetCourseEvaluationConfigAsync();

					this.UpdateViewWithCourseEvaluations(courseEvaluations, courseEvaluationConfig);

					this.ChangeVisibleView(VisibleView.ResultView);
                }
                catch (HttpClientException e)
                {
                    fault = e;
                }
                catch (FailedToGetLocationException e)
                {
                    fault = e;
                }
                catch (Exception e)
                {
                    // Only exceptions other than HttpClientException and
                    // FailedToGetLocationException are logged here.
                    ServiceFactory.Instance.LogService.WLog(e.Message, e, LogTag.GENERAL);
                    fault = e;
                }

                if (fault != null)
                {
                    bool unauthorized = false;
                    // The message stays at the generic text unless
                    // HandleAppProxyHttpClientException supplies a more specific one through its
                    // out parameter.
                    string msg = PriroBexResources.Error_Unknown;

                    if (fault is HttpClientException)
                    {
                        // A 401 response leads to the log-in view instead of the generic error
                        // view, and its message is not shown.
                        if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
                        {
                            unauthorized = true;
                        }

                        HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out msg);
                    }

                    // Every caught fault, of any type, is passed on here with Warning severity.
                    HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning);

                    if (unauthorized)
                    {
                        this.ChangeVisibleView(VisibleView.ErrorLogInView);
                    } else
                    {
                        _ErrorViewLayout.ErrorLabel.Text = msg;
                        this.ChangeVisibleView(VisibleView.ErrorView);
                    }
                }
            }
            finally
            {
                // Cleared in finally, so a load that throws during error handling does not block
                // all later loads.
                _IsLoading = false;
            }
        }

		bool _isRefreshing;
		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				if (_isRefreshing == value)
					return;
				_isRefreshing = value;
			}
		}

		Command _refreshCommand;
		public Command RefreshCommand
		{
			get
			{
				// Created on first access and cached, so the list always keeps the same Command
				// instance.
				return _refreshCommand ?? (_refreshCommand = new Command(RefreshAsync));
			}
		}

		/// <summary>
		/// async void because Command takes a plain Action. It calls LoadAsync with its default
		/// reset of true, unlike ReloadAsync.
		/// </summary>
		async void RefreshAsync()
		{
			IsRefreshing = true;
			try
			{
				// Resumes on the captured UI context, so EndRefresh in the finally block runs on
				// the UI thread.
				await LoadAsync().ConfigureAwait(true);
			}
			finally
			{
				IsRefreshing = false;
				_OpenedListView.EndRefresh();
			}
		}
	}
}
