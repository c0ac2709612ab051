/*
 * Loads a student's course results and shows exactly one of several layouts: loading, error, login
 * error, no results, not-found info, or results. Each time the page appears it reloads only if the
 * study-results preferences hash differs from the one saved after the last load. A successful load
 * fills the latest-exams list and two course sections, uncompleted and completed. Each section
 * shows its first three courses in CourseDateComparer order, plus a button that swaps in the full
 * list. _IsLoading keeps LoadAsync from running twice at once when both OnAppearing and the retry
 * button trigger it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    public partial class StudyResultsPage : DetailPageBase
    {
        private ToolbarItem _SettingsToolbarItem;
        /// <summary>
        /// Set at the start of LoadAsync and cleared in its finally block, even if an exception
        /// escapes. A call made while a load is still awaiting returns at once instead of starting
        /// a second load.
        /// </summary>
        private bool _IsLoading;
        /// <summary>
        /// Null until the first load on appearing; then it holds the preferences hash, using 0 when
        /// preferences are null. Comparing against it lets OnAppearing skip reloading when the
        /// settings have not changed.
        /// </summary>
        private int? _LatestPreferencesHashCode;

        public StudyResultsPage() : base(true)
        {
            InitializeComponent();
            _SettingsToolbarItem = new ToolbarItem(PriroBexResources.Label_Settings, "ic_settings_white.png",
                PushStudyResultsSettingsPageAsync);
            ToolbarItems.Add(_SettingsToolbarItem);
            // The retry button on the error layout reruns the load through RetryAsync, which
            // ignores the preferences check.
            _ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;
            // Shows the loading layout first so that no empty or error layout flashes before the
            // first load finishes.
            ChangeVisibleView(VisibleView.LoadingView);
        }

        /// <summary>
        /// Declared async void because the toolbar item takes a plain callback; nothing awaits the
        /// returned navigation.
        /// </summary>
        private async void PushStudyResultsSettingsPageAsync()
        {
            await Navigation.PushModalAsync(new EvdevanNavPage(new StudyResultsSettingsPage(true)));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Load if settingsHashCode have changed
            LoadIfPreferencesHaveChangedAsync().Forget();
            //Notifications
            LoadNotificationsAsync().Forget();
        }

        #region NotifsLayout
        public override StackLayout NotifsLayout
        {
            get { return _NotifsLayout; }
        }
        #endregion

        private enum VisibleView
        {
            None,
            LoadingView,
            ErrorView,
            ErrorLogInView,
            NoResultView,
            NoResultInLadokInfoView,
            ResultView
        }

        /// <summary>
        /// Each layout's visibility is set from a single comparison, so at most one layout is
        /// visible; None hides them all.
        /// </summary>
        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
            _NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
            _NoResultInLadokInfoViewLayout.IsVisible = visibleView == VisibleView.NoResultInLadokInfoView;
            _ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView;
        }

        private void UpdateViewWithResult(GetStudentCoursesResult result)
        {
            // All five lists are cleared first, so a reload never keeps rows from an earlier
            // result. A result with no courses leaves every list empty.
            var latestGradesListView = _LatestGradesListViewLayout.Children;
            latestGradesListView.Clear();
            _AllUncompletedCoursesListViewLayout.Children.Clear();
            _TopUncompletedCoursesListViewLayout.Children.Clear();
            _AllCompletedCoursesListViewLayout.Children.Clear();
            _TopCompletedCoursesListViewLayout.Children.Clear();
            if (result != null && result.StudentCourses != null && result.StudentCourses.Any())
            {
                var studentCourses = result.StudentCourses;

                // Completed courses are grouped by level code, and each group's CoursePoints are
                // summed with invariant-culture parsing, so "7.5" reads as 7.5 whatever the device
                // locale. A points value that is not a number makes double.Parse throw, and
                // LoadAsync's general catch then shows the error layout.
                var orderedLevels = studentCourses
                    .Where(c => c.ResultStatus == StudentCourseResultStatus.Completed)
                    .Select(c => new
                    {
                        Level = c.CourseLevel?.LevelCode,
                        LevelName = c.CourseLevel?.LevelNameSv,
                        Course = c
                    })
                    .GroupBy(o => o.Level)
                    .Select(g => new
                    {
                        g.Key,
                        LevelName = g.FirstOrDefault()?.LevelName,
                        Courses = g.Select(o => o.Course).ToList(),
                        TotalPoints = g.Select(o => o.Course).Sum(c => double.Parse(c.CoursePoints, NumberStyles.Float, CultureInfo.InvariantCulture))
                    }).ToList();

                // Exams from all courses are sorted newest first by comparing their DateString
                // text. This order is chronological only while the strings sort as text, as a
                // fixed-width year-first format does.
                var orderedExams = studentCourses.Where(c => c.Exams != null).SelectMany(c => c.Exams)
                    .OrderByDescending(e => e.DateString).ToList();

                var preferences =
                    ServiceFactory.Instance.StudentServicesService.GetStudyResultsPreferences();

                // The number of rows comes from the preferences, or 5 when none are saved. For
                // example, with 3 exams and a preference of 5, three rows are added.
                orderedExams.Take(Math.Min(preferences?.NumberOfLatestExamResults ?? 5, orderedExams.Count)).ForEach(
                    exam =>
                    {
                        latestGradesListView.Add(new ExamResultView(exam));
                    });

                // Courses are split by ResultStatus; a course with any other status appears in
                // neither section.
                var orderedCoursesUncompleted = studentCourses.Where(c => c.ResultStatus == StudentCourseResultStatus.Uncompleted).OrderBy(c => c, new CourseDateComparer()).ToList();
                var orderedCoursesCompleted = studentCourses.Where(c => c.ResultStatus == StudentCourseResultStatus.Completed).OrderBy(c => c, new CourseDateComparer()).ToList();

                UpdateViewsWithCourses(orderedCoursesUncompleted, _AllUncompletedCoursesListViewLayout, _TopUncompletedCoursesListViewLayout, _AllUncompletedCoursesLoadingViewLayout, OnMoreUncompletedCoursesButtonClicked, 3);
                UpdateViewsWithCourses(orderedCoursesCompleted, _AllCompletedCoursesListViewLayout, _TopCompletedCoursesListViewLayout, _AllCompletedCoursesLoadingViewLayout, OnMoreCompletedCoursesButtonClicked, 3);

            }
        }

        /// <summary>
        /// Adds up to topCoursesToShow rows, then shows the short list and hides the full list and
        /// its spinner. This resets a section that an earlier "show all" had expanded. With 5
        /// courses and a limit of 3, three rows and a button are added; with exactly 3, no button
        /// appears.
        /// </summary>
        private void UpdateViewsWithCourses(List<StudentCourse> orderedCourses, StackLayout allCoursesListViewLayout, StackLayout topCoursesListViewLayout, CommonLoadingView allCoursesLoadingViewLayout, EventHandler buttonClicked, int topCoursesToShow)
        {
            var topCoursesListView = topCoursesListViewLayout.Children;
            orderedCourses.Take(Math.Min(topCoursesToShow, orderedCourses.Count)).ForEach(c =>
            {
                topCoursesListView.Add(new StudyResultView(c));
            });
            topCoursesListViewLayout.IsVisible = true;
            allCoursesLoadingViewLayout.IsVisible = false;
            allCoursesListViewLayout.IsVisible = false;

            if (orderedCourses.Count > topCoursesToShow)
            {
                // The button carries the complete ordered list, so its click handler can build the
                // full list without the result.
                var showFullListButton = new LoadMoreButton
                {
                    Text = CourseResources.Action_ShowAllCourses,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    OrderedCourses = orderedCourses
                };

                // Vertical padding is 25 on Android and 12 on iOS and Windows Phone.
                int paddingMoreButton = Device.OnPlatform(12, 25, 12);
                topCoursesListView.Add(new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(16, paddingMoreButton, 32, paddingMoreButton),
                    Children = { showFullListButton }
                });
                // The button sits inside a wrapping StackLayout, which is its Parent.
                // OnMoreButtonClicked removes that wrapper from the short list.
                showFullListButton.Clicked += buttonClicked;
            }
        }

        /// <summary>
        /// Each handler only binds the layouts of its own section and passes them to
        /// OnMoreButtonClicked.
        /// </summary>
        private async void OnMoreUncompletedCoursesButtonClicked(object sender, EventArgs e)
        {
            LoadMoreButton button = (LoadMoreButton)sender;
            await OnMoreButtonClicked(button, _AllUncompletedCoursesListViewLayout, _TopUncompletedCoursesListViewLayout, _AllUncompletedCoursesLoadingViewLayout);
        }

        private async void OnMoreCompletedCoursesButtonClicked(object sender, EventArgs e)
        {
            LoadMoreButton button = (LoadMoreButton)sender;
            await OnMoreButtonClicked(button, _AllCompletedCoursesListViewLayout, _TopCompletedCoursesListViewLayout, _AllCompletedCoursesLoadingViewLayout);
        }

        /// <summary>
        /// Disabling the button first blocks a second click while rows are being added. The short
        /// list stays visible under the spinner until the full list is complete, and then the two
        /// lists are swapped.
        /// </summary>
        private async Task OnMoreButtonClicked(LoadMoreButton button, StackLayout allCoursesListViewLayout, StackLayout topCoursesListViewLayout, CommonLoadingView allCoursesLoadingViewLayout)
        {
            var allCoursesListView = allCoursesListViewLayout.Children;
            var topCoursesListView = topCoursesListViewLayout.Children;
            var orderedCourses = button.OrderedCourses;
            button.IsEnabled = false;
            topCoursesListView.Remove(button.Parent as StackLayout);
            allCoursesLoadingViewLayout.IsVisible = true;
            allCoursesListView.Clear();
            await AddCourses(orderedCourses, allCoursesListView);
            topCoursesListViewLayout.IsVisible = false;
            allCoursesLoadingViewLayout.IsVisible = false;
            allCoursesListViewLayout.IsVisible = true;
        }

        /// <summary>
        /// The 20 ms delay after each row returns control to the UI loop, so the spinner keeps
        /// animating while the full list grows. For 50 courses this takes at least about one
        /// second.
        /// </summary>
        private async Task AddCourses(List<StudentCourse> orderedCourses, IList<View> allCoursesListView)
        {
            foreach (var course in orderedCourses)
            {
                allCoursesListView.Add(new StudyResultView(course));
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Sorts newest first. Courses without their own DateString come before those with one.
        /// Among those without, a completed course uses its latest exam date; courses with such a
        /// date come before courses with none.
        /// </summary>
        private class CourseDateComparer : IComparer<StudentCourse>
        {
            public int Compare(StudentCourse x, StudentCourse y)
            {
                // The fallback date is taken only for completed courses. An uncompleted course
                // without a DateString therefore gets null here and sorts after dated ones in its
                // group.
                var dateX = x.DateString ?? (x.ResultStatus == StudentCourseResultStatus.Completed
                                ? x.Exams?.Select(e => e.DateString).OrderByDescending(d => d).FirstOrDefault()
                                : null);
                var dateY = y.DateString ?? (y.ResultStatus == StudentCourseResultStatus.Completed
                                ? y.Exams?.Select(e => e.DateString).OrderByDescending(d => d).FirstOrDefault()
                                : null);
                if (x.DateString == null)
                {
                    if (y.DateString != null)
                    {
                        // For example, x without a DateString and y with "2020-01-10" gives -1, so
                        // x comes first.
                        return -1;
                    }
                    if (dateX == null)
                    {
                        if (dateY == null)
                        {
                            return 0;
                        }
                        return 1;
                    }
                    if (dateY == null)
                    {
                        return -1;
                    }
                    // Negating the comparison gives descending order, so "2021-03-01" comes before
                    // "2020-11-15".
                    return -string.Compare(dateX, dateY);
                }
                if (y.DateString == null)
                {
                    return 1;
                }
                return -string.Compare(x.DateString, y.DateString);
            }
        }

        private async Task RetryAsync()
        {
            await LoadAsync();
        }

        /// <summary>
        /// The hash is saved after LoadAsync returns, even if the load showed an error or returned
        /// early because another load was running. A later appearing then does not reload unless
        /// the preferences change; the retry button still can.
        /// </summary>
        private async Task LoadIfPreferencesHaveChangedAsync()
        {
            var preferences = await ServiceFactory.Instance.StudentServicesService.GetStudyResultsPreferencesAsync();
            // Null preferences count as hash 0, so the comparison matches the value saved at the
            // end of this method.
            if (!_LatestPreferencesHashCode.HasValue ||
                _LatestPreferencesHashCode.Value != (preferences?.GetHashCode() ?? 0))
            {
                await LoadAsync();
                _LatestPreferencesHashCode = preferences?.GetHashCode() ?? 0;
            }
        }

        private async Task LoadAsync()
        {
            if (_IsLoading)
            {
                return;
            }
            try
            {
                _IsLoading = true;
                ChangeVisibleView(VisibleView.LoadingView);
                //Load result
                Exception fault = null;
                try
                {
                    // The courses may come from local storage or a download.
                    var result =
                        await ServiceFactory.Instance.StudentServicesService.GetCoursesFromDbOrDownloadAsync();
                    // The lists are filled before the result code is checked, but only the results
                    // layout shows them. A null result passes through UpdateViewWithResult and
                    // then throws at ResultCode, which lands in the general catch.
                    UpdateViewWithResult(result);
                    if (result.ResultCode == GetStudentCoursesResultCode.ErrorStudentDoesNotExistInLadok)
                    {
                        ChangeVisibleView(VisibleView.NoResultInLadokInfoView);
                    }
                    else if (result.ResultCode != GetStudentCoursesResultCode.Success)
                    {
                        var message = CourseResources.Message_GenericError;
                        // Only the two person-identifier codes get their own message; every other
                        // failure code keeps the generic one.
                        switch (result.ResultCode)
                        {
                            case GetStudentCoursesResultCode.ErrorNoPersidSaved:
                            case GetStudentCoursesResultCode.ErrorMultiplePersidSaved:
                                message = CourseResources.Error_ErrorFindingPersonInLadok;
                                break;
                        }
                        _ErrorViewLayout.ErrorLabel.Text = message;
                        ChangeVisibleView(VisibleView.ErrorView);
                    }
                    else
                    {
                        if (result != null && result.StudentCourses != null && result.StudentCourses.Any())
                        {
                            ChangeVisibleView(VisibleView.ResultView);
                        }
                        else
                        {
                            // downloaded successfully, but no grades :(
                            ChangeVisibleView(VisibleView.NoResultView);
                        }
                    }
                }
                catch (HttpClientException e)
                {
                    // HTTP client failures are not logged here; HttpUtil handles them after the
                    // try block.
                    fault = e;
                }
                catch (Exception e)
                {
                    // Any other exception is logged before it is turned into the error layout.
                    ServiceFactory.Instance.LogService.WLog(e.Message, e, LogTag.GENERAL);
                    fault = e;
                }
                //Error results
                if (fault != null)
                {
                    var requiresLogin = false;
#pragma warning disable IDE0019 // Use pattern matching
                    // The warning is disabled because the branch below uses is and as casts
                    // instead of pattern matching.
                    var message = CourseResources.Message_GenericError;
                    if (fault is HttpClientException)
                    {
                        if ((fault as HttpClientException).Cause ==
                            HttpClientExceptionCauses.Error_401_Unauthorized)
                        {
                            requiresLogin = true;
                        }
                        // The out parameter replaces the generic message with one chosen for this
                        // HTTP failure.
                        HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out message);
                    }

                    // Called for every fault, both HTTP and general, after the message has been
                    // chosen.
                    HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning);
                    if (requiresLogin)
                    {
                        // A 401 cause shows the login layout, and the chosen message is not
                        // displayed.
                        ChangeVisibleView(VisibleView.ErrorLogInView);
                    }
                    else
                    {
                        _ErrorViewLayout.ErrorLabel.Text = message;
                        ChangeVisibleView(VisibleView.ErrorView);
                    }
#pragma warning restore IDE0019 // Use pattern matching
                }
            }
            finally
            {
                // Clearing the flag in finally lets the retry button or a later appearing load
                // again after any failure.
                _IsLoading = false;
            }
        }
    }
}
