/*
 * Lists a student group followed by its child groups, and opens a group's info page when a row is
 * tapped. While the page is subscribed to the controller's criteria-update event, each update
 * refreshes the list from the matching group, unless the page was opened from search. The
 * subscription is made in the constructor and removed in OnDisappearing only when this page is
 * still the last entry of the navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Schema;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Microsoft.AppCenter.Analytics;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation 
{
	public partial class SchemaChildGroupsEditorPage : SafeContentPage
    {
        private ScheduleController Controller = ScheduleController.Instance;

        private SchemaStudentGroup _StudentGroup;
        private bool _FromSearch;
        private ObservableCollection<SchemaStudentGroup> _StudentGroupsCollection;

        public SchemaChildGroupsEditorPage(SchemaStudentGroup studentGroup, bool fromSearch = false)
        {
            InitializeComponent();

            _StudentGroup = studentGroup;
            _FromSearch = fromSearch;

            // Union drops duplicates by the group type's equality, so the parent comes first and a
            // child equal to it is not listed twice.
            _StudentGroupsCollection = new ObservableCollection<SchemaStudentGroup>(new[] { studentGroup } .Union(studentGroup.ChildStudentGroups));

            _GroupsListView.ItemsSource = _StudentGroupsCollection;
            _GroupsListView.ItemTemplate = new DataTemplate(typeof(GroupFirstCell));

            //GESTURES
            _GroupsListView.ItemSelected += async (source, args) =>
            {
                // Clearing the selection after navigation raises ItemSelected again with null;
                // this guard keeps that from pushing another page.
                if (args.SelectedItem == null)
                {
                    return;
                }

                var selectedGroup = (SchemaStudentGroup) args.SelectedItem;

                var nextPage = new SchemaGroupInfoPage(selectedGroup, _FromSearch);

                await Navigation.PushAsync(nextPage);
                // Reset after the push so the same row can be tapped again.
                _GroupsListView.SelectedItem = null;
            };

            Controller.MyCriteriaViewModelsUpdated += OnMyCriteriaUpdated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This only logs a warning; execution continues to the stack check below.
            if (Navigation.NavigationStack.ToList().Exists(obj => obj == this) == false)
            {
                ServiceFactory.Instance.LogService.WLog("SchemaChildGroupsEditorPage.OnDisappearing was called but page was not found in Navigation stack", LogTag.GENERAL);
            }

            var lastPageInNavStack = Navigation.NavigationStack.ToList().LastOrDefault();
            if (lastPageInNavStack != null && lastPageInNavStack == this)
            {
                Controller.MyCriteriaViewModelsUpdated -= OnMyCriteriaUpdated;
            }
        }

        private void OnMyCriteriaUpdated(object sender, EventData<SchemaMyCriteria> eventArgs)
        {
            if (_FromSearch == false)
            {
                // Groups are matched by ExtID; if no group matches, the list and _StudentGroup
                // stay as they were.
                var newStudentGroup = eventArgs.Data.StudentGroups.Where(x => x.ExtID.Equals(_StudentGroup.ExtID)).FirstOrDefault();
                if (newStudentGroup != null)
                {
                    _StudentGroup = newStudentGroup;

                    // The collection is refilled in place rather than replaced, so the list view
                    // bound at construction shows the new items.
                    _StudentGroupsCollection.Clear();
                    foreach (var item in (new SchemaStudentGroup[] { newStudentGroup }).Union(newStudentGroup.ChildStudentGroups))
                    {
                        _StudentGroupsCollection.Add(item);
                    }
                }
            }
        }
    }
}
