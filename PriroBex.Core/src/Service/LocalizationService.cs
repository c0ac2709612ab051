/*
 * Puts an optional in-app culture override on top of the platform localization dependency. The
 * current culture is the override when one is set, and otherwise the OS culture.
 */
using System.Globalization;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Service {
	public class LocalizationService {

		private CultureInfo overrideCultureInfo;
		private ILocalizationService _LocalizationService;

		public LocalizationService(ILocalizationService localizationService) {
			_LocalizationService = localizationService;
		}
			
		public CultureInfo GetCurrentCultureInfo() {
			if (overrideCultureInfo != null) {
				return overrideCultureInfo;
			}

			return _LocalizationService.GetCurrentCultureInfo ();
		}

		/// <summary>
		/// Passing null removes the override and falls back to the OS culture.
		/// </summary>
		public void SetCurrentCultureInfo(CultureInfo cultureInfo) {
			overrideCultureInfo = cultureInfo;
		}

		/// <summary>
		/// Skips the override, so the OS culture stays readable after the user picks another one.
		/// </summary>
		public CultureInfo GetOsCultureInfo() {
			return _LocalizationService.GetCurrentCultureInfo();
		}

	}
}
