/*
 * Keeps user preferences as entries in the Xamarin.Forms Application.Properties dictionary. It
 * offers typed getters and chainable setters for language, discovery flags, last page, TAL search
 * filters, map region and bus settings. Setters change only the in-memory dictionary, and
 * CommitAsync writes it out through SavePropertiesAsync, so callers chain setters and then commit.
 * InitWithApplication has to run before any other member, because every access goes through App.
 * Booleans are stored as the strings "true" and "false", and each getter picks its own default for
 * a missing key.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriroBex.Core.Service {
	public class UserPreferencesService : IUserPreferencesService {
		/// <summary>
		/// Set only by InitWithApplication, and null until then, so preference calls made earlier
		/// fail.
		/// </summary>
		protected App App;
        /// <summary>
        /// Serialises ClearAsync and CommitAsync, while the getters and setters do not take it.
        /// </summary>
        private SemaphoreSlim PreferencesLock = new SemaphoreSlim (1);

		public UserPreferencesService() {
		}

		public void InitWithApplication (App app) {
			this.App = app;
		}
			
		/// <summary>
		/// Clears all stored preferences
		/// </summary>
		public async Task ClearAsync() {
            // Clearing and saving both run under the lock, so no commit can slip in between them.
            try
            {
                await PreferencesLock.WaitAsync();
                await ResetPreferencesAsync();
            }
            finally
            {
                PreferencesLock.Release();
            }
		}

		/// <summary>
		/// Called only while PreferencesLock is held, and it does not lock again because the
		/// one-slot semaphore is not reentrant and would wait forever.
		/// </summary>
		private async Task ResetPreferencesAsync() {
			this.App.Properties.Clear ();
			await CommitInternalAsync ();
		}

		/// <summary>
		/// The lock-free core shared by CommitAsync and ResetPreferencesAsync, and it relies on its
		/// callers holding the lock.
		/// </summary>
		private async Task CommitInternalAsync() {
			await this.App.SavePropertiesAsync ();
		}

        public async Task CommitAsync()
        {
            try
            {
                await PreferencesLock.WaitAsync();
                await CommitInternalAsync();
            }
            finally
            {
                PreferencesLock.Release();
            }
        }

		public object GetObjectForKey(string key) {
			// A missing key gives null instead of a KeyNotFoundException, and the typed getters
			// build their defaults on that.
			return App.Properties.ContainsKey (key) ? this.App.Properties [key] : null;
		}

		public void SetObjectForKey(string key, object o) {
			// Indexer assignment adds or overwrites, so the last value wins, and storing null
			// keeps the key with a null value.
			this.App.Properties [key] = o;
		}

		public CultureInfo GetPreferedLanguageCulture() {
			string cultureInfoName = this.GetObjectForKey ("PreferedLanguage") as string;
			// The culture is stored by its name, for example "sv", and a missing or non-string
			// value yields null.
			return cultureInfoName != null ? new CultureInfo (cultureInfoName) : null;
		}

		public IUserPreferencesService SetPreferedLanguageCulture(CultureInfo preferedLanguageCulture) {
			// The culture must not be null, since its Name is read.
			string cultureInfoName = preferedLanguageCulture.Name;
			this.SetObjectForKey ("PreferedLanguage", cultureInfoName);
			return this;
		}


		public bool HasDiscoveredMenu() {
			string hasDiscovered = this.GetObjectForKey ("HasDiscoveredMenu") as string;
			// Anything other than the exact string "true", including a missing key, counts as
			// false.
			return hasDiscovered != null && "true".Equals (hasDiscovered);
		}

		public IUserPreferencesService SetHasDiscoveredMenu(bool hasDiscoveredMenu) {
			string boolString = hasDiscoveredMenu ? "true" : "false";
			this.SetObjectForKey ("HasDiscoveredMenu", boolString);
			return this;
		}

		public string GetLastUsedPage(){
			return this.GetObjectForKey ("LastUsedPage") as string;
		}

		public IUserPreferencesService SetLastUsedPage(string lastUsedPage){
			this.SetObjectForKey ("LastUsedPage", lastUsedPage);
			return this;
		}

		public string GetTALSearchLocality(){
			return this.GetObjectForKey ("TALSearchLocality") as string;
		}

		public IUserPreferencesService SetTALSearchLocality(string searchLocality){
			this.SetObjectForKey ("TALSearchLocality", searchLocality);
			return this;
		}

		public string GetTALSearchDepartment(){
			return this.GetObjectForKey ("TALSearchDepartment") as string;
		}

		public IUserPreferencesService SetTALSearchDepartment(string searchDepartment){
			this.SetObjectForKey ("TALSearchDepartment", searchDepartment);
			return this;
		}

		public string GetTALSearchFaculty(){
			return this.GetObjectForKey ("TALSearchFaculty") as string;
		}

		public IUserPreferencesService SetTALSearchFaculty(string searchFaculty){
			this.SetObjectForKey ("TALSearchFaculty", searchFaculty);
			return this;
		}

		public MapVisibleRegionPref GetMapVisibleRegion(){
			// The double? casts succeed only for stored boxed doubles, so a value of another
			// numeric type reads as null.
			double? latitude =this.GetObjectForKey("MapVisibleRegion.Latitude") as double?;
			double? longitude = this.GetObjectForKey ("MapVisibleRegion.Longitude") as double?;
			double? zoomLevel = this.GetObjectForKey ("MapVisibleRegion.ZoomLevel") as double?;

			// All three parts must be present, and one missing part makes the whole region null.
			if (latitude.HasValue && longitude.HasValue && zoomLevel.HasValue) {
				return new MapVisibleRegionPref ((double)latitude, (double)longitude, (double)zoomLevel);
			} else {
				return null;
			}
		}

		public IUserPreferencesService SetMapVisibleRegion(MapVisibleRegionPref visibleRegion){
			if (visibleRegion != null) {
				this.SetObjectForKey ("MapVisibleRegion.Latitude", visibleRegion.Latitude);
				this.SetObjectForKey ("MapVisibleRegion.Longitude", visibleRegion.Longitude);
				this.SetObjectForKey ("MapVisibleRegion.ZoomLevel", visibleRegion.ZoomLevel);
			} else {
				// A null region stores nulls in all three keys, which the getter then treats as no
				// saved region.
				this.SetObjectForKey ("MapVisibleRegion.Latitude", null);
				this.SetObjectForKey ("MapVisibleRegion.Longitude", null);
				this.SetObjectForKey ("MapVisibleRegion.ZoomLevel", null);
			}
			return this;
		}

		public bool HasDiscoveredSimpleMap() {
			string hasDiscovered = this.GetObjectForKey ("HasDiscoveredSimpleMap") as string;
			return hasDiscovered != null && "true".Equals (hasDiscovered);
		}

		public IUserPreferencesService SetHasDiscoveredSimpleMap(bool hasDiscoveredSimpleMap) {
			string boolString = hasDiscoveredSimpleMap ? "true" : "false";
			this.SetObjectForKey ("HasDiscoveredSimpleMap", boolString);
			return this;
		}

		public bool ShowScheduleOnHomePage() {
			string shouldShow = this.GetObjectForKey ("ShowScheduleOnHomePage") as string;

			// Show if this has not been set (this property is set only if user opt out of this from the schedule page)
			return shouldShow == null || "true".Equals (shouldShow);
		}

		public IUserPreferencesService SetShowScheduleOnHomePage(bool showScheduleOnHomePage) {
			string boolString = showScheduleOnHomePage ? "true" : "false";
			this.SetObjectForKey ("ShowScheduleOnHomePage", boolString);
			return this;
		}

		public bool ShowCampusbussOnHomePage() {
			string shouldShow = this.GetObjectForKey ("Campusbuss.ShowOnHomePage") as string;
			// Unlike the schedule flag, this one defaults to off when it has never been set.
			return shouldShow != null && "true".Equals (shouldShow);
		}

		public IUserPreferencesService SetShowCampusbussOnHomePage(bool showCampusbussOnHomePage) {
			string boolString = showCampusbussOnHomePage ? "true" : "false";
			this.SetObjectForKey ("Campusbuss.ShowOnHomePage", boolString);
			return this;
		}

		public bool ShowNewCampusbussInfoPage() {
			string shouldShow = this.GetObjectForKey ("Campusbuss.ShowNewCampusbussInfo") as string;

			// Show if this has not been set (this property is set only if user checks "don't show again")
			return shouldShow == null || "true".Equals (shouldShow);
		}

		public IUserPreferencesService SetShowNewCampusbussInfoPage(bool showNewCampusbussInfoPage) {
			string boolString = showNewCampusbussInfoPage ? "true" : "false";
			this.SetObjectForKey ("Campusbuss.ShowNewCampusbussInfo", boolString);
			return this;
		}

		public bool CampusbussUseLocationInformation() {
			string shouldUse = this.GetObjectForKey ("Campusbuss.UseLocationInformation") as string;

			// Set to "yes" by default (to avoid bothering users with a confirm message)
			return shouldUse == null || "true".Equals (shouldUse);
		}

		public IUserPreferencesService SetCampusbussUseLocationInformation(bool campusbussUseLocationInformation) {
			string boolString = campusbussUseLocationInformation ? "true" : "false";
			this.SetObjectForKey ("Campusbuss.UseLocationInformation", boolString);
			return this;
		}

		public int? CampusbussLastSelectedBusStopId() {
			// Returns null when the key is unset or the stored value is not a boxed int.
			return this.GetObjectForKey ("Campusbuss.LastSelectedBusStopId") as int?;
		}

		public IUserPreferencesService SetCampusbussLastSelectedBusStopId(int? campusbussLastSelectedBusStopId) {
			// Passing null stores a null, which reads back as no selected stop.
			this.SetObjectForKey ("Campusbuss.LastSelectedBusStopId", campusbussLastSelectedBusStopId);
			return this;
		}


	}
}
