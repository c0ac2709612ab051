/*
 * Shows one student group's details and lets the user select it. Normally this uses a switch bound
 * to the group's Selected flag; when the page is opened from a search it uses Cancel and Add
 * buttons instead. SchemaGroupInfoViewModel exposes read-only group values for the XAML bindings.
 * While the page is shown it listens for ScheduleController criteria updates and, unless opened
 * from search, swaps in the matching group and rebuilds the view model, course rows and switch
 * binding. Controller.TrySaveCriteria runs each time the page disappears.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Service;

using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace PriroBex.Core.Presentation
{
    /// <summary>
    /// Raises no change notifications, so the page replaces the whole view model when the group
    /// changes.
    /// </summary>
    class SchemaGroupInfoViewModel
    {
        private SchemaStudentGroup _StudentGroup;

        internal SchemaGroupInfoViewModel(SchemaStudentGroup studentGroup)
        {
            _StudentGroup = studentGroup;
        }

        public string GroupName
        {
            get { return _StudentGroup.LocalizedGroupName; }
        }

        public string GroupCode
        {
            get { return _StudentGroup.GroupCode; }
        }

        /// <summary>
        /// True only for a group with course events whose list is non-null and non-empty; a leaf
        /// group, a null list or an empty list give false.
        /// </summary>
        public bool HasCourses
        {
            get
            {
                if (_StudentGroup is SchemaStudentGroupWithCourseEvents)
                {
                    var group = _StudentGroup as SchemaStudentGroupWithCourseEvents;
                    if(group.CourseEvents != null && group.CourseEvents.Count > 0)
                    {
                        return true;
                    }
                }
                return false; 
            }
        }

        public bool HasNoCourses
        {
            get { return !HasCourses; }
        }
            
    }

    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SchemaGroupInfoPage : SafeContentPage
    {
        private SchemaStudentGroup _StudentGroup;
        private bool _FromSearch;

        private ScheduleController Controller = ScheduleController.Instance;

        private Switch _OnOffSwitch;

        public SchemaGroupInfoPage(SchemaStudentGroup studentGroup, bool fromSearch = false)
        {
            _StudentGroup = studentGroup;
            InitializeComponent();

            _FromSearch = fromSearch;

            BindingContext = new SchemaGroupInfoViewModel(studentGroup);

            AddCourseViews();
            AddBottomButtons();

            // Also subscribed in OnAppearing, which removes the handler before adding it so that
            // it is attached only once.
            Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
            Disappearing += (sender, e) => 
            {
                Controller.TrySaveCriteria();
            };          

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
            Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
        }

        protected override void OnDisappearing (){
            base.OnDisappearing ();
            // OnAppearing subscribes again, so updates rebuild the page only while it is visible.
            Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
        }

        private void OnMyCriteriaUpdated(object sender, PriroBex.Core.Util.EventData<SchemaMyCriteria> eventArgs)
        {
            // A page opened from search ignores criteria updates.
            if (!_FromSearch)
            {
                SchemaStudentGroup updatedGroup = null;
                if (_StudentGroup is SchemaStudentGroupWithCourseEvents)
                {
                    // Matching by ExtID finds the group among the objects carried by the update.
                    updatedGroup = eventArgs.Data.StudentGroups.Where(x => x.ExtID.Equals(_StudentGroup.ExtID)).FirstOrDefault();
                }
                else if (_StudentGroup is SchemaStudentGroupLeaf)
                {
                    // A leaf is found through its parent. For leaf G2 under course event C1, the
                    // code finds C1 in the new course events and then G2 among its groups. If C1
                    // is missing, the null-conditional gives null and the page stays unchanged.
                    updatedGroup = (eventArgs.Data.CourseEvents
                        .Where(x => x.ExtID.Equals(((SchemaStudentGroupLeaf)_StudentGroup).ParentCourseEvent.ExtID))
                        .FirstOrDefault())?.StudentGroups.Where(x => x.ExtID.Equals(_StudentGroup.ExtID)).FirstOrDefault();
                }

                if (updatedGroup != null)
                {
                    _StudentGroup = updatedGroup;
                    // A new view model makes the bindings read the new group's values; the rows
                    // are cleared before re-adding so they are not duplicated.
                    BindingContext = new SchemaGroupInfoViewModel(_StudentGroup);
                    _SelectableCourseRowViewListLayout.Children.Clear();
                    AddCourseViews();

                    if (_OnOffSwitch != null)
                    {
                        // Points the switch's Selected binding at the new group object.
                        _OnOffSwitch.BindingContext = _StudentGroup;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per course event, bound to that course; other group types and a null list
        /// add nothing.
        /// </summary>
        private void AddCourseViews()
        {
            if (_StudentGroup is SchemaStudentGroupWithCourseEvents)
            {
                List<SchemaCourseEvent> courseEvents = (_StudentGroup as SchemaStudentGroupWithCourseEvents).CourseEvents;

                if (courseEvents != null)
                {
                    foreach (var course in courseEvents)
                    {
                        var selectableCourseRowView = new SelectableCourseRowView()
                        {
                            BindingContext = course
                        };

                        _SelectableCourseRowViewListLayout.Children.Add(selectableCourseRowView);
                    }
                }
            }
        }

        private void AddOnOffSwitch()
        {

            string Message = ((SchemaGroupInfoViewModel)BindingContext).HasCourses ? SchemaResources.Label_ChooseAllCourses : SchemaResources.Label_ChooseGroup;

            var infoLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Message
            };

            _OnOffSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            _OnOffSwitch.BindingContext = _StudentGroup;
            // Switch.IsToggled binds two-way by default, so flipping the switch writes the group's
            // Selected flag.
            _OnOffSwitch.SetBinding(Switch.IsToggledProperty, "Selected");

            _ButtonLayout.Children.Add(infoLabel);
            _ButtonLayout.Children.Add(_OnOffSwitch);
        }

        private void AddBottomButtons()
        {

            _ButtonLayout.Children.Clear();

            if (!_FromSearch)
            {
                AddOnOffSwitch();
                return;
            }

            var cancelButton = UiUtil.CreateLargeButton(PriroBexResources.Action_Cancel);

            cancelButton.Clicked += async (sender, e) =>
            {
                // Cancel clears any selection made while viewing the group, then returns to the
                // previous page.
                if (_StudentGroup.Selected)
                {
                    _StudentGroup.Selected = false;
                }
                await Navigation.PopAsync();
            };

            var addButton = UiUtil.CreateLargeButton(PriroBexResources.Action_Add);

            addButton.Clicked += async (sender, e) =>
            {
                if (!_StudentGroup.Selected)
                {
                    _StudentGroup.Selected = true;
                }
                // Add marks the group selected and removes the search pages beneath this one, so
                // the pop goes back past the search.
                RemoveSearchPageFromNavigationStack();
                await Navigation.PopAsync();
            };

            _ButtonLayout.Children.Add(cancelButton);
            _ButtonLayout.Children.Add(addButton);
        }

        private void RemoveSearchPageFromNavigationStack()
        {
            SchemaGroupsSearchPage searchPage = null;
            // Page might have been created from search page.
            SchemaChildGroupsEditorPage childGroupsEditorPage = null;
            // Scans the whole stack and keeps the last match of each type, so at most one search
            // page and one child groups editor page are removed.
            foreach(var page in Navigation.NavigationStack)
            {
                if(page is SchemaGroupsSearchPage)
                {
                    searchPage = (SchemaGroupsSearchPage)page;
                }

                if(page is SchemaChildGroupsEditorPage)
                {
                    childGroupsEditorPage = (SchemaChildGroupsEditorPage)page;
                }
            }

            if(childGroupsEditorPage != null)
            {
                Navigation.RemovePage(childGroupsEditorPage);
            }

            if (searchPage != null )
            {
                Navigation.RemovePage(searchPage);
            }
        }

    }
}
