/*
 * Page for one schedule course event, opened either from a search, with Cancel and Add buttons, or
 * from the user's own criteria, with a switch bound to Selected. The view model, the group rows
 * and the switch all point at _CourseEvent; when the controller publishes updated criteria, the
 * page swaps in the matching updated event and rebinds them. Change subscriptions are made in
 * OnAppearing and dropped in OnDisappearing, and criteria are saved through the controller each
 * time the page disappears. Selecting the event removes a search page that sits directly beneath
 * this page from the navigation stack.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public partial class SchemaCourseInfoPage : SafeContentPage
	{
		private ScheduleController Controller = ScheduleController.Instance;
		SchemaCourseEvent _CourseEvent;
		bool _FromSearch;
		/// <summary>
		/// Set on first appearance; before that, a criteria update swaps the event but leaves the
		/// subscriptions and group rows to OnAppearing.
		/// </summary>
		bool _HasAppeared = false;
		/// <summary>
		/// Created only when the page is not opened from search, and null otherwise.
		/// </summary>
		Switch _OnOffSwitch;

		public SchemaCourseInfoPage(SchemaCourseEvent courseEvent, bool fromSearch = false)
		{
			_CourseEvent = courseEvent;
			InitializeComponent();
			_FromSearch = fromSearch;
			BindingContext = new SchemaCourseInfoViewModel(courseEvent, fromSearch);
			// Criteria are saved on every disappearance, not only when the page is popped.
			Disappearing += (sender, e) => Controller.TrySaveCriteria();
			AddBottomButtons();
			// Subscribing here means updates that arrive before the first appearance are also
			// applied.
			Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_HasAppeared = true;
			// Removing before adding keeps a single registration, whether the constructor's
			// subscription is still active or OnDisappearing has already dropped it.
			Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
			Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
			SubscribeToChangeEvents();
			// Rows are rebuilt on each appearance so they bind to the groups of the current
			// _CourseEvent.
			_SelectableGroupRowViewListLayout.Children.Clear();
			AddGroupViews();
		}

		private void SubscribeToChangeEvents()
		{
			_CourseEvent.PropertyChanged += OnSchemaObjectPropertyChanged;
			if (_CourseEvent is SchemaCourseEventWithGroups)
			{
				var studentGroups = (_CourseEvent as SchemaCourseEventWithGroups).StudentGroups;
				if (studentGroups != null)
				{
					foreach (var studentGroup in studentGroups)
					{
						studentGroup.PropertyChanged += OnSchemaObjectPropertyChanged;
					}
				}
			}
		}

		private void UnsubscribeToChangeEvents()
		{
			_CourseEvent.PropertyChanged -= OnSchemaObjectPropertyChanged;
			if (_CourseEvent is SchemaCourseEventWithGroups)
			{
				var studentGroups = (_CourseEvent as SchemaCourseEventWithGroups).StudentGroups;
				if (studentGroups != null)
				{
					foreach (var studentGroup in studentGroups)
					{
						studentGroup.PropertyChanged -= OnSchemaObjectPropertyChanged;
					}
				}
			}
		}

		private void OnSchemaObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only changes to Selected matter here, and the count check keeps the index below from
			// going negative.
			if ("Selected".Equals(e.PropertyName) && Navigation.NavigationStack.Count >= 2)
			{
				// This is the page just below this one; with the stack [root, search, info] it is
				// index 1.
				var coursesSearchPage = Navigation.NavigationStack.ElementAt(Navigation.NavigationStack.Count - 2);
				if (coursesSearchPage is SchemaCoursesSearchPage)
					Navigation.RemovePage(coursesSearchPage);
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
			UnsubscribeToChangeEvents();
		}

		private void OnMyCriteriaUpdated(object sender, EventData<SchemaMyCriteria> eventArgs)
		{
			// Pages opened from search keep their own event and ignore criteria updates.
			if (!_FromSearch)
			{
				SchemaCourseEvent updatedCourseEvent = null;
				if (_CourseEvent is SchemaCourseEventWithGroups)
				{
					// An event with groups is matched by ExtID among the updated criteria's
					// top-level course events.
					updatedCourseEvent = eventArgs.Data.CourseEvents.Where(x => x.ExtID.Equals(_CourseEvent.ExtID)).FirstOrDefault();
				}
				else if (_CourseEvent is SchemaCourseEventLeaf)
				{
					// A leaf is found by first locating its parent student group by ExtID and then
					// the course event under it; a missing group gives null, and no swap happens.
					updatedCourseEvent = eventArgs.Data.StudentGroups.Where(x => x.ExtID.Equals(((SchemaCourseEventLeaf)_CourseEvent).ParentStudentGroup.ExtID)).FirstOrDefault()?.CourseEvents.Where(x => x.ExtID.Equals(_CourseEvent.ExtID)).FirstOrDefault();
				}

				if (updatedCourseEvent != null)
				{
					// The old objects are unsubscribed before being replaced so they no longer
					// call this page.
					UnsubscribeToChangeEvents();
					_CourseEvent = updatedCourseEvent;
					BindingContext = new SchemaCourseInfoViewModel(_CourseEvent, _FromSearch);
					if (_HasAppeared)
					{
						SubscribeToChangeEvents();
						_SelectableGroupRowViewListLayout.Children.Clear();
						AddGroupViews();
					}
					// Rebinding the switch makes it read and write Selected on the new event
					// object.
					if (_OnOffSwitch != null)
						_OnOffSwitch.BindingContext = _CourseEvent;
				}
			}
		}

		private void AddGroupViews()
		{
			// Only events with groups get rows, one row per student group.
			if (_CourseEvent is SchemaCourseEventWithGroups && (_CourseEvent as SchemaCourseEventWithGroups).StudentGroups != null)
			{
				foreach (SchemaStudentGroup studentGroup in (_CourseEvent as SchemaCourseEventWithGroups).StudentGroups)
				{
					SelectableGroupRowView selectableGroupRowView = new SelectableGroupRowView()
					{
						BindingContext = studentGroup
					};
					_SelectableGroupRowViewListLayout.Children.Add(selectableGroupRowView);
				}
			}
		}

		private void AddOnOffSwitch()
		{
			var courseLabel = new Label()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				Text = SchemaResources.Label_ChooseCourse
			};
			_OnOffSwitch = new Switch()
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			_OnOffSwitch.BindingContext = _CourseEvent;
			// Switch.IsToggled binds two-way by default, so toggling the switch writes Selected
			// back to the event.
			_OnOffSwitch.SetBinding(Switch.IsToggledProperty, "Selected", BindingMode.Default);

			_ButtonLayout.Children.Add(courseLabel);
			_ButtonLayout.Children.Add(_OnOffSwitch);
		}

		private void AddBottomButtons ()
		{
			_ButtonLayout.Children.Clear();
			// Outside search, the page shows the switch instead of the two buttons.
			if (!_FromSearch)
			{
				AddOnOffSwitch();
				return;
			}
			var cancelButton = UiUtil.CreateLargeButton(PriroBexResources.Action_Cancel);
			cancelButton.Clicked += async (sender, e) =>
			{
				// Cancel undoes any selection before going back.
				if (_CourseEvent.Selected)
				{
					_CourseEvent.Selected = false;
				}
				await Navigation.PopAsync();
			};

			var addButton = UiUtil.CreateLargeButton(PriroBexResources.Action_Add);
			addButton.Clicked += async (sender, e) => 
			{
				if (!_CourseEvent.Selected)
				{
					_CourseEvent.Selected = true;
				}
				// The search page is removed before popping, so going back skips past it.
				RemoveSearchPageFromNavigationStack();
				await Navigation.PopAsync();
			};
			_ButtonLayout.Children.Add(cancelButton);
			_ButtonLayout.Children.Add(addButton);
		}

		private void RemoveSearchPageFromNavigationStack()
		{
			if (Navigation.NavigationStack.Count >= 2)
			{
				var coursesSearchPage = Navigation.NavigationStack.ElementAt(Navigation.NavigationStack.Count - 2);
				if (coursesSearchPage is SchemaCoursesSearchPage)
					Navigation.RemovePage(coursesSearchPage);
			}
		}
	}
}
