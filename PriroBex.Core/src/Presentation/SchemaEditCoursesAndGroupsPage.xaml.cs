/*
 * Shows the user's chosen courses and student groups for building a schedule, and lets them open
 * detail, editor and search pages, save their criteria and subscribe to the resulting calendar.
 * Data comes from the ScheduleController singleton: LoadAsync fetches a SchemaMyCriteria,
 * LoadInternal splits it into course and group lists, and UpdateGui refills the two
 * ObservableCollections bound to the list views. _HasGroups, _ShowAllCourses and the cached
 * _CourseEvents are shared between the load path and the course list's "show all" row, so
 * UpdateGui must set _HasGroups before the courses are filtered. ChangeVisibleView switches
 * between the loading, error, login-error and list layouts. The subscribe buttons go through
 * PerformPlatformDependentSubscribe, which saves the criteria, gets a URL and hands it to
 * PlatformDependentSubscribe for the platform-specific step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Util;
using Acr.UserDialogs;
using PriroBex.Core.Http;
using PriroBex.Core.Service;
using PriroBex.Core.Model;


namespace PriroBex.Core.Presentation
{
	public partial class SchemaEditCoursesAndGroupsPage : DetailPageBase
	{
		/// <summary>
		/// Chooses which layout ChangeVisibleView shows; with None every layout is hidden and the
		/// list layout is taken out of the root layout.
		/// </summary>
		private enum VisibleView
		{
			None,
			LoadingView,
			ErrorView,
			ErrorLogInView,
            ListView
		}

		/// <summary>
		/// Bound to _CoursesListView and rebuilt on every UpdateGuiWithCourseEvents call; it may
		/// end with a SchemaCourseEventShowAll row, which is a marker and not a real course.
		/// </summary>
		private ObservableCollection<SchemaCourseEventWithGroups> _CourseEventsCollection;
		/// <summary>
		/// The last full course list given to UpdateGuiWithCourseEvents, kept so the show-all row
		/// can redraw the list unfiltered without a new fetch.
		/// </summary>
		private List<SchemaCourseEventWithGroups> _CourseEvents;

		private ObservableCollection<SchemaStudentGroup> _StudentGroupsCollection;

		private ToolbarItem _SaveToolbarItem;
		private ToolbarItem _HelpToolbarItem;

        /// <summary>
        /// Supplies the criteria view model and raises MyCriteriaViewModelsUpdated, which this page
        /// listens to only while it is visible.
        /// </summary>
        private ScheduleController Controller = ScheduleController.Instance;

		/// <summary>
		/// Set by tapping the show-all row; no shown code sets it back to false, so later loads on
		/// this page list every course.
		/// </summary>
		private bool _ShowAllCourses;

		/// <summary>
		/// True when the last load had at least one student group; when false the course list is
		/// never filtered by Selected.
		/// </summary>
		private bool _HasGroups;

        /// <summary>
        /// Wires up both list views and all buttons and then shows the loading view; data first
        /// arrives when OnAppearing calls LoadAsync.
        /// </summary>
        public SchemaEditCoursesAndGroupsPage()
            : base(false)
		{
            InitializeComponent();

            //Setup courses list view
            _CourseEventsCollection = new ObservableCollection<SchemaCourseEventWithGroups>();
            _CoursesListView.ItemsSource = _CourseEventsCollection;
            _CoursesListView.ItemTemplate = new DataTemplate(typeof(Schema.CourseFirstCell));
            // Setting SelectedItem to null at the end of this handler raises ItemSelected again
            // with a null item, which the early return below ignores.
            _CoursesListView.ItemSelected += async (sender, e) =>
            {
                // Clear selection.
                if (e.SelectedItem == null) return;

                // Cast to the base type because the list holds both real courses and the show-all
                // marker row.
                var course = (SchemaCourseEvent)e.SelectedItem;

                if (course is SchemaCourseEventShowAll)
                {
                    _ShowAllCourses = true;

                    // Redraws from the cached list; with _ShowAllCourses now true the Selected
                    // filter is skipped, so every course appears and the marker row is gone.
                    UpdateGuiWithCourseEvents(_CourseEvents);
                }
                else
                {
                    var page = new SchemaCourseInfoPage(course, false);

                    await Navigation.PushAsync(page);
                }

                // Clearing the selection lets the same row be tapped again later.
                _CoursesListView.SelectedItem = null;
            };

            //Setup groups list view
            _StudentGroupsCollection = new ObservableCollection<SchemaStudentGroup>();
            _GroupsListView.ItemsSource = _StudentGroupsCollection;
            _GroupsListView.ItemTemplate = new DataTemplate(typeof(Schema.RootGroupFirstCell));
            _GroupsListView.ItemSelected += async (sender, e) =>
            {
                // Clear selection.
                if (e.SelectedItem == null)
                    return;

                var group = (SchemaStudentGroup)e.SelectedItem;

                // Only a group that has child groups and whose IsRegisteredOnProgram compares
                // equal to true opens the child-group editor; any other group opens its info page.
                if (group.HasChildStudentGroups && group.IsRegisteredOnProgram == true)
				{
                    var page = new SchemaChildGroupsEditorPage(group, false);
                    await Navigation.PushAsync(page);
				}
				else
				{
					var page = new SchemaGroupInfoPage(group, false);

					await Navigation.PushAsync(page);
				}

				_GroupsListView.SelectedItem = null;
			};

            // Add event listener for try again button.
            var tryAgainButton = new Button
            {
                Text = PriroBexResources.Action_TryAgain,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center
            };
			// The button stays disabled while the reload runs, so repeated taps cannot start
			// overlapping loads.
			tryAgainButton.Clicked += async (sender, e) => 
			{
                tryAgainButton.IsEnabled = false;
                await LoadAsync();
                tryAgainButton.IsEnabled = true;
			};
			_ErrorViewTryAgainButtonLayout.Children.Add(tryAgainButton);

            // Add event listener for login button.
            var loginButton = new Button
            {
                Text = PriroBexResources.Label_Login,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center
            };
			loginButton.Clicked += (sender, e) => 
			{
                // Only asks for the login view; the reload happens when UserLoginStatusDidChange
                // is later called on this page.
                ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage();
			};
			_ErrorLogInViewLoginButtonLayout.Children.Add(loginButton);

            // Order of the extra buttons in _ExtraButtonsLayout: schedule button (when a schema is
            // built), subscribe button, then on iOS the calendar disclaimer and the Google
            // Calendar section.
            AddShowScheduleButton();
            AddSubscribeButtonToLayout();

            if (Device.RuntimePlatform == Device.iOS)
            {
                AddIosCalDisclaimer();
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                AddGoogleCalSubscribeButtonToLayout();
            }

            AddCoursesToolbarButtons();
            AddGroupsToolbarButtons();

            _SaveToolbarItem = new ToolbarItem(PriroBexResources.Action_Save, "ic_save_white.png", async () => 
			{
				await SaveAsync();
			});

            _HelpToolbarItem = new ToolbarItem(PriroBexResources.Action_Help, "ic_help_outline_white.png", () => 
			{
                Navigation.PushModalAsync(new EvdevanNavPage(new SchemaHelpPage()));
			});


            ToolbarItems.Add(_HelpToolbarItem);

			// The page starts in the loading state until the first LoadAsync from OnAppearing
			// finishes.
			ChangeVisibleView(VisibleView.LoadingView);
		}

        /// <summary>
        /// Any change of login state triggers a fresh load, which can move the page out of the
        /// login-error view.
        /// </summary>
        public override void UserLoginStatusDidChange(bool loggedin)
        {
            base.UserLoginStatusDidChange(loggedin);

            // Starts the load without awaiting it, so this override returns at once.
            LoadAsync().Forget();
        }


        /// <summary>
        /// Reloading on every appearance makes changes made on pushed editor and search pages show
        /// when the user comes back.
        /// </summary>
        protected override void OnAppearing()
		{
			base.OnAppearing();

            LoadAsync().Forget();

            // Add event listener after it has appeared in case the content of the page has changed.
            Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Remove event listener after page has disappeared.
            Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
        }

        /// <summary>
        /// Redraws straight from the pushed data, without the loading view or the error handling of
        /// LoadAsync.
        /// </summary>
        private void OnMyCriteriaUpdated(object sender, EventData<SchemaMyCriteria> eventArgs)
        {
            LoadInternal(eventArgs.Data);
        }

		/// <summary>
		/// Exactly one of the four layouts ends visible; the list layout is also attached to or
		/// detached from _RootViewLayout, not just hidden.
		/// </summary>
		private void ChangeVisibleView(VisibleView visibleView)
		{
			_LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
			_ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
			_ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;

            _ListViewLayout.IsVisible = visibleView == VisibleView.ListView;

            if (visibleView == VisibleView.ListView)
                _RootViewLayout.Children.Add(_ListViewLayout);
            else
                _RootViewLayout.Children.Remove(_ListViewLayout);
		}

		/// <summary>
		/// _HasGroups is set first because UpdateGuiWithCourseEvents reads it to decide whether to
		/// filter courses.
		/// </summary>
		private void UpdateGui(List<SchemaCourseEventWithGroups> courseEvents, List<SchemaStudentGroupWithCourseEvents> studentGroups)
		{
			_HasGroups = studentGroups != null && studentGroups.Count > 0;

			UpdateGuiWithCourseEvents(courseEvents);
			UpdateGuiWithStudentGroups(studentGroups);
		}

		/// <summary>
		/// Example: 5 courses, 2 of them Selected, groups present and show-all not yet tapped gives
		/// 3 rows: the 2 selected courses plus the show-all row. If all 5 are Selected no marker is
		/// added; with no groups or after show-all, all 5 are listed unfiltered.
		/// </summary>
		private void UpdateGuiWithCourseEvents(List<SchemaCourseEventWithGroups> courseEvents)
		{
			_CourseEvents = courseEvents;

			List<SchemaCourseEventWithGroups> selectedCourseEvents = null;

			if (_ShowAllCourses || !_HasGroups)
			{
				selectedCourseEvents = courseEvents;
			}
			else
			{
				selectedCourseEvents = courseEvents.Where(x => x.Selected).ToList();

				if (selectedCourseEvents.Count < courseEvents.Count)
				{
					selectedCourseEvents.Add(new SchemaCourseEventShowAll());
				}
			}

			_CourseEventsCollection.Clear();

			// A null or empty result shows the placeholder instead of the list.
			if (selectedCourseEvents != null && selectedCourseEvents.Any())
			{
				foreach (var ce in selectedCourseEvents)
				{
					_CourseEventsCollection.Add(ce);
				}

				_CoursesListWrapper.IsVisible = true;
				_CoursesListPlaceholder.IsVisible = false;

                // Removing and then adding leaves _CoursesListView in the wrapper exactly once, as
                // its last child.
                _CoursesListWrapper.Children.Remove(_CoursesListView);
				_CoursesListWrapper.Children.Add(_CoursesListView);
			}
			else
			{
				_CoursesListWrapper.IsVisible = false;
				_CoursesListPlaceholder.IsVisible = true;
			}
		}

		/// <summary>
		/// A group is listed when it is Selected or has no parent group, so unselected child groups
		/// are hidden. The wrapper is shown as soon as the input list is non-empty, even if no
		/// group passes the filter.
		/// </summary>
		private void UpdateGuiWithStudentGroups(List<SchemaStudentGroupWithCourseEvents> studentGroups)
		{
			_StudentGroupsCollection.Clear();

			if (studentGroups != null && studentGroups.Any())
			{
				foreach (var sg in studentGroups)
				{
					if (sg.Selected || !sg.HasParentStudentGroup)
					{
						_StudentGroupsCollection.Add(sg);
					}

					_GroupsListWrapper.IsVisible = true;
					_GroupsListPlaceholder.IsVisible = false;

                    _GroupsListWrapper.Children.Remove(_GroupsListView);
					_GroupsListWrapper.Children.Add(_GroupsListView);

				}
			}
			else
			{
                _GroupsListWrapper.IsVisible = false;
				_GroupsListPlaceholder.IsVisible = true;
			}
		}

		/// <summary>
		/// Fetches the criteria and shows the list, or on failure shows the login view for a 401
		/// and the error view with a message for anything else.
		/// </summary>
		private async Task LoadAsync()
		{
			ChangeVisibleView(VisibleView.LoadingView);

			Exception fault = null;

			try
			{
				// LoadInternal runs before the switch to the list view, so an exception while
				// filling the lists also ends in the error handling below.
				LoadInternal(await Controller.GetMyCriteriaViewModelAsync());

				ChangeVisibleView(VisibleView.ListView);
			}
			catch (HttpClientException ex)
			{
				fault = ex;
			}
			catch (Exception ex)
			{
				fault = ex;
			}

			// Both catch blocks only record the exception so that this one block handles HTTP and
			// other failures the same way.
			if (fault != null)
			{
				bool isUnauthorized = false;
				// The default message; for HTTP failures HandleAppProxyHttpClientException sets it
				// through its out parameter.
				string errorMessage = SchemaResources.Message_CoursesSearchError;

				if (fault is HttpClientException)
				{
					// A 401 sends the user to the login view instead of showing a message.
					if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized) // Unauthorized.
					{
						isUnauthorized = true;
					}

					HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out errorMessage);
				}

				// Runs for every fault, HTTP or not, with Warning severity.
				HttpUtil.HandleExceptionAfterHttpRequest(fault, Util.Severity.Warning);

				if (isUnauthorized)
				{
					ChangeVisibleView(VisibleView.ErrorLogInView);
				}
				else
				{
					_ErrorViewLayoutErrorLabel.Text = errorMessage;
					ChangeVisibleView(VisibleView.ErrorView);
				}
			}
		}

        /// <summary>
        /// A null view model gives null for both lists, so UpdateGui shows both placeholders and
        /// sets _HasGroups to false.
        /// </summary>
        private void LoadInternal(SchemaMyCriteria myCriteriaViewModel)
        {
            var courseEvents = myCriteriaViewModel == null ? null : myCriteriaViewModel.CourseEvents;
            var studentGroups = myCriteriaViewModel == null ? null : myCriteriaViewModel.StudentGroups;

            UpdateGui(courseEvents, studentGroups);
        }

		/// <summary>
		/// Shows a spinner, saves the criteria with the silent variant, reloads the page, and hides
		/// the spinner in the finally block on success and failure alike.
		/// </summary>
		private async Task SaveAsync()
		{
			Exception faulted = null;

			try
			{
				UserDialogs.Instance.ShowLoading(PriroBexResources.Label_Saving);

				try
				{
                    await ServiceFactory.Instance.ScheduleService.SaveCriteriaAndFetchUrlSilentAsync();

					// The reload happens inside the spinner's scope; LoadAsync catches the
					// exceptions of its own fetch, so those do not reach the save error dialog
					// below.
					await LoadAsync();
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
			catch (HttpClientException ex)
			{
				faulted = ex;
			}
			catch (Exception ex)
			{
				faulted = ex;
			}

			if (faulted != null)
			{
				// Stays null unless set by the HTTP handler's out parameter or by the non-HTTP
				// branch.
				string errorMessage = null;

				if (faulted is HttpClientException)
				{
					HttpUtil.HandleAppProxyHttpClientException((HttpClientException)faulted, out errorMessage);
				}
				else
				{
					errorMessage = SchemaResources.Error_WhileSavingCriteria;
				}

				HttpUtil.HandleExceptionAfterHttpRequest(faulted, Util.Severity.Warning);

				await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);
			}
		}

        /// <summary>
        /// Saves the criteria and fetches the subscription URL under a spinner; any exception or an
        /// empty URL ends in an error alert and returns before any subscription step.
        /// </summary>
        private async Task PerformPlatformDependentSubscribe(bool presentGoogleCalendarPage = false)
		{
			string url = null;
			Exception faulted = null;

			try
			{
                UserDialogs.Instance.ShowLoading(SchemaResources.Label_BuildingSchedulePleaseWait);

				try
				{
                    // Unlike SaveAsync this uses the variant that returns the subscription URL.
                    url = await ServiceFactory.Instance.ScheduleService.SaveCriteriaAndFetchUrlAsync();
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
			catch (HttpClientException ex)
			{
				faulted = ex;
			}
			catch (Exception ex)
			{
				faulted = ex;
			}

			if (faulted != null)
			{
				string errorMessage = null;

				if (faulted is HttpClientException)
				{
					HttpUtil.HandleAppProxyHttpClientException((HttpClientException)faulted, out errorMessage);
				}
				else
				{
					errorMessage = SchemaResources.Error_WhileSavingCriteriaAndCreatingSubscription;
				}

				HttpUtil.HandleExceptionAfterHttpRequest(faulted, Util.Severity.Warning);

				await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);

				return;
			}

			// Null and empty both count as no URL.
			if (string.IsNullOrEmpty(url))
			{
				string errorMessage = SchemaResources.Error_UnexpectedNullSubscriptionLink;

				await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);

				return;
			}

            await PlatformDependentSubscribe(url, presentGoogleCalendarPage);
		}

        /// <summary>
        /// Tests the schedule proxy for the URL first. On failure, only the iOS direct-calendar
        /// path asks the user whether to go on; the Google Calendar path and Android continue and
        /// get the test result passed to their page.
        /// </summary>
        private async Task PlatformDependentSubscribe(string url, bool presentGoogleCalendarPage)
        {
            var testResult = await ServiceFactory.Instance.ScheduleService.TryScheduleProxy(url);

            if (testResult != TryScheduleProxyResult.Success)
            {
                if (Device.OS == TargetPlatform.iOS && presentGoogleCalendarPage == false)
                {
                    //Ask the user if they want to continue even if the schedule proxy server seems to be broken
                    var errorMessage = "";

                    // Connectivity and temporary errors share one message; every other failure
                    // result gets the unknown-error message.
                    switch (testResult)
                    {
                        case TryScheduleProxyResult.ConnectivityError:
                        case TryScheduleProxyResult.TemporaryError:
                            errorMessage = SchemaResources.Error_UnavailableScheduleProxyDialog;
                            break;
                        default:
                            errorMessage = SchemaResources.Error_UnavailableScheduleProxyUnknownErrorDialog;
                            break;
                    }

                    // DisplayAlert with accept and cancel buttons returns true only for the accept
                    // ("Try") button; any other answer returns without subscribing.
                    var answer = await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Action_Try, PriroBexResources.Action_Cancel);

                    if (!answer)
                    {
                        return;
                    }
                }
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                if (presentGoogleCalendarPage)
                {
                    // On iOS the Google Calendar path pushes AndroidSubscribeScheduleViaWebPage,
                    // passing both the URL and the proxy test result.
                    var page = new AndroidSubscribeScheduleViaWebPage(url, testResult);

                    await Navigation.PushAsync(page);
                }
                else
                {
                    // Only the scheme is replaced with webcal, so host and path of the fetched URL
                    // stay as they are; the device then opens that URI.
                    var uriBuilder = new UriBuilder(url);
                    uriBuilder.Scheme = "webcal";

                    Device.OpenUri(uriBuilder.Uri);
                }
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                // Android always pushes the subscribe page, whatever the proxy test returned;
                // platforms other than iOS and Android do nothing here.
                await Navigation.PushAsync(new AndroidSubscribeSchedulePage(url, testResult));
            }
        }

		/// <summary>
		/// HasBuiltSchema is read once, when the page is built, so the button does not appear or
		/// vanish on later loads.
		/// </summary>
		private void AddShowScheduleButton()
		{
			if (ServiceFactory.Instance.FeatureService.HasBuiltSchema)
			{
                var showScheduleButton = UiUtil.CreateMediumButton(SchemaResources.Action_ToSchedule);
                showScheduleButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                showScheduleButton.VerticalOptions = LayoutOptions.CenterAndExpand;

                showScheduleButton.Clicked += async (sender, e) =>
                {
                    showScheduleButton.IsEnabled = false;
                    await ShowScheduleEventsListPageAsync();
                    showScheduleButton.IsEnabled = true;
                };

                _ExtraButtonsLayout.Children.Add(showScheduleButton);
			}
		}

		private void AddSubscribeButtonToLayout()
		{
            var subscribeButton = new Button
            {
                Text = SchemaResources.Action_SubscribeSchedule,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Disabled while the subscribe flow runs so a second tap cannot start another save and
            // URL fetch.
            subscribeButton.Clicked += async (sender, e) => 
			{
                subscribeButton.IsEnabled = false;
                await PerformPlatformDependentSubscribe();
                subscribeButton.IsEnabled = true;
			};

            // Android gets its own colors, font and padding; FontSize is set to the same medium
            // size as above.
            if (Device.OS == TargetPlatform.Android)
            {
                subscribeButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                subscribeButton.TextColor = EvdevanColors.AndroidButtonTextColor;
                subscribeButton.FontFamily = "Roboto";
                subscribeButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                subscribeButton.Padding = new Thickness(8, 0);
            }

            _ExtraButtonsLayout.Children.Add(subscribeButton);
		}

        /// <summary>
        /// Adds a padded stack with two small centered disclaimer labels to the extra buttons area;
        /// the stack is added before it is filled.
        /// </summary>
        private void AddIosCalDisclaimer()
        {
            StackLayout stack = new StackLayout();
            _ExtraButtonsLayout.Children.Add(stack);
            stack.Padding = new Thickness(0, 24, 0, 0);

            var label = new Label()
            {
                Text = SchemaResources.Message_IosCalendarBugDisclaimer1,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stack.Children.Add(label);


            var label2 = new Label()
            {
                Text = SchemaResources.Message_IosCalendarBugDisclaimer2,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stack.Children.Add(label2);
        }

        /// <summary>
        /// Adds a padded stack holding an explanatory label followed by the Google Calendar
        /// subscribe button.
        /// </summary>
        private void AddGoogleCalSubscribeButtonToLayout()
        {
            var addToGoogleButton = new Button
            {
                Text = SchemaResources.Action_SubscribeScheduleToGoogleCalendar,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            addToGoogleButton.Clicked += async (sender, e) => 
			{
                addToGoogleButton.IsEnabled = false;
                // With presentGoogleCalendarPage true the flow pushes the web subscribe page and
                // skips the iOS confirmation dialog on a failed proxy test.
                await PerformPlatformDependentSubscribe(presentGoogleCalendarPage:true);
                addToGoogleButton.IsEnabled = true;
			};

            StackLayout stack = new StackLayout();
            _ExtraButtonsLayout.Children.Add(stack);
            stack.Padding = new Thickness(0, 24, 0, 0);

            var label = new Label()
            {
                Text = SchemaResources.Message_GoogleCalIOS,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stack.Children.Add(label);

            stack.Children.Add(addToGoogleButton);
        }

		/// <summary>
		/// Builds the course edit and search buttons: text buttons on iOS, icon buttons elsewhere;
		/// the course toolbar layout receives the search button.
		/// </summary>
		private void AddCoursesToolbarButtons()
		{
			Button editButton = null;

            if (Device.RuntimePlatform == Device.iOS)
			{
                editButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Edit);
                editButton.VerticalOptions = LayoutOptions.End;
			}
			else
			{
                // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order;
                // this branch never runs on iOS, so Android gets the white icon and other
                // platforms no image.
                editButton = UiUtil.CreateImageButton(imageName: Device.OnPlatform("ic_mode_edit.png", "ic_mode_edit_white.png", null));

                if (Device.RuntimePlatform == Device.Android)
                {
                    editButton.WidthRequest = 48;
                    editButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				}
			}

			// Each button is disabled until the pushed page's PushAsync completes, so quick
			// repeated taps push one page.
			editButton.Clicked += async (sender, e) =>
			{
                editButton.IsEnabled = false;
                await ShowCoursesEditorAsync();
                editButton.IsEnabled = true;
			};

			Button searchButton = null;

			if (Device.RuntimePlatform == Device.iOS)
			{
                searchButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Search);
                searchButton.VerticalOptions = LayoutOptions.End;
			}
			else
			{
                searchButton = UiUtil.CreateImageButton(imageName: Device.OnPlatform("ic_search.png", "ic_search_white.png", null));

                if (Device.RuntimePlatform == Device.Android)
                {
                    searchButton.WidthRequest = 48;
                    searchButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				}
			}

			searchButton.Clicked += async (sender, e) =>
			{
                searchButton.IsEnabled = false;
				await ShowSearchPageAsync();
                searchButton.IsEnabled = true;
			};

            _CoursesToolbarButtonLayout.Children.Add(searchButton);
		}

        /// <summary>
        /// Each of these helpers creates a new page and pushes it; changes made there appear when
        /// this page reappears and reloads.
        /// </summary>
        private async Task ShowCoursesEditorAsync()
		{
			var page = new SchemaCoursesEditorPage();

			await Navigation.PushAsync(page);
		}

        private async Task ShowSearchPageAsync()
		{
			var page = new SchemaCoursesSearchPage();

			await Navigation.PushAsync(page);
		}

		private async Task ShowSearchGroupsPageAsync()
		{
			var page = new SchemaGroupsSearchPage();

			await Navigation.PushAsync(page);
		}

		private async Task ShowScheduleEventsListPageAsync()
		{
			var page = new SchemaEventsListPage();

			await Navigation.PushAsync(page);
		}

		/// <summary>
		/// Same pattern as the course buttons, for groups: edit opens the groups editor and the
		/// search button, added to the group toolbar layout, opens group search.
		/// </summary>
		private void AddGroupsToolbarButtons()
		{
			Button editButton = null;

			if (Device.RuntimePlatform == Device.iOS)
			{
                editButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Edit);
                editButton.VerticalOptions = LayoutOptions.End;
			}
			else
			{
                editButton = UiUtil.CreateImageButton(imageName: Device.OnPlatform("ic_mode_edit.png", "ic_mode_edit_white.png", null));

                if (Device.RuntimePlatform == Device.Android)
                {
                    editButton.WidthRequest = 48;
                    editButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				}
			}

			editButton.Clicked += async (sender, e) =>
			{
                editButton.IsEnabled = false;
                await ShowGroupsEditorAsync();
                editButton.IsEnabled = true;
			};

			Button searchGroupsButton = null;

			if (Device.RuntimePlatform == Device.iOS)
			{
                searchGroupsButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Search);
                searchGroupsButton.VerticalOptions = LayoutOptions.End;
			}
			else
			{
                searchGroupsButton = UiUtil.CreateImageButton(imageName: Device.OnPlatform("ic_search.png", "ic_search_white.png", null));

                if (Device.RuntimePlatform == Device.Android)
                {
                    searchGroupsButton.WidthRequest = 48;
                    searchGroupsButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				}
			}

			searchGroupsButton.Clicked += async (sender, e) =>
			{
                searchGroupsButton.IsEnabled = false;
                await ShowSearchGroupsPageAsync();
                searchGroupsButton.IsEnabled = true;
			};

            _GroupsToolbarButtonLayout.Children.Add(searchGroupsButton);
		}

        private async Task ShowGroupsEditorAsync()
		{
			var page = new SchemaGroupsEditorPage();

			await Navigation.PushAsync(page);
		}
	}
}
