/*
 * Lets the user choose how many of the latest exam results to show, from 1 to 10. The constructor
 * starts LoadAsync without awaiting it. LoadAsync reads the stored preferences, builds the choice
 * list and preselects the stored number, or 5 when none is stored; only then does it add the
 * picker view. Each later change of the selected entry reads the preferences again, sets the new
 * number and saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Presentation;
using System.ComponentModel;
using System.Globalization;

namespace PriroBex.Core.Presentation
{
    class StudyResultsNumberViewModel : INumberViewModel
    {
        public string DisplayName { get; set; }
        public int Number { get; set; }
    }

    public partial class StudyResultsSettingsPage : ModalPageBase
    {
        StudyResultsNumberListSettingViewModel _NumberOfLatestExamsSetting;

        public StudyResultsSettingsPage (bool modal) : base(modal)
		{
 			InitializeComponent ();

            LoadAsync().Forget();
        }

		private async Task LoadAsync()
		{
            StudyResultsUserPreferences prefs = await ServiceFactory.Instance.StudentServicesService.GetStudyResultsPreferencesAsync();
            List<INumberViewModel> numberList = CreateNumberList();
            // A stored number outside 1–10 matches no entry, so FirstOrDefault leaves the
            // selection empty.
            int numberFromPrefs = prefs?.NumberOfLatestExamResults ?? 5;

            _NumberOfLatestExamsSetting = new StudyResultsNumberListSettingViewModel
            {
                Title = CourseResources.Label_NumberOfStudyResults,
                PlaceholderTitle = CourseResources.Label_NumberOfStudyResultsPlaceholder,
                Selected = numberList.FirstOrDefault((n) => n.Number == numberFromPrefs),
                NumberList = numberList
            };
            // The handler is attached after the initializer has set Selected, so the initial
            // preselection does not trigger a save.
            _NumberOfLatestExamsSetting.PropertyChanged += OnNumberOfLatestExamsChangedAsync;

            _RootListViewLayout.Children.Add(new NumberListSettingView(_NumberOfLatestExamsSetting));
		}

        async void OnNumberOfLatestExamsChangedAsync(object sender, PropertyChangedEventArgs eventArgs)
        {
            if("Selected".Equals(eventArgs.PropertyName))
            {
                // Reading the preferences again keeps their other fields as stored; when none are
                // stored, a new object is filled in.
                StudyResultsUserPreferences prefs = await ServiceFactory.Instance.StudentServicesService.GetStudyResultsPreferencesAsync() ?? new StudyResultsUserPreferences();
                // Clearing the selection stores null.
                prefs.NumberOfLatestExamResults = this._NumberOfLatestExamsSetting.Selected?.Number;
                await ServiceFactory.Instance.StudentServicesService.SaveStudyResultsPreferencesAsync(prefs);
            }
        }

        private List<INumberViewModel> CreateNumberList()
        {
            List<INumberViewModel> numberList = new List<INumberViewModel>();
            // Builds entries 1 through 10, each shown as its own number.
            for(int i = 1; i <= 10; i++)
            {
                numberList.Add(new StudyResultsNumberViewModel
                {
                   DisplayName = i.ToString(CultureInfo.InvariantCulture), 
                   Number = i
                });
            }
            return numberList;
		}
    }
}
