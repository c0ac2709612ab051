/*
 * Supplies the app's idea of today and switches the UI language. Tests can pin the date through an
 * override string. CurrentDate and CurrentDateTime are both derived from CurrentDateString, so one
 * override shifts them together.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriroBex.Core.Service {
	public class SettingsService {
		public SettingsService() {
		}

		/// <summary>
		/// Gets the current date as a string, in 'yyyyMMdd' format, either the real date, or one that we override in tests
		/// </summary>
		public string CurrentDateString    {
			get {
				return TestService.Instance.OverrideDateString ?? DateTime.Now.ToString ("yyyyMMdd", CultureInfo.InvariantCulture);
			}
		}

		public DateTime CurrentDate {
			get {
				// An override string must be in yyyyMMdd form, or ParseExact throws a
				// FormatException.
				return DateTime.ParseExact (CurrentDateString, "yyyyMMdd", CultureInfo.InvariantCulture);
			}
		}

		public DateTime CurrentDateTime {
			get {
				DateTime now = DateTime.Now;
				DateTime today = this.CurrentDate;
				// Joins the possibly overridden date with the real clock time. For example, an
				// override date read at 14:05:30 gives that date at 14:05:30 local time.
				return new DateTime (today.Year, today.Month, today.Day, now.Hour, now.Minute, now.Second, now.Millisecond, DateTimeKind.Local);
			}
		}


		public async Task ToggleLanguage(){
			// Toggles between Swedish and English only, so any current language that is not
			// English switches to English.
			CultureInfo newCultureInfo = 
                PriroBex.Core.Util.LocUtil.IsEnglish
                ? new CultureInfo("sv") 
                : new CultureInfo("en");

			// The choice is persisted first, and the app is told only after every resource culture
			// has been set.
			await ServiceFactory.Instance.UserPreferencesService.SetPreferedLanguageCulture(newCultureInfo).CommitAsync();
            SetCurrentCultureInfo(newCultureInfo);
            ((PriroBex.Core.App)Application.Current).OnToggleLanguage();
		}

		public void SetCurrentCultureInfo (CultureInfo cultureInfo) {
			// Each resource class keeps its own Culture, so every one of them has to be set here
			// for all strings to switch.
			ServiceFactory.Instance.LocalizationService.SetCurrentCultureInfo (cultureInfo);
			PriroBexResources.Culture = cultureInfo;
			SchemaResources.Culture = cultureInfo;
			CampusbussResources.Culture = cultureInfo;

			CourseResources.Culture = cultureInfo;
			RoomBookingResources.Culture = cultureInfo;
			CourseEvaluationResources.Culture = cultureInfo;
		}
	}
}
