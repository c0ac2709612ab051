/*
 * Builds the side menu as a ListView of MenuEntryVM rows whose contents depend on login state and
 * on feature flags read from ServiceFactory. BuildMainMenuStackLayout rebuilds the whole content
 * rather than patching it: at construction, on each ConfigWasUpdated message, and on each
 * UserLoginStatusDidChange call. Tapping a row clears the selection and runs the entry's Action.
 * Most actions navigate through the hosting RootPage, while login and logout go through the
 * services instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using PriroBex.Core.ViewModels;
using PriroBex.Core.Service;

namespace PriroBex.Core.Presentation
{
	public class MenuPage : ContentPage
	{
		/// <summary>
		/// Every rebuild reassigns these fields, so each one holds the object from the latest
		/// BuildMainCategory call; rows of a replaced list still refer to the older objects.
		/// </summary>
		MenuEntryVM homeMenuEntry;
		MenuEntryVM newStudentMenuEntry;
        MenuEntryVM kalasMenuEntry;
		MenuEntryVM poiMapMenuEntry;
        MenuEntryVM facilitiesMapMenuEntry;
		MenuEntryVM talMyEventsMenuEntry;
		MenuEntryVM talTodaysEventsMenuEntry;
		MenuEntryVM talSearchMenuEntry;
		MenuEntryVM schemaMenuEntry;
		MenuEntryVM campusbussMenuEntry; 
		MenuEntryVM studyResultsMenuEntry;
		MenuEntryVM roomBookingMenuEntry;
		MenuEntryVM courseEvaluationMenuEntry;
		MenuEntryVM settingsMenuEntry;
		MenuEntryVM infoMenuEntry;
		MenuEntryVM logoutMenuEntry;
		MenuEntryVM loginMenuEntry;

		ListView listView;
		/// <summary>
		/// This collection is recreated on each rebuild and never edited afterwards, so the menu
		/// changes only by replacing Content.
		/// </summary>
		ObservableCollection<MenuEntryVM> menuEntriesOc;

		/// <summary>
		/// LoadView runs before the subscription, so the first menu reflects the state at
		/// construction, and only later config changes trigger rebuilds.
		/// </summary>
		public MenuPage()
		{
			LoadView();

			// Register for config change notification
			MessagingCenter.Subscribe<MessagingService>(this, Messages.ConfigWasUpdated, ConfigDidChange);
		}

		private void LoadView()
		{
			this.Title = PriroBexResources.Label_Menu;

			this.Content = BuildMainMenuStackLayout();
		}

		/// <summary>
		/// The owner must call this after login or logout. isLoggedIn is read only during a build,
		/// so without this call the menu keeps the previous login/logout row and login-gated items.
		/// </summary>
		public void UserLoginStatusDidChange() {
			this.Content = BuildMainMenuStackLayout();
		}
		/// <summary>
		/// The sender is ignored; any ConfigWasUpdated message causes a full rebuild, which rereads
		/// every feature flag.
		/// </summary>
		public void ConfigDidChange(MessagingService sender)
		{
			// Rebuild view for new menu settings
			this.Content = BuildMainMenuStackLayout();
		}
			
		StackLayout BuildMainMenuStackLayout()
		{
			// Device.OnPlatform takes its iOS, Android and WinPhone values in that order, so the
			// top padding is 32 on iOS and 8 on the other two; the bottom padding is 8 everywhere.
			StackLayout menuStackLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand, // Fix for iOS 10 support
				Padding = new Thickness(0, Device.OnPlatform<int>(32, 8, 8), 0, 8),
				BackgroundColor = EvdevanColors.MenuBackgroundColor(),
			};

			menuStackLayout.Children.Add(BuildMainCategory());

			return menuStackLayout;
		}

		/// <summary>
		/// Creates the title label, every entry object and the ListView, then picks the visible
		/// entries from isLoggedIn and the FeatureService flags. Each Action casts Parent to
		/// RootPage only when it runs, so a tap fails if the page is not then a child of a
		/// RootPage.
		/// </summary>
		StackLayout BuildMainCategory()
		{
			// Define title for list
			Xamarin.Forms.Label listHeaderTitleLabel = new Xamarin.Forms.Label
			{
				Text = PriroBexResources.Label_Menu,
				TextColor = EvdevanColors.MenuTextColor(),
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Xamarin.Forms.Label))
			};

					// Declare menu entries

					homeMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcHomeImage,
											Name = PriroBexResources.Label_Home,
											Action = () => {
				((RootPage)Parent).ShowHomePage();
			},
										};

					// Can be shown if not logged in
					newStudentMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcNewImage,
											Name = PriroBexResources.Label_NewStudentQuestionMark,
											Action = () => {
				((RootPage)Parent).ShowNewStudentPage();
			},
										};
					
					// This uses the same icon as the new-student entry.
					kalasMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcNewImage,
											Name = PriroBexResources.Label_KalasMenuTitle,
											Action = () => {
				((RootPage)Parent).ShowKalasPage();
			},
										};

					// Both map entries name their icon by a literal file name rather than an
					// ImageUtil member.
					poiMapMenuEntry = new MenuEntryVM
										{
											ImageSource = "ic_menu_map.png",
											Name = PriroBexResources.Label_SimpleMap,
											Action = () => {
				((RootPage)Parent).ShowPOIMapPage();
			},
										};

					facilitiesMapMenuEntry = new MenuEntryVM
										{
											ImageSource = "ic_menu_map.png",
											Name = PriroBexResources.Label_FacilitiesMap,
											Action = () => {
				((RootPage)Parent).ShowFacilitiesMapPage();
			},
										};

					// TAL = Today at Evdevan
					talMyEventsMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcAssignmentImage,
											Name = PriroBexResources.Label_MyExams,
											Action = () => {
				((RootPage)Parent).ShowTALMyEventsPage();
			},
										};

					talTodaysEventsMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcAssignmentImage,
											Name = PriroBexResources.Label_TodaysExams,
											Action = () => {
				((RootPage)Parent).ShowTALTodaysEventsPage();
			},
										};
					
					talSearchMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcAssignmentImage,
											Name = PriroBexResources.Label_SearchExams,
											Action = () => {
				((RootPage)Parent).ShowTALPage();
			},
										};

					schemaMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcTodayImage,
											Name = SchemaResources.Label_Schedule,
											Action = () => {
				((RootPage)Parent).ShowSchemaPage();
			},
										};

					campusbussMenuEntry = new MenuEntryVM
										{
							                ImageSource = "ic_directions_bus.png",
											Name = CampusbussResources.Label_Campusbuss,
											Action = () => {
				((RootPage)Parent).ShowCampusbussPage();
			},
										};

					// CAS = Courses And Stuff
					studyResultsMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcAssessmentImage,
											Name = CourseResources.Label_StudyResults,
											Action = () => {
				((RootPage)Parent).ShowStudyResultsPage();
			},
										};

					
					roomBookingMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcTodayImage,
											Name = RoomBookingResources.Label_RoomBooking,
											Action = () => {
				((RootPage)Parent).ShowRoomBookingPage();
			},
										};
					
					courseEvaluationMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcAssessmentImage,
											Name = CourseEvaluationResources.Label_CourseEvaluation,
											Action = () => {
				((RootPage)Parent).ShowCourseEvaluationPage();
			},
										};

				settingsMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcSettingsImage,
											Name = PriroBexResources.Label_Settings,
											Action = () => {
				((RootPage)Parent).ShowSetupPage();
			},
										};

					infoMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcInfoImage,
											Name = PriroBexResources.Label_AboutPriroBex,
											Action = () => {
				((RootPage)Parent).ShowInfoPage();
			},
										};

					// Logs out only when the user picks Action_Logout, which DisplayAlert reports
					// as true; cancelling leaves the session untouched. This action does not
					// rebuild the menu itself.
					logoutMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcLogoutImage,
											Name = PriroBexResources.Label_Logout,
											Action = async () => {
													if(await DisplayAlert(PriroBexResources.Label_InfoDialogTitle,
									                   PriroBexResources.Message_LogoutAreYouSure, PriroBexResources.Action_Logout, PriroBexResources.Action_Cancel))
									                    {
															await ServiceFactory.Instance.AuthenticationService.LogoutAsync();
									                    }
												},
										};
					
					// Unlike the other entries, this does not navigate through RootPage; it only
					// sends a message through MessagingService.
					loginMenuEntry = new MenuEntryVM
										{
											ImageSource = ImageUtil.IcLoginImage,
											Name = PriroBexResources.Label_Login,
											Action = () => ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage(),
										};

			// This is read once per build, and every login-gated entry and the final login/logout
			// choice use this single value.
			bool isLoggedIn = ServiceFactory.Instance.AuthenticationService.IsLoggedIn();

			// Make the list, Modifying this based upon user preferences & enabled features
			List<MenuEntryVM> menuEntriesList = new List<MenuEntryVM>();

			// The add order is the display order. Home, both maps, settings and info are always
			// added. When logged out with every flag false, six rows appear: home, two maps,
			// settings, info, login. When logged in with every flag true, sixteen appear, ending
			// with logout.
			menuEntriesList.Add(homeMenuEntry);

			if (ServiceFactory.Instance.FeatureService.ShouldShowNewStudentFeature) {

				menuEntriesList.Add(newStudentMenuEntry);
			}
            
			if (ServiceFactory.Instance.FeatureService.ShouldShowKalasFeature)
			{
				menuEntriesList.Add(kalasMenuEntry);
			}

			// Maps
			menuEntriesList.Add(poiMapMenuEntry);
			menuEntriesList.Add(facilitiesMapMenuEntry);

			// Courses and stuff
			if(isLoggedIn && ServiceFactory.Instance.FeatureService.IsStudyResultsEnabled) {
				// This needs both login and its flag. Schedule, room booking and course evaluation
				// follow the same rule, while new student, kalas, the three exam entries and
				// campusbuss depend on their flag alone.
				menuEntriesList.Add(studyResultsMenuEntry);
			}

			// Today at Evdevan
			if(ServiceFactory.Instance.FeatureService.IsMyExamsEnabled) {
				menuEntriesList.Add(talMyEventsMenuEntry);
			}

			if (ServiceFactory.Instance.FeatureService.IsTodaysExamsEnabled) {
				menuEntriesList.Add(talTodaysEventsMenuEntry);
			}

			if (ServiceFactory.Instance.FeatureService.IsSearchExamsEnabled) {
				menuEntriesList.Add(talSearchMenuEntry);
			}

			if (isLoggedIn && ServiceFactory.Instance.FeatureService.IsScheduleEnabled) {
				menuEntriesList.Add(schemaMenuEntry);
			}

			// Personal
			if (isLoggedIn && ServiceFactory.Instance.FeatureService.IsRoomBookingEnabled) {
				menuEntriesList.Add(roomBookingMenuEntry);
			}

			if (ServiceFactory.Instance.FeatureService.IsCampusbussEnabled) {
				menuEntriesList.Add(campusbussMenuEntry);
			}

			// Courses and stuff
			if (isLoggedIn && ServiceFactory.Instance.FeatureService.IsCourseEvaluationEnabled) {
				menuEntriesList.Add(courseEvaluationMenuEntry);
			}

			menuEntriesList.Add(settingsMenuEntry);
			menuEntriesList.Add(infoMenuEntry);

			// Add either login or logout based upon login state
			if (isLoggedIn) {
				// Show Logout
				menuEntriesList.Add(logoutMenuEntry);
			}
			else {
				// Show Login
				menuEntriesList.Add(loginMenuEntry);
			}

			menuEntriesOc = new ObservableCollection<MenuEntryVM>(menuEntriesList);

			// The base row height of 44 is scaled by UserPrefScaleHelper and truncated to int.
			listView = new ListView {
				RowHeight = (int)UserPrefScaleHelper.GetScaledSize(44),
				Header = new Label { HeightRequest = 0 },
				Footer = new Label { HeightRequest = 0 },
			};

			// Set ListView's Data Source
			listView.ItemsSource = menuEntriesOc;

			// Set ListView's Data Template
			listView.ItemTemplate = new DataTemplate(typeof(MenuItemCell));

			// Set ListView's selection change handler
			listView.ItemSelected += (sender, e) =>
			{
				// Setting SelectedItem to null below raises ItemSelected again with a null item,
				// and this guard ends that second call.
				if(e.SelectedItem==null)
					return;

				MenuEntryVM menuEntry = (MenuEntryVM)e.SelectedItem;
				// Clearing the selection before running the action lets the same row be chosen
				// again, since ItemSelected fires only when the selection changes.
				listView.SelectedItem = null;

				// Execute Action from Menu Entry
				menuEntry.Action();
			};

			// With a transparent list, the MenuBackgroundColor of the outer stack shows behind the
			// rows.
			listView.BackgroundColor = Color.Transparent;
			listView.SeparatorVisibility = SeparatorVisibility.None;

			// Put list in container StackLayout
			return new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(0, 0, 0, 0),
				Children = {
					new StackLayout {
						// The title sits in its own stack so that the 8-unit left inset applies to
						// it and not to the list rows.
						Children = {
							listHeaderTitleLabel,
						},
						Padding = new Thickness(8,0,0,0)
					},
					
					listView

				},
			};
		}
	}
}
