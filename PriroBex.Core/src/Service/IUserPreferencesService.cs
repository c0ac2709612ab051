/*
 * Reads and writes the user's preferences: language, discovery flags, the last used page, exam
 * search filters, the map region, and home-page and campus-bus options. Each setter returns the
 * service itself, so calls can be chained, as in SetLastUsedPage(p).SetHasDiscoveredMenu(true).
 * CommitAsync and ClearAsync are separate async steps, and InitWithApplication takes the App
 * instance.
 */
using System.Threading.Tasks;
using System.Globalization;

using Newtonsoft.Json;

using PriroBex.Core.Service;
using PriroBex.Core.Http;

namespace PriroBex.Core.Service
{
	public interface IUserPreferencesService
	{
		void InitWithApplication (App app);
		Task ClearAsync ();
		Task CommitAsync ();

		CultureInfo GetPreferedLanguageCulture ();
		IUserPreferencesService SetPreferedLanguageCulture (CultureInfo preferedLanguageCulture);

		bool HasDiscoveredMenu ();
		IUserPreferencesService SetHasDiscoveredMenu (bool hasDiscoveredMenu);

		string GetLastUsedPage ();
		IUserPreferencesService SetLastUsedPage (string lastUsedPage);

		string GetTALSearchLocality ();
		IUserPreferencesService SetTALSearchLocality (string searchLocality);

		string GetTALSearchDepartment ();
		IUserPreferencesService SetTALSearchDepartment (string searchDepartment);

		string GetTALSearchFaculty ();
		IUserPreferencesService SetTALSearchFaculty (string searchFaculty);

		MapVisibleRegionPref GetMapVisibleRegion ();
		IUserPreferencesService SetMapVisibleRegion (MapVisibleRegionPref visibleRegion);

		bool HasDiscoveredSimpleMap ();
		IUserPreferencesService SetHasDiscoveredSimpleMap (bool hasDiscoveredSimpleMap);

		bool ShowScheduleOnHomePage ();
		IUserPreferencesService SetShowScheduleOnHomePage (bool showScheduleOnHomePage);

		bool ShowCampusbussOnHomePage ();
		IUserPreferencesService SetShowCampusbussOnHomePage (bool showCampusbussOnHomePage);

		bool ShowNewCampusbussInfoPage ();
		IUserPreferencesService SetShowNewCampusbussInfoPage (bool showNewCampusbussInfoPage);

		bool CampusbussUseLocationInformation ();
		IUserPreferencesService SetCampusbussUseLocationInformation (bool campusbussUseLocationInformation);

		/// <summary>
		/// The getter's type is nullable, and the setter also accepts null, so code that reads the
		/// last stop id must handle the case where none is returned.
		/// </summary>
		int? CampusbussLastSelectedBusStopId ();
		IUserPreferencesService SetCampusbussLastSelectedBusStopId (int? campusbussLastSelectedBusStopId);
	}
}
