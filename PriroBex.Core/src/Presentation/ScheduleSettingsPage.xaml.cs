/*
 * Builds a settings page with a single on/off toggle controlling whether the schedule is shown on
 * the home page. The toggle starts from the stored user preference, and every change to it is
 * written back through the user preferences service.
 */
using System;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public partial class ScheduleSettingsPage : SafeContentPage
    {
        private SchemaSettingViewModel _ShowScheduleOnHomePageSetting;

        public ScheduleSettingsPage()
        {
            InitializeComponent();

            // The initial Selected value is set before the handler is attached, so loading the
            // stored preference does not trigger a write back.
            _ShowScheduleOnHomePageSetting = new SchemaSettingViewModel() { Title = SchemaResources.Label_ShowScheduleOnHomePage, Selected = ServiceFactory.Instance.UserPreferencesService.ShowScheduleOnHomePage() };
            _ShowScheduleOnHomePageSetting.PropertyChanged += OnShowScheduleOnHomePagePropertyChangedAsync;
            _RootListViewLayout.Children.Add(new OnOffSettingView(_ShowScheduleOnHomePageSetting));
        }

        private async void OnShowScheduleOnHomePagePropertyChangedAsync(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only changes to Selected are saved; any other property change on the view model is
            // ignored.
            if (!"Selected".Equals(eventArgs.PropertyName))
            {
                return;
            }

            await ServiceFactory.Instance.UserPreferencesService.SetShowScheduleOnHomePage(_ShowScheduleOnHomePageSetting.Selected).CommitAsync();
        }
    }
}
