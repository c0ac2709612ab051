/*
 * Shows two on/off settings in a modal or pushed page: whether the campus bus appears on the home
 * page, and whether it may use location information. Each toggle saves its preference as soon as
 * its Selected property changes. Turning location on without any location permission starts a
 * permission request. When the request comes back denied, the toggle is switched off again, and
 * that change is saved in turn.
 */
using System.ComponentModel;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace PriroBex.Core.Presentation
{
	public partial class CampusbussSettingsPage : ModalPageBase
	{
        /// <summary>
        /// Both view models are kept in fields because the change handlers read their Selected
        /// values.
        /// </summary>
        private CampusbussOnOffSettingViewModel _ShowCampusbussOnHomePageSetting;
        private CampusbussOnOffSettingViewModel _UseLocationInformationSetting;

        public CampusbussSettingsPage(bool modal) : base(modal)
        {
            InitializeComponent();
            
            _ShowCampusbussOnHomePageSetting = new CampusbussOnOffSettingViewModel
            {
                Title = CampusbussResources.Setting_ShowCampusbussOnHomePage,
                Selected = ServiceFactory.Instance.UserPreferencesService.ShowCampusbussOnHomePage(),
            };
            _ShowCampusbussOnHomePageSetting.PropertyChanged += OnShowCampusbussOnHomePagePropertyChangedAsync;

            _RootListViewLayout.Children.Add(new OnOffSettingView(_ShowCampusbussOnHomePageSetting));

            // The location toggle starts on only if the stored preference is on and coarse
            // location permission is currently granted.
            var useLocationInformation = ServiceFactory.Instance.UserPreferencesService.CampusbussUseLocationInformation();
            var locationPermissionEnabled = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled();
            
            _UseLocationInformationSetting = new CampusbussOnOffSettingViewModel
            {
                Title = CampusbussResources.Setting_UseLocationInformation,
                Selected = useLocationInformation & locationPermissionEnabled
            };
            // Handlers are attached after Selected is set in the initializers, so building the
            // page does not save anything.
            _UseLocationInformationSetting.PropertyChanged += OnUseLocationInformationPropertyChangedAsync;

            _RootListViewLayout.Children.Add(new OnOffSettingView(_UseLocationInformationSetting));
		}

        private async void OnShowCampusbussOnHomePagePropertyChangedAsync(object sender, PropertyChangedEventArgs eventArgs)
        {
            if ("Selected".Equals(eventArgs.PropertyName))
            {
                await ServiceFactory.Instance.UserPreferencesService.SetShowCampusbussOnHomePage(_ShowCampusbussOnHomePageSetting.Selected).CommitAsync();
            }
        }

        private async void OnUseLocationInformationPropertyChangedAsync(object sender, PropertyChangedEventArgs eventArgs) 
        {
            if ("Selected".Equals(eventArgs.PropertyName))
            {
                if (_UseLocationInformationSetting.Selected)
                {
                    var hasCrudeLocationPermission = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled();
                    var hasPreciseLocationPermission = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled();

                    // A permission request is made only when neither coarse nor precise location
                    // is granted.
                    if (!hasCrudeLocationPermission && !hasPreciseLocationPermission)
                    {
                        var messages = CheckLocationMessages.Default;
                        messages.LocationUsageExplanationMessage = CampusbussResources.Message_LocationUsageExplanationMessage;

                        ServiceFactory.Instance.PermissionService.CheckLocationPermission(messages, CheckLocationMessageAction);
                    }
                }
                // This saves the new value right away, before the permission answer arrives. A
                // later denial goes through CheckLocationMessageAction, which sets Selected to
                // false and so runs this handler again to store false.
                await ServiceFactory.Instance.UserPreferencesService.SetCampusbussUseLocationInformation(_UseLocationInformationSetting.Selected).CommitAsync();
            }
        }

        private async void CheckLocationMessageAction(bool enabled)
        {
            if (!enabled)
            {
                // Switching the toggle back off is delayed by 350 ms.
                await Task.Delay(350);
                _UseLocationInformationSetting.Selected = false;
            }
        }
	}
}
