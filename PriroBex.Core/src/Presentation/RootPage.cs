/*
 * Hosts the app's slide-out menu and swaps the detail area between feature pages. LoadView builds
 * the menu and picks a start page through DefaultPage, which combines the stored last-used page
 * name, feature flags and login state. NavigateTo wraps the chosen page in a styled
 * NavigationPage, stores its name as the last-used page, and can delay the swap behind a blank
 * placeholder. Page properties either cache one instance or build a new one on each read, and many
 * register their page in activePages. UserDidLogin and UserDidLogout use that list to pass the
 * login state to those pages and to the pages stacked above them.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
	public class RootPage : MasterDetailPage
	{
		public RootPage ()
		{
			this.LoadView ();
		}

		protected override void OnAppearing () {
			base.OnAppearing ();
		}

		/// <summary>
		/// Stops a second modal login page from stacking on the first. The flag is cleared again
		/// when the login page's Disappearing event fires.
		/// </summary>
		bool _LoginPageShowing = false;
		public void ShowLogin() { 
			if (_LoginPageShowing == false) { 
				_LoginPageShowing = true;
				var loginPage = new EvdevanLoginPage();
				loginPage.Disappearing += delegate {
					_LoginPageShowing = false;
				};
				// The returned task is not awaited, so ShowLogin returns before the modal is on
				// screen.
				Navigation.PushModalAsync (new EvdevanNavPage (loginPage));
			}
		}

		/// <summary>
		/// Pages that receive login status changes. Properties that build a new page on each read
		/// remove the old instance first, so replaced pages stop getting updates. The map,
		/// Campusbuss and course evaluation pages are never added to this list.
		/// </summary>
		List<DetailPageBase> activePages = new List<DetailPageBase>();

		public void UserDidLogin() {
			foreach (var detailPage in activePages) {
				detailPage.UserLoginStatusDidChange (true);
				// Pages pushed on top of each registered page are notified too. The root page is
				// skipped here because it was notified just above.
				foreach (Page page in detailPage.Navigation.NavigationStack) {
					if (page != detailPage && page is DetailPageBase) {
						((DetailPageBase)page).UserLoginStatusDidChange (true);
					}
				}
			}
			if (menuPage != null) {
				menuPage.UserLoginStatusDidChange ();
			}
		}

		public void UserDidLogout() {
			foreach (var detailPage in activePages) {
				detailPage.UserLoginStatusDidChange (false);
				foreach (Page page in detailPage.Navigation.NavigationStack) {
					if (page != detailPage && page is DetailPageBase) {
						((DetailPageBase)page).UserLoginStatusDidChange (false);
					}
				}
			}
			if (menuPage != null) {
				menuPage.UserLoginStatusDidChange ();
			}
			// Returns to the default page. After logout, DefaultPage no longer returns pages that
			// need a login.
			ResetView ();
		}

		/// <summary>
		/// Maps the stored page name to a page only if its feature is enabled and its login rule
		/// holds; otherwise it falls back to HomePage. For example, a stored "SchedulePage" with
		/// the schedule enabled but no user logged in ends at HomePage. Reading some page
		/// properties here builds a new instance each time.
		/// </summary>
		Page DefaultPage {
			get {
				String lastUsedPage = ServiceFactory.Instance.UserPreferencesService.GetLastUsedPage ();
				Boolean isUserLoggedIn = ServiceFactory.Instance.AuthenticationService.IsLoggedIn ();
				if (lastUsedPage != null) {
					switch (lastUsedPage) {
					case PAGE_HOME:
						return this.HomePage;
					case PAGE_KALAS_PROGRAM:
						if (ServiceFactory.Instance.FeatureService.IsKalasPeriod) {
							return this.KalasPage;
						}
						break;
					case PAGE_STUDY_RESULTS:
						if (ServiceFactory.Instance.FeatureService.IsStudyResultsEnabled) {
							return this.StudyResultsPage;
						}
						break;
					case PAGE_TAL_SEARCH:
						if (ServiceFactory.Instance.FeatureService.IsSearchExamsEnabled) {
							return this.TALSearchPage;
						}
						break;
					case PAGE_TAL_MY_EXAMS:
						if (ServiceFactory.Instance.FeatureService.IsMyExamsEnabled) {
							if (isUserLoggedIn) {
								return this.TALMyEventsPage;
							}
						}
						break;
					case PAGE_TAL_TODAYS_EXAMS:
						// This rule is the reverse of the others: today's exams are restored only
						// for users who are logged out.
						if (ServiceFactory.Instance.FeatureService.IsTodaysExamsEnabled && !isUserLoggedIn) {
							return this.TALTodaysEventsPage;
						}
						break;
					case PAGE_ROOM_BOOKING:
						if(ServiceFactory.Instance.FeatureService.IsRoomBookingEnabled) {
							if (isUserLoggedIn) {
								return this.RoomBookingPage;
							}
						}
						break;
					case PAGE_SCHEDULE:
						if (ServiceFactory.Instance.FeatureService.IsScheduleEnabled) {
							if (isUserLoggedIn) {
								return this.SchemaPage;
							}
						}
						break;
					case PAGE_CAMPUSBUSS:
						if (ServiceFactory.Instance.FeatureService.IsCampusbussEnabled) {
							if (isUserLoggedIn) {
								return this.CampusbussPage;
							}
						}
						break;
					}
				}
				return this.HomePage;
			}
		}

		/// <summary>
		/// These are the names stored in user preferences. Changing a value makes previously stored
		/// names fall back to HomePage.
		/// </summary>
		private const String PAGE_HOME = "HomePage";
		private const String PAGE_KALAS_PROGRAM = "KalasProgramPage";
		private const String PAGE_STUDY_RESULTS = "StudyResultsPage";
		private const String PAGE_TAL_SEARCH = "TALSearchPage";
		private const String PAGE_TAL_MY_EXAMS = "TALMyEventsPage";
		private const String PAGE_TAL_TODAYS_EXAMS ="TALTodaysEventsListPage";
		private const String PAGE_ROOM_BOOKING ="RoomBookingPage";
		private const String PAGE_SCHEDULE = "SchedulePage";
		private const String PAGE_CAMPUSBUSS = "Campusbuss";

		public void LoadView() {
			this.menuPage  = new MenuPage();
			// Only Android gets an explicit slide-out icon for the menu.
			if (Device.RuntimePlatform == "Android") {
				this.menuPage.Icon = new FileImageSource {
					File = "slideout.png"
				};
			}
			this.Master = menuPage;

			Page defaultPage = DefaultPage;
			this.Detail = new NavigationPage(defaultPage) {
				BarTextColor = EvdevanColors.NavigationBarTextColor(),
				BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor()
			};

			// Calls the same OnNavigating hook that NavigateTo calls, so the start page starts up
			// like any page reached later.
			if (defaultPage is DetailPageBase)
				((DetailPageBase)defaultPage).OnNavigating();

			Boolean hasDiscoveredMenu = ServiceFactory.Instance.UserPreferencesService.HasDiscoveredMenu ();
		   
			// Opens the menu at launch until the user has discovered it. The handler stores that
			// flag the first time the menu is shown, and its check keeps later openings from
			// committing again.
			this.IsPresented = !hasDiscoveredMenu;
			if (!hasDiscoveredMenu) { 
				IsPresentedChanged += async (object sender, EventArgs e) => {
					if (IsPresented == true && ServiceFactory.Instance.UserPreferencesService.HasDiscoveredMenu() == false) {
						await ServiceFactory.Instance.UserPreferencesService.SetHasDiscoveredMenu(true).CommitAsync();
					}
				};
			}
		}
		public void ResetView() {
			this.NavigateTo(this.DefaultPage, false);
		}

		/// <summary>
		/// With delayed false the swap happens at once. With delayed true and a different page, a
		/// blank placeholder is shown first and the real page fades in after a short wait.
		/// </summary>
		public void NavigateTo(Page displayPage, Boolean delayed = false) {
			Action navigateToAction = () => {
				// Navigating to the page already on screen does not rebuild Detail.
				if (_ShowingPage != displayPage) {
					_ShowingPage = displayPage;
					Detail = new NavigationPage(displayPage){
						BarTextColor = EvdevanColors.NavigationBarTextColor(),
						BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor()
					};

			   
					// On the delayed path the page starts invisible and fades in over 120 ms.
					if (delayed) {
						displayPage.Opacity = 0;
						displayPage.FadeTo(1, 120, Easing.CubicOut);
					}

					if (displayPage is DetailPageBase)
						((DetailPageBase)displayPage).OnNavigating();

					// Saves the page's name for DefaultPage without waiting for the save to
					// finish. New student, map, facilities map, course evaluation, settings and
					// info pages leave the stored name unchanged.
					if (displayPage is HomePage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_HOME).CommitAsync().Forget();
					} else if (displayPage is KalasPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_KALAS_PROGRAM).CommitAsync().Forget();
					} else if (displayPage is StudyResultsPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_STUDY_RESULTS).CommitAsync().Forget();
					} else if (displayPage is TALSearchPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_TAL_SEARCH).CommitAsync().Forget();
					} else if (displayPage is TALMyEventsPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_TAL_MY_EXAMS).CommitAsync().Forget();
					} else if (displayPage is TALTodaysEventsListPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_TAL_TODAYS_EXAMS).CommitAsync().Forget();
					} else if (displayPage is SchemaEditCoursesAndGroupsPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_SCHEDULE).CommitAsync().Forget();
					} else if (displayPage is CampusbussV2MapPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_CAMPUSBUSS).CommitAsync().Forget();
					} else if (displayPage is RoomBookingPage) {
						ServiceFactory.Instance.UserPreferencesService.SetLastUsedPage(PAGE_ROOM_BOOKING).CommitAsync().Forget();
					}
				}
			};

			// Runs before any swap, even when the schedule page is already showing or the swap is
			// delayed.
			if (displayPage is SchemaEditCoursesAndGroupsPage) {
				ScheduleController.Instance.TrySaveCriteria();
			}

			// This path runs when no delay is asked for, or when the target already shows; closing
			// the menu is the only visible effect in the second case.
			if (!delayed || _ShowingPage == displayPage) {
				navigateToAction();

				IsPresented = false;
				return;
			} 

			// On the delayed path, an empty page takes the detail area at once and the menu
			// closes. After 300 ms the real page is swapped in on the main thread, because UI
			// changes must run there. For example, ShowPOIMapPage takes this path only on Android.
			Detail = new NavigationPage(new ContentPage()){
					BarTextColor = EvdevanColors.NavigationBarTextColor(),
					BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor()
				};
			IsPresented = false;
		    
		    Task.Run(async () => {
				await Task.Delay(300);
				Device.BeginInvokeOnMainThread(navigateToAction);
			});
		}

		
		/// <summary>
		/// Each read of HomePage builds a new page and replaces the old one in activePages. Two
		/// reads therefore give two different pages, so the _ShowingPage check in NavigateTo never
		/// matches one of them.
		/// </summary>
		HomePage _HomePage = null;
		HomePage HomePage { 
			get { 
				if (_HomePage != null) {
					activePages.Remove(_HomePage);
				}
				_HomePage = new HomePage();
				activePages.Add(_HomePage);
				return _HomePage;
			}
		}
		public void ShowHomePage() {
			this.NavigateTo(HomePage);
		}


		NewStudentPage _NewStudentPage = null;
		NewStudentPage NewStudentPage { 
			get { 
				if (_NewStudentPage != null) {
					activePages.Remove(_NewStudentPage);
				}
				_NewStudentPage = new NewStudentPage();
				activePages.Add(_NewStudentPage);
				return _NewStudentPage;
			}
		}
		public void ShowNewStudentPage() {
			this.NavigateTo(NewStudentPage);
		}

		KalasPage _KalasPage = null;
		KalasPage KalasPage { 
			get { 
				if (_KalasPage != null) {
					activePages.Remove(_KalasPage);
				}
				_KalasPage = new KalasPage();
				activePages.Add(_KalasPage);
				return _KalasPage;
			}
		}
		public void ShowKalasPage() {
			this.NavigateTo(KalasPage);
		}

		/// <summary>
		/// Built once and reused. It is not registered for login updates.
		/// </summary>
		POIMapPage _POIMapPage = null;
		POIMapPage POIMapPage {
			get {
				if (_POIMapPage == null) {
					_POIMapPage = new POIMapPage ();
				}
				return _POIMapPage;
			}
		}

		public void ShowPOIMapPage() {
			this.NavigateTo(POIMapPage, Device.OS == TargetPlatform.Android);
		}

		MobileWebMapPage _FacilitiesMapPage = null;
		MobileWebMapPage FacilitiesMapPage {
			get {
				if (_FacilitiesMapPage == null) {
					_FacilitiesMapPage = new MobileWebMapPage ();
				}
				return _FacilitiesMapPage;
			}
		}

		public void ShowFacilitiesMapPage() {
			this.NavigateTo(FacilitiesMapPage);
		}

		/// <summary>
		/// Built and registered once, so the same page keeps its state across visits.
		/// </summary>
		TALMyEventsPage _TALMyEventsPage = null;
		TALMyEventsPage TALMyEventsPage {
			get {
				if (_TALMyEventsPage == null) {
					_TALMyEventsPage = new TALMyEventsPage ();
					activePages.Add(_TALMyEventsPage);
				}
				return _TALMyEventsPage;
			}
		}


		public void ShowTALMyEventsPage() {
			this.NavigateTo(TALMyEventsPage);
		}

		TALTodaysEventsListPage _TALTodaysEventsPage = null;
		TALTodaysEventsListPage TALTodaysEventsPage {
			get {
				if (_TALTodaysEventsPage == null) {
					_TALTodaysEventsPage = new TALTodaysEventsListPage();
					activePages.Add (_TALTodaysEventsPage);
				}
				return _TALTodaysEventsPage;
			}
		}

		public void ShowTALTodaysEventsPage() {
			this.NavigateTo(TALTodaysEventsPage);
		}

		TALSearchPage _TALSearchPage = null;
		TALSearchPage TALSearchPage
		{
			get { 
				if (_TALSearchPage == null) {
					_TALSearchPage = new TALSearchPage();
					activePages.Add(_TALSearchPage);
				}
				return _TALSearchPage;
			}
		}

		public void ShowTALPage() {
			this.NavigateTo (TALSearchPage);
		}

		RoomBookingPage _RoomBookingPage= null;
		/// <summary>
		/// Built anew on each read and exposed as DetailPageBase, so DefaultPage and NavigateTo can
		/// use it directly.
		/// </summary>
		DetailPageBase RoomBookingPage { 
			get { 
				if (_RoomBookingPage != null) {
					activePages.Remove(_RoomBookingPage);
				}
				_RoomBookingPage = new RoomBookingPage();
				activePages.Add(_RoomBookingPage);
				return _RoomBookingPage;
			}
		}
		public void ShowRoomBookingPage() {
			this.NavigateTo(RoomBookingPage);
		}

		/// <summary>
		/// Built as SchemaEditCoursesAndGroupsPage. NavigateTo checks for that type to store
		/// PAGE_SCHEDULE and to save the schedule criteria.
		/// </summary>
		DetailPageBase _SchemaPage = null;
		DetailPageBase SchemaPage { 
			get { 
				if (_SchemaPage != null) {
					activePages.Remove(_SchemaPage);
				}
				_SchemaPage = new SchemaEditCoursesAndGroupsPage();
				activePages.Add(_SchemaPage);
				return _SchemaPage;
			}
		}
		public void ShowSchemaPage() {
			this.NavigateTo(SchemaPage);
		}

		/// <summary>
		/// Cached but not registered in activePages, so it gets no login updates even though
		/// DefaultPage shows it only to logged-in users.
		/// </summary>
		CampusbussV2MapPage _CampusbussPage = null;
		Page CampusbussPage
		{ 
			get { 
				if (_CampusbussPage == null) {
					_CampusbussPage = new CampusbussV2MapPage();
				}
				return _CampusbussPage;
			}
		}
		public void ShowCampusbussPage() {
			this.NavigateTo(CampusbussPage);
		}

		StudyResultsPage _StudyResultsPage = null;
		Page StudyResultsPage { 
			get { 
				if (_StudyResultsPage == null) {
					_StudyResultsPage = new StudyResultsPage();
					activePages.Add(_StudyResultsPage);
				}
				return _StudyResultsPage;
			}
		}
		public void ShowStudyResultsPage() {
			this.NavigateTo(StudyResultsPage);
		}

		CourseEvaluationPage _CourseEvaluationPage = null;
		/// <summary>
		/// Returns a new, unregistered page on every read, so each visit starts fresh.
		/// </summary>
		Page CourseEvaluationPage { 
			get { 
				return new CourseEvaluationPage();
			}
		}

		public void ShowCourseEvaluationPage() {
			this.NavigateTo(CourseEvaluationPage);
		}

		/// <summary>
		/// Built and registered once, so the same settings page receives every login change.
		/// </summary>
		SettingsPage _SettingsPage = null;
		SettingsPage SettingsPage {
			get {
				if (_SettingsPage == null) {
					_SettingsPage = new SettingsPage();
					activePages.Add(_SettingsPage);
				}
				return _SettingsPage;
			}
		}
		public void ShowSetupPage() { 
			this.NavigateTo(SettingsPage);
		}


		InfoPage _InfoPage = null;
		InfoPage InfoPage {
			get {
				if (_InfoPage != null) {
					activePages.Remove(_InfoPage);
				}
				_InfoPage = new InfoPage ();
				activePages.Add (_InfoPage);
				return _InfoPage;
			}
		}
		public void ShowInfoPage() { 
			this.NavigateTo(InfoPage);
		}

		/// <summary>
		/// The page NavigateTo last put in Detail. It is compared by reference to skip rebuilding
		/// for the same instance.
		/// </summary>
		private Page _ShowingPage = null;
		private MenuPage menuPage;
		
	}
}
