/*
 * Drives the home page, which shows one of three layouts: a loading view, an anonymous view with
 * shortcut buttons, or a logged-in view with a greeting, shortcuts and info sections. LoadAsync is
 * the single entry point for (re)loading; it is called when the page appears, when login status
 * changes and when a config-updated message arrives while logged out. Calls are serialized by a
 * one-slot semaphore, and _IsLoading is true only while that lock is held. The logged-in load
 * starts all service requests before awaiting any of them. It then fills each info section
 * independently, so one failing request hides only its own section. The dismiss handlers read
 * _IsLoading to decide whether they may recompute the info stack's visibility themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using PriroBex.Core.Service;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using System.Globalization;
using Xamarin.Forms;
using PriroBex.Core.Model;
using AlbeNor.Model.API.News;
using PriroBex.Core.Presentation.News;

namespace PriroBex.Core.Presentation
{
	public partial class HomePage : DetailPageBase
	{

		#region Members

		/// <summary>
		/// Ensures only one non-nested flow of executions can occur simultaneously
		/// in the LoadAsync method.
		/// </summary>
		private readonly SemaphoreSlim LoadingLock = new SemaphoreSlim(1);
		/// <summary>
		/// Read by the news and course-evaluation dismiss handlers: while true, they leave the
		/// overall info visibility to the end of LoadLoggedInViewAsync instead of recomputing it.
		/// </summary>
		private bool _IsLoading = false; // Only to be modified when `LoadingLock` is acquired.
		private bool _SubscribedToMessages = false;
		/// <summary>
		/// Time of the last logged-in load that finished without an error. Null forces the loading
		/// view on the next load; it is cleared on logout, on a 401 and on any error.
		/// </summary>
		private DateTime? _LoadLoggedInViewSuccess;

		private enum VisibleView
		{
			None = 0,
			LoadingView = 1,
			LoggedInView = 2,
			AnonyView = 3,
		}

		#endregion


		#region Lifecycle

		/// <summary>
		/// Hide all three layouts until the first LoadAsync decides which one applies.
		/// </summary>
		public HomePage() : base(true)
		{
			InitializeComponent();
			ChangeVisibleView(VisibleView.None);
		}

		private void SubscribeToMessages()
		{
			// The flag keeps repeated OnAppearing calls from registering the same handler twice,
			// and lets OnDisappearing unsubscribe only when a subscription exists.
			if (!_SubscribedToMessages)
			{
				_SubscribedToMessages = true;
				MessagingCenter.Subscribe<MessagingService>(this, PriroBex.Core.Messages.ConfigWasUpdated,
															HandleConfigWasUpdatedMessage);
			}
		}

		private void UnsubscribeFromMessages()
		{
			if (_SubscribedToMessages)
			{
				_SubscribedToMessages = false;
				MessagingCenter.Unsubscribe<MessagingService>(this, PriroBex.Core.Messages.ConfigWasUpdated);
			}
		}

		private void HandleConfigWasUpdatedMessage(MessagingService sender)
		{
			// Compares the new-student flag cached when the anonymous buttons were last built with
			// the current config value.
			var shouldShowNewStudentChange = shouldShowNewStudentFeature != ServiceFactory.Instance.FeatureService.ShouldShowNewStudentFeature;
			// Only the anonymous view depends on this flag, so reload only when logged out and the
			// flag actually changed. Clearing buttonsAdded makes AddAnonShortcutButtons rebuild
			// the grid instead of returning early.
			if (!ServiceFactory.Instance.AuthenticationService.IsLoggedIn() && shouldShowNewStudentChange)
			{
				buttonsAdded = false;
				LoadAsync(false, ServiceFactory.Instance.InitializationService.InitTask).Forget();
			}
		}

		/// <summary>
		/// Exactly one of the three layouts ends up visible; None hides all of them.
		/// </summary>
		private void ChangeVisibleView(VisibleView visibleView)
		{
			_LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
			_AnonyViewLayout.IsVisible = visibleView == VisibleView.AnonyView;
			_LoggedInViewLayout.IsVisible = visibleView == VisibleView.LoggedInView;
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			SubscribeToMessages();
			// Fire-and-forget; the semaphore inside LoadAsync keeps this from overlapping a load
			// started by a message or a login change.
			LoadAsync(false, ServiceFactory.Instance.InitializationService.InitTask).Forget();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			UnsubscribeFromMessages();
		}

		/// <summary>
		/// A second caller waits for the running load to finish and then performs its own full
		/// load; it is not dropped.
		/// </summary>
		private async Task LoadAsync(bool loggedIn = false, Task initTask = null)
		{
			await LoadingLock.WaitAsync();
			try
			{
				_IsLoading = true;

				// The branch is chosen by the current authentication state, not by the loggedIn
				// argument.
				if (ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
				{
					await LoadLoggedInViewAsync(loggedIn, initTask);
				}
				else
				{
					// Clearing the timestamp means a later login shows the loading view instead of
					// stale logged-in content.
					_LoadLoggedInViewSuccess = null;
					LoadViewLogoutView();
				}
			}
			finally
			{
				// The finally block resets the flag and frees the lock even if a load throws, so
				// later loads are not blocked forever.
				_IsLoading = false;
				LoadingLock.Release();
			}
		}

		/// <summary>
		/// Intentionally empty; all view building happens in LoadAsync.
		/// </summary>
		protected override void LoadView()
		{ }

		#endregion


		#region UI methods

		public override void UserLoginStatusDidChange(bool loggedin)
		{
			base.UserLoginStatusDidChange(loggedin);
			LoadAsync(loggedin, ServiceFactory.Instance.InitializationService.InitTask).Forget();
		}

		private void LoadViewLogoutView()
		{
			// Both switches happen in the same synchronous call, ending on the anonymous view once
			// the buttons exist.
			ChangeVisibleView(VisibleView.LoadingView);
			AddAnonShortcutButtons();
			ChangeVisibleView(VisibleView.AnonyView);
		}

		private async Task LoadLoggedInViewAsync(bool loggedIn, Task initTask)
		{
			// Example: a successful load three minutes ago skips this block, so the current
			// content stays on screen during the refresh. A load five or more minutes ago, or none
			// at all, switches to the loading view and hides every info section.
			if (!_LoadLoggedInViewSuccess.HasValue || DateTime.Now.Subtract(_LoadLoggedInViewSuccess.Value).TotalMinutes >= 5)
			{
				// If we recently loaded the logged in view successfully, don't show the loading view again
				// Some behavior on the Home page, due to having its own UI update methods, suffers if we show the loading view again.
				ChangeVisibleView(VisibleView.LoadingView);
				_LoggedInViewNothingToShowLabel.IsVisible = false;
				_LoggedInViewInfoLayout.IsVisible = false;
				_NotifsLayout.IsVisible = false;
				_LoggedInViewMyExamsInfoLayout.IsVisible = false;
				_LoggedInViewSchemaInfoLayout.IsVisible = false;
			    _LoggedInViewCourseEvaluationsLayout.IsVisible = false;
			}

			// Holds the last exception seen; a failure from awaiting whoami replaces one thrown
			// while starting the requests.
			Exception fault = null;
			Task<Whoami> getWhoamiTask = null;
			Task<List<NewsDTO>> getNewsTask = null;
			Task<CourseEvaluations> getCourseEvaluationsTask = null;
			Task<TALNotifications> examNotifsTask = null;
			Task<TALMyEvents> myExamsTask = null;
			Task<List<SchemaCalEvent>> myScheduleTask = null;

			try {
				// Each request is started here before any is awaited, so they run concurrently.
				getWhoamiTask = ServiceFactory.Instance.ConfigService.GetWhoamiAsync();
				getNewsTask = ServiceFactory.Instance.NewsService.GetNewsAsync();
				examNotifsTask = ServiceFactory.Instance.TALService.GetNotificationsAsync();
				getCourseEvaluationsTask = ServiceFactory.Instance.CourseEvaluationService.GetCourseEvaluationsAsync();

				// With an init task, the feature checks run only after init completes, because the
				// flags they read depend on it. The default ContinueWith options run the
				// continuation however init ended. Unwrap turns the nested task into Task<T>, and
				// a disabled feature yields a null result that the sections below ignore.
				if (initTask != null)
				{
					// Can only fetch my exams and my schedule after init has completed.
					myExamsTask = initTask.ContinueWith(async arg => {
						if (ServiceFactory.Instance.FeatureService.IsMyExamsEnabled)
							return await ServiceFactory.Instance.TALService.GetMyExamsAsync();
						return null;
					}).Unwrap();

					myScheduleTask = initTask.ContinueWith(async arg =>{
						if (ServiceFactory.Instance.FeatureService.IsScheduleEnabled
						    && ServiceFactory.Instance.FeatureService.HasBuiltSchema
						    && ServiceFactory.Instance.UserPreferencesService.ShowScheduleOnHomePage())
						{
							return await ServiceFactory.Instance.ScheduleService.GetScheduleAsync();
						}
						return null;
					}).Unwrap();
				}
				else
				{
					// In some cases, when init has already been completed, the info view isn't updated all the way.
					// This is done to get around that problem on the first load (and only the first).

					if (ServiceFactory.Instance.FeatureService.IsMyExamsEnabled)
						myExamsTask = ServiceFactory.Instance.TALService.GetMyExamsAsync();

					if (ServiceFactory.Instance.FeatureService.IsScheduleEnabled
					    && ServiceFactory.Instance.FeatureService.HasBuiltSchema
					    && ServiceFactory.Instance.UserPreferencesService.ShowScheduleOnHomePage())
					{
						myScheduleTask = ServiceFactory.Instance.ScheduleService.GetScheduleAsync();
					}
				}
			} catch (HttpClientException hce){
				fault = hce;
			} catch (Exception e){
				fault = e;
			}

			bool helloLabelIsVisible = false;
			// The greeting is awaited first because its failure decides the error label and
			// whether the load stops.
			try {
				Whoami whoami = await getWhoamiTask;
				UpdateLayoutForWelcomeMessage(whoami);
				helloLabelIsVisible = true;
			} catch (HttpClientException hce) {
				fault = hce;
			} catch (Exception e){
				fault = e;
			}

			bool errorLabelIsVisible = false;
			UpdateLayoutWithError(fault, out errorLabelIsVisible);
			// On a 401, UpdateLayoutWithError has already switched to the anonymous view, so stop
			// here rather than rebuilding the logged-in view over it.
			if ((fault as HttpClientException)?.Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
			{
				_LoadLoggedInViewSuccess = null;
				return;
			}
			_LoggedInViewErrorLabel.IsVisible = errorLabelIsVisible;
			_LoggedInViewHelloLabel.IsVisible = helloLabelIsVisible;

			AddShortcutButtons();

			ChangeVisibleView(VisibleView.LoggedInView);

			// On iOS the "loading" label appears only if work is still pending after 120 ms.
			// Example: all tasks done in 80 ms means the label is never shown. On other platforms
			// it is shown immediately whenever any of the four tasks exists.
			if (Device.OS == TargetPlatform.iOS)
			{
				var tasks = new List<Task>();
				if(getNewsTask != null)
            {
					tasks.Add(getNewsTask);
				}

				if (examNotifsTask != null)
				{
					tasks.Add(examNotifsTask);
				}
				if (myExamsTask != null)
				{
					tasks.Add(myExamsTask);
				}
				if (myScheduleTask != null)
				{
					tasks.Add(myScheduleTask);
				}

				if (tasks.Count > 0){
					// If any of the info sections are loading, show the loading label.
					// To prevent flickering, wait briefly before showing it. If the tasks complete quickly, the label won't show.
					await Task.Delay(120).ContinueWith((arg) => {
						Device.BeginInvokeOnMainThread(() => {
							bool hasIncompleteTasks = tasks.Exists(t => !t.IsCompleted);
							_LoggedInViewInfoLoadingLayout.IsVisible = hasIncompleteTasks;
						});
					}, TaskContinuationOptions.ExecuteSynchronously);
				}
			}
			else // if ---> Device.OS != TargetPlatform.iOS
			{
				_LoggedInViewInfoLoadingLayout.IsVisible = getNewsTask != null
															|| examNotifsTask != null
				                                            || myExamsTask != null
															|| myScheduleTask != null;
			}

			// Each section below is awaited in its own try block. A failed request leaves its show
			// flag false and does not stop the remaining sections.
			bool hasExtraInfo = false;
			bool showNewsLayout = false;
			bool showMyExamsLayout = false;
			bool showMyScheduleLayout = false;
            bool showCourseEvaluationsLayout = false;
			try {
				if (getNewsTask != null){
					List<NewsDTO> news = await getNewsTask;
					if (news != null){
						UpdateLayoutForNews(news, out showNewsLayout);
						hasExtraInfo |= showNewsLayout;
						if (showNewsLayout)
						{
							// News is made visible as soon as it arrives, before slower sections
							// finish; the final block below sets the same values again.
							_LoggedInViewInfoLayout.IsVisible = !errorLabelIsVisible && hasExtraInfo;
							_LoggedInViewNewsInfoLayout.IsVisible = !errorLabelIsVisible && showNewsLayout;
						}
					}
				}
			} catch (Exception) {}

			try {
				if (examNotifsTask != null){
					TALNotifications examNotifs = await examNotifsTask;
					if (examNotifs != null){
						UpdateLayoutForExamNotifs(examNotifs);
					}
				}
			} catch (Exception) {}

			try {
				if(myExamsTask != null){
					TALMyEvents myExams = await myExamsTask;
					if (myExams != null){
						UpdateLayoutForMyExams(myExams, out showMyExamsLayout);
						hasExtraInfo |= showMyExamsLayout;
					}
				}
			} catch (Exception) {}

			try {
				if (myScheduleTask != null){
					List<SchemaCalEvent> events = await myScheduleTask;
					if (events != null){
						UpdateLayoutForMySchedule(events, out showMyScheduleLayout);
						hasExtraInfo |= showMyScheduleLayout;
					}
				}
			} catch (Exception) {}

            try{
				if (getCourseEvaluationsTask != null){
					var courseEvaluations = await getCourseEvaluationsTask;
                    // A stored dismiss date hides the course-evaluation reminder until that UTC
                    // moment passes. Example: dismissed until tomorrow means it stays hidden now;
                    // a past date or null means it shows.
                    var dismissUntilDate = await ServiceFactory.Instance.CourseEvaluationService.GetDismissCourseEvaluationsWarningAsync();
					if (courseEvaluations != null){
						if (dismissUntilDate == null || dismissUntilDate.Value < DateTime.UtcNow)
						{
							UpdateLayoutForCourseEvaluations(courseEvaluations, out showCourseEvaluationsLayout);
							hasExtraInfo |= showCourseEvaluationsLayout;
						}
					}
                }
			} catch (Exception) {}


			// Final visibility pass: any error hides every info section, and "nothing to show"
			// appears only when there is no error and no section had content.
			_LoggedInViewInfoLoadingLayout.IsVisible = false;
			_LoggedInViewNothingToShowLabel.IsVisible = !errorLabelIsVisible && !hasExtraInfo;
			_LoggedInViewInfoLayout.IsVisible = !errorLabelIsVisible && hasExtraInfo;
			_LoggedInViewNewsInfoLayout.IsVisible = !errorLabelIsVisible && showNewsLayout;
			_LoggedInViewMyExamsInfoLayout.IsVisible = !errorLabelIsVisible && showMyExamsLayout;
			_LoggedInViewSchemaInfoLayout.IsVisible = !errorLabelIsVisible && showMyScheduleLayout;
			_LoggedInViewCourseEvaluationsLayout.IsVisible = !errorLabelIsVisible && showCourseEvaluationsLayout;

			// Only an error-free load starts the five-minute window that skips the loading view.
			if (!errorLabelIsVisible)
				_LoadLoggedInViewSuccess = DateTime.Now;
		}

		private void UpdateLayoutForWelcomeMessage(Whoami whoami)
		{
			// Prefers the given name and falls back to the full name; if the given name is empty
			// and the full name null, the generic greeting is used.
			string displayName = !String.IsNullOrEmpty(whoami.GivenName) ? whoami.GivenName : whoami.FullName;
			if (displayName != null){
				_LoggedInViewHelloLabel.Text = LocUtil.Format(PriroBexResources.Label_HomePageWelcomeLoggedIn, displayName);
			} else {
				_LoggedInViewHelloLabel.Text = PriroBexResources.Label_HomePageWelcomeNotLoggedIn1;
			}
		}

		private void UpdateLayoutWithError(Exception fault, out bool errorLabelIsVisible)
		{
			errorLabelIsVisible = false;
			if (fault != null)
			{
				// Default text, which the HttpUtil call below may replace with a message specific
				// to the HTTP failure.
				string errorMsg = PriroBexResources.Error_Unknown;
				if (fault is HttpClientException)
				{
					var hce = ((HttpClientException)fault);
					HttpUtil.HandleAppProxyHttpClientException(hce, out errorMsg);
					// A 401 switches to the anonymous view and returns early with the error label
					// still false; the caller clears the success timestamp and stops.
					if (hce.Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
					{
						LoadViewLogoutView();
						return;
					}
				}
				// Reported with Warning severity; the page still shows the message in its error
				// label.
				HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning);
				_LoggedInViewErrorLabel.Text = errorMsg;
				errorLabelIsVisible = true;
				_LoadLoggedInViewSuccess = null;
			}
		}

		private void UpdateLayoutForNews(List<NewsDTO> news, out bool showNewsLayout)
		{
			showNewsLayout = false;
			_NewsInfoLayout.Children.Clear();
			// At most three rows are added; each row gets a dismiss callback that removes it from
			// this layout.
			if (news != null && news.Count > 0)
            {
				news.Take(Math.Min(3, news.Count)).ForEach((n) =>
				{
					// Show a maximum of three news
					_NewsInfoLayout.Children.Add(new NewsRowView(new NewsViewModel(n), HandleDismissNewsRowView));
				});

				showNewsLayout = true;
				_NewsInfoLayout.IsVisible = true;
			}
			else
			{
				_NewsInfoLayout.IsVisible = false;
			}
		}

        private void UpdateLayoutForCourseEvaluations(CourseEvaluations courseEvaluations, out bool showCourseEvaluationsLayout)
        {
            showCourseEvaluationsLayout = false;
            _CourseEvaluationsLayout.Children.Clear();

            if (courseEvaluations?.Evaluations != null)
            {
				// An evaluation counts as pending when it has a non-empty survey link and is not
				// answered. Example: three evaluations, one answered and one without a link, gives
				// a count of 1.
				if (courseEvaluations.Evaluations.Any(ce => !string.IsNullOrEmpty(ce.SurveyLink) && ce.Answered == false))
				{
					var numUnanswered = courseEvaluations.Evaluations.Count(ce => !string.IsNullOrEmpty(ce.SurveyLink) && ce.Answered == false);
					_CourseEvaluationsLayout.Children.Add(new CourseEvaluationsRowView(numUnanswered, HandleDismissCourseEvaluations));
					showCourseEvaluationsLayout = true;
					_CourseEvaluationsLayout.IsVisible = true;
				}
				else
				{
					_CourseEvaluationsLayout.IsVisible = false;
				}
            }
            else
            {
				_CourseEvaluationsLayout.IsVisible = false;
            }
        }

		/// <summary>
		/// Removes the dismissed row. When the last row goes, the news section is hidden and, if no
		/// load is running, the info stack and "nothing to show" label are recomputed from which
		/// sub-layouts are still visible.
		/// </summary>
		private void HandleDismissNewsRowView(NewsRowView newsRowView)
        {
			_NewsInfoLayout.Children.Remove(newsRowView);
			if (_NewsInfoLayout.Children.Count == 0)
            {
				_NewsInfoLayout.IsVisible = false;
				_LoggedInViewNewsInfoLayout.IsVisible = false;

				// If the entire Info view has been populated, but nothing new to show, hide the Info stack
				if (!_IsLoading)
                {
					var anySubViewsVisible = _LoggedInViewInfoInternalLayout.Children.Any(c => c.IsVisible);
				    _LoggedInViewInfoLayout.IsVisible = anySubViewsVisible;
					_LoggedInViewNothingToShowLabel.IsVisible = !anySubViewsVisible;
                }
            }
        }

		/// <summary>
		/// Same visibility rules as the news dismiss handler, applied to the course-evaluation
		/// section.
		/// </summary>
		private void HandleDismissCourseEvaluations()
		{
			_CourseEvaluationsLayout.Children.Clear();
			_CourseEvaluationsLayout.IsVisible = false;
			_LoggedInViewCourseEvaluationsLayout.IsVisible = false;

			// If the entire Info view has been populated, but nothing new to show, hide the Info stack
			if (!_IsLoading)
			{
				var anySubViewsVisible = _LoggedInViewInfoInternalLayout.Children.Any(c => c.IsVisible);
				_LoggedInViewInfoLayout.IsVisible = anySubViewsVisible;
				_LoggedInViewNothingToShowLabel.IsVisible = !anySubViewsVisible;
			}
		}

		private void UpdateLayoutForExamNotifs(TALNotifications examNotifs)
		{
			// Uses only the date part of the settings service's current date.
			DateTime currentDate = ServiceFactory.Instance.SettingsService.CurrentDate.Date;
			TalNotificationViewModel viewModel = new TalNotificationViewModel(examNotifs, currentDate);

			// The Exam Tal notifications are general notifications.
			// Clear all notifs and build up view structure from scratch.
			_NotifsLayout.Children.Clear();

			if(viewModel.HasNotification)
			{
				TalNotificationView notifView = new TalNotificationView(viewModel);
				_NotifsLayout.Children.Add(notifView);
			}

			_NotifsLayout.IsVisible = viewModel.HasNotification;
		}

		private void UpdateLayoutForMyExams(TALMyEvents myExams, out bool showMyExamsLayout)
		{
			showMyExamsLayout = false;
			DateTime currentDate = ServiceFactory.Instance.SettingsService.CurrentDate.Date;
			TALEvent nextExam = null;
			int daysUntilNextExam = int.MaxValue;
			if (myExams != null && myExams.BookedTalEvents != null)
			{
				// Picks the nearest booked exam on or after today. Dates are parsed as yyyyMMdd
				// with the invariant culture; unparseable or past dates are skipped, and on a tie
				// the earlier list entry wins. Example: today is the 10th and exams fall on the
				// 8th, 12th and 15th, so the 12th is chosen with 2 days remaining.
				foreach(TALEvent e in myExams.BookedTalEvents)
				{
					DateTime eventDatetime;
					if (DateTime.TryParseExact(e.DateString, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out eventDatetime))
					{
						// Both sides are whole dates, so the difference is a whole number of days
						// and the int cast loses nothing.
						double daysUntilEvent = (eventDatetime.Date - currentDate).TotalDays;
						if (daysUntilEvent >= 0 && daysUntilEvent < daysUntilNextExam)
						{
							daysUntilNextExam = (int)daysUntilEvent;
							nextExam = e;
						}
					}
				}
			}

			int numSuggestions = 0;
			if (myExams != null && myExams.SuggestedTalEvents != null)
			{
				numSuggestions = myExams.SuggestedTalEvents.Count;
			}

			_ExamInfoLayout.Children.Clear();
			if (nextExam != null)
			{
				showMyExamsLayout = true;
				string infoText;
				// Zero and one days get dedicated texts; larger counts use the format string.
				if(daysUntilNextExam == 0)
				{
					infoText = PriroBexResources.Message_HomeNextExamToday;
				}
				else if(daysUntilNextExam == 1)
				{
					infoText = PriroBexResources.Message_HomeNextExamTomorrow;
				}
				else
				{
					infoText = string.Format(PriroBexResources.Message_HomeNextExamInXDaysFormat, daysUntilNextExam);
				}

				Label examsLabel = new Label {
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					Text = infoText,
				};
				_ExamInfoLayout.Children.Add(examsLabel);
			}

			// A pending suggestion is enough to show the section even without any booked exam.
			if(numSuggestions > 0)
			{
				showMyExamsLayout = true;
				string infoText;
				if (numSuggestions == 1)
				{
					infoText = PriroBexResources.Message_HomeExamSuggestionOne;
				}
				else
				{
					infoText = string.Format(PriroBexResources.Message_HomeExamSuggestionManyFormat, numSuggestions);
				}

				Label examsLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					Text = infoText,
				};
				_ExamInfoLayout.Children.Add(examsLabel);
			}

			if (showMyExamsLayout)
			{
				// Add my exams button
				Button myExamsButton = UiUtil.CreateMediumButton(PriroBexResources.Label_MyExamsShort);
				myExamsButton.Clicked += async (sender, e) => await PushMyExamsPageAsync();

				// Cleared first so repeated loads do not stack duplicate buttons.
				_ExamInfoButtonLayout.Children.Clear();
				_ExamInfoButtonLayout.Children.Add(myExamsButton);
			}
		}
 
	    private void UpdateLayoutForMySchedule(List<SchemaCalEvent> events, out bool showMyScheduleLayout)
		{
			showMyScheduleLayout = false;

			if (events != null)
			{
				// Don't display if status is cancelled
				events = events.Where((arg) => arg.EventStatus != CalEventStatus.Cancelled).ToList();
			}

			_SchemaInfoLayout.Children.Clear();

			if (events != null && events.Count > 0)
			{
				var e = events.First();
				_SchemaInfoLayout.Children.Add(new ScheduleSimpleEventView(e));
				// An ongoing event is paired with the first future event after the filter, so the
				// user also sees what comes next.
				if (e.EventStatus == CalEventStatus.Ongoing)
				{
					var futureEvent = events.FirstOrDefault(arg => arg.EventStatus == CalEventStatus.Future);
					if (futureEvent != null)
					{
						_SchemaInfoLayout.Children.Add(new ScheduleSimpleEventView(futureEvent));
					}
				}
				showMyScheduleLayout = true;
				_SchemaInfoLayout.IsVisible = true;
			}
			else
			{
				_SchemaInfoLayout.IsVisible = false;
			}
		}

		/// <summary>
		/// Rebuilt on every logged-in load so the shortcuts follow the current feature flags. Each
		/// button is disabled while its page is being pushed, which prevents a double tap from
		/// pushing the page twice.
		/// </summary>
		void AddShortcutButtons()
		{
			// Add dynamic buttons based on enabled features.
			_ShortcutsGridLayout.Children.Clear();

			// This list stores the buttons to allow us
			// to add them in a later step in any order we want.
			var buttons = new List<View>();

			if (ServiceFactory.Instance.FeatureService.IsScheduleEnabled)
			{
				HomeButton schemaButton = new HomeButton("ic_today_48dp.png", SchemaResources.Label_Schedule, NamedSize.Medium, LineBreakMode.NoWrap){
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
				};

				schemaButton.Clicked += async (sender, e) =>
				{
					schemaButton.IsEnabled = false;
					await PushSchedulePageAsync();
					schemaButton.IsEnabled = true;
				};

				buttons.Add(schemaButton);
			}

			if (ServiceFactory.Instance.FeatureService.IsStudyResultsEnabled)
			{
				HomeButton studyResultsButton = new HomeButton("ic_assessment_48dp.png", CourseResources.Label_StudyResultsTwoLines, NamedSize.Small, LineBreakMode.WordWrap){
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				studyResultsButton.Clicked += async (sender, e) =>
				{
					studyResultsButton.IsEnabled = false;
					await PushStudyResultsPageAsync();
					studyResultsButton.IsEnabled = true;
				};

				buttons.Add(studyResultsButton);
			}

			if (ServiceFactory.Instance.FeatureService.IsMyExamsEnabled)
			{
				HomeButton myExamsButton = new HomeButton("ic_assignment_48dp.png", PriroBexResources.Label_MyExamsShort, NamedSize.Small, LineBreakMode.NoWrap){
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				myExamsButton.Clicked += async (sender, e) =>
				{
					myExamsButton.IsEnabled = false;
					await PushMyExamsPageAsync();
					myExamsButton.IsEnabled = true;
				};

				buttons.Add(myExamsButton);
			}

			HomeButton simpleMapButton = new HomeButton("ic_map_48dp.png", PriroBexResources.Label_SimpleMapWithLineBreak, NamedSize.Small, LineBreakMode.WordWrap){
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			simpleMapButton.Clicked += async (sender, e) =>
			{
				simpleMapButton.IsEnabled = false;
				await PushSimpleMapPageAsync();
				simpleMapButton.IsEnabled = true;
			};

			buttons.Add(simpleMapButton);

			if (ServiceFactory.Instance.FeatureService.IsCampusbussEnabled)
			{
				HomeButton campusbussButton = new HomeButton("ic_directions_bus_48dp.png", CampusbussResources.Label_CampusbussShort, NamedSize.Small, LineBreakMode.WordWrap)
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				campusbussButton.Clicked += async (sender, e) =>
				{
					campusbussButton.IsEnabled = false;
					await PushCampusbussPageAsync();
					campusbussButton.IsEnabled = true;
				};

				buttons.Add(campusbussButton);
			}

            if (ServiceFactory.Instance.FeatureService.IsCourseEvaluationEnabled)
            {
                HomeButton courseEvaluationButton = new HomeButton("ic_assessment_48dp.png", CourseEvaluationResources.Label_CourseEvaluationSplit, NamedSize.Small, LineBreakMode.WordWrap)
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                courseEvaluationButton.Clicked += async (sender, e) =>
                {
                    courseEvaluationButton.IsEnabled = false;
                    await PushCourseEvaluationPageAsync();
                    courseEvaluationButton.IsEnabled = true;
                };

                buttons.Add(courseEvaluationButton);
            }

			// Buttons fill columns 1 and 2, then wrap. Example: five buttons land at (1,0), (2,0),
			// (1,1), (2,1) and (1,2). Missing rows copy row 0's height, so the grid must already
			// define at least one row.
			const int columns = 2;
			int row = 0;
			int col = 1;
			foreach (var button in buttons)
			{
				if (_ShortcutsGridLayout.RowDefinitions.Count < row + 1)
					_ShortcutsGridLayout.RowDefinitions.Add(new RowDefinition { Height = _ShortcutsGridLayout.RowDefinitions[0].Height });
				_ShortcutsGridLayout.Children.Add(button, col, row);
				col++;
				if (col > columns)
				{
					col = 1;
					row++;
				}
			}
		}


        #region navigation

        async Task PushPageAsync(Page page)
        {
            // Schedule criteria are saved before the schedule editing page opens.
            if (page is SchemaEditCoursesAndGroupsPage)
            {
                ScheduleController.Instance.TrySaveCriteria();
            }
            await Navigation.PushAsync(page);
			// OnNavigating is called after the push completes, and only for pages derived from
			// DetailPageBase.
			if (page is DetailPageBase)
			{
				(page as DetailPageBase).OnNavigating();
			}
        }

        async Task PushStudyResultsPageAsync()
        {
            await PushPageAsync(new StudyResultsPage());
        }

        async Task PushMyExamsPageAsync()
        {
            await PushPageAsync(new TALMyEventsPage());
        }

        async Task PushSimpleMapPageAsync()
        {
			await PushPageAsync(new POIMapPage());
        }

        async Task PushCampusbussPageAsync()
        {
			await PushPageAsync(new CampusbussV2MapPage());
        }

        async Task PushCourseEvaluationPageAsync()
        {
            await PushPageAsync(new CourseEvaluationPage());
        }

        #endregion

        #endregion


		#region Anomymous user presentation

		/// <summary>
		/// Set once the anonymous grid is built, so later loads reuse it; the config-updated
		/// handler clears it to force a rebuild.
		/// </summary>
		private bool buttonsAdded = false;
		/// <summary>
		/// The value used for the last anonymous build; HandleConfigWasUpdatedMessage compares
		/// against it.
		/// </summary>
		private bool shouldShowNewStudentFeature = false;
		void AddAnonShortcutButtons()
		{
			// Add dynamic buttons based on enabled features.
			if(buttonsAdded)
			{
				return;
			}

			_AnonShortcutsGridLayout.Children.Clear();

			// Remove any existing row definitions beyond row 1
			if (_AnonShortcutsGridLayout.RowDefinitions.Count > 1)
			{
				// Walks down from the last index to 2 so removals do not shift indices still to be
				// visited; rows 0 and 1 stay.
				for (int i = _AnonShortcutsGridLayout.RowDefinitions.Count - 1; i > 1; i--)
				{
					_AnonShortcutsGridLayout.RowDefinitions.RemoveAt(i);
				}
			}

			// This list stores the buttons to allow us
			// to add them in a later step in any order we want.
			var buttons = new List<View>();

			HomeButton simpleMapButton = new HomeButton("ic_map_48dp.png", PriroBexResources.Label_SimpleMapWithLineBreak, NamedSize.Small, LineBreakMode.WordWrap)
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			simpleMapButton.Clicked += async (sender, e) =>
			{
				simpleMapButton.IsEnabled = false;
				await PushSimpleMapPageAsync();
				simpleMapButton.IsEnabled = true;
			};

			buttons.Add(simpleMapButton);

			if (ServiceFactory.Instance.FeatureService.IsCampusbussEnabled)
			{
				HomeButton campusbussButton = new HomeButton("ic_directions_bus_48dp.png", CampusbussResources.Label_Campusbuss, NamedSize.Small, LineBreakMode.WordWrap)
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				campusbussButton.Clicked += async (sender, e) =>
				{
					campusbussButton.IsEnabled = false;
					await PushCampusbussPageAsync();
					campusbussButton.IsEnabled = true;
				};

				buttons.Add(campusbussButton);
			}

			// Cached here so a later config change to this flag can be detected.
			shouldShowNewStudentFeature = ServiceFactory.Instance.FeatureService.ShouldShowNewStudentFeature;
			if (shouldShowNewStudentFeature)
			{
				var welcomeButton = new TextHomeButton(PriroBexResources.Label_HiExclamationMark, PriroBexResources.Label_NewStudentQuestionMark
				                                       , Device.OnPlatform(NamedSize.Medium, NamedSize.Small, NamedSize.Medium))
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				//Add an clicked handler
				welcomeButton.Clicked += async (sender, e) =>
				{
					welcomeButton.IsEnabled = false;
					await PushNewStudentPageAsync();
					welcomeButton.IsEnabled = true;
				};

				buttons.Add(welcomeButton);
			}

			const int columns = 2;
			int row = 0;
			int col = 1;
			// Same two-column placement as the logged-in shortcut grid.
			foreach (var button in buttons)
			{
				if (_AnonShortcutsGridLayout.RowDefinitions.Count < row + 1)
					_AnonShortcutsGridLayout.RowDefinitions.Add(new RowDefinition { Height = _AnonShortcutsGridLayout.RowDefinitions[0].Height });
				_AnonShortcutsGridLayout.Children.Add(button, col, row);
				col++;
				if (col > columns)
				{
					col = 1;
					row++;
				}
			}
			// Set only after the grid is fully built, so an exception part way leaves the next
			// load free to retry.
			buttonsAdded = true;
		}

		async Task PushNewStudentPageAsync()
		{
			await PushPageAsync(new NewStudentPage());
		}

		async Task PushSchedulePageAsync()
		{
			// Pushing this page type makes PushPageAsync save the schedule criteria first.
			await PushPageAsync(new SchemaEditCoursesAndGroupsPage());
		}

		#endregion
	}
}
