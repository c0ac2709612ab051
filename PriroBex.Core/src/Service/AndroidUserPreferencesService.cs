/*
 * Keeps user preferences as a string-to-string map in memory and stores that map as one object at
 * a fixed relative path through the FileSystemDAOBase helpers. InitWithApplication loads the
 * stored map. After that, the typed getters and setters read and write only the in-memory map,
 * turning booleans, doubles and integers into invariant-culture strings and back. Nothing reaches
 * storage until CommitAsync or ClearAsync runs, and those two share a single-slot semaphore.
 * Setters return the service itself, so several can be chained before one commit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriroBex.Core.DataAccess;

namespace PriroBex.Core.Service
{
    public class AndroidUserPreferencesService : FileSystemDAOBase, IUserPreferencesService
    {
        /// <summary>
        /// Stays null until LoadProperties assigns it, so InitWithApplication must run before any
        /// getter or setter. A key can hold a null value when a nullable setter is given null.
        /// </summary>
        private Dictionary<string, string> Properties;

        public AndroidUserPreferencesService() { }
        /// <summary>
        /// Single-slot semaphore held by CommitAsync and ClearAsync. SemaphoreSlim is not
        /// reentrant, so code that already holds it calls CommitInternalAsync rather than
        /// CommitAsync, which would wait on itself.
        /// </summary>
        SemaphoreSlim PreferencesLock = new SemaphoreSlim(1);

        /// <summary>
        /// Load, save and delete all use this one path, so they always act on the same stored
        /// object.
        /// </summary>
        static readonly string PropertiesPath = "UserPreferences/UserPreferences.json";

        async Task SavePropertiesAsync()
        {
            // Saves a copy, so setters called while the awaited save runs do not change the map
            // being written.
            var properties = new Dictionary<string, string>(Properties);
            await this.SaveObjectAsync(properties, PropertiesPath);
        }

        void LoadProperties()
        {
            var properties = GetObject<Dictionary<string, string>>(PropertiesPath);

            // A null result is replaced by an empty map, so later lookups and writes always have a
            // dictionary to work on.
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }

            // Replaces the whole in-memory map, so any changes not yet committed are discarded.
            Properties = properties;
        }

        /// <summary>
        /// Logging out wipes both the in-memory preferences and the stored object.
        /// </summary>
        public override async Task CleanOnLogoutAsync()
        {
            await ClearAsync();
        }

        public void InitWithApplication(App app)
        {
            // Loads synchronously; the app argument is not read.
            LoadProperties();
        }

        public async Task ClearAsync()
        {
            try
            {
                await PreferencesLock.WaitAsync();
                // First empties memory and saves that empty map, then deletes the stored object,
                // so memory and storage both end up without preferences.
                await ResetPreferencesAsync();
                await this.DeleteObjectAsync<Dictionary<string, string>>(PropertiesPath);
            }
            finally
            {
                PreferencesLock.Release();
            }
        }

        /// <summary>
        /// Callers must already hold PreferencesLock, as ClearAsync does.
        /// </summary>
        async Task ResetPreferencesAsync()
        {
            Properties.Clear();
            await CommitInternalAsync();
        }

        async Task CommitInternalAsync()
        {
            await SavePropertiesAsync();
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

        public string GetStringForKey(string key)
        {
            // Returns null both for an absent key and for a key whose stored value is null.
            if (Properties.ContainsKey(key))
            {
                return Properties[key];
            }
            return null;
        }

        public void SetStringForKey(string key, string o)
        {
            // Adds or overwrites in memory only; the change is lost on reload unless CommitAsync
            // runs first.
            Properties[key] = o;
        }

        public double? GetDoubleForKey(string key)
        {
            var stringVal = this.GetStringForKey(key);
            if (stringVal != null)
            {
                try
                {
                    // Float style with the invariant culture reads "1.5" as 1.5 whatever the
                    // device locale. Unparsable text such as "abc" throws here, is caught, and
                    // gives null.
                    return Double.Parse(stringVal, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {}
            }
            return null;
        }

        public void SetDoubleForKey(string key, double? doubleO)
        {
            // For example, 1.5 is stored as "1.5", while null stores a null value under the key
            // instead of removing it.
            var stringVal = doubleO != null ? doubleO.Value.ToString(CultureInfo.InvariantCulture) : null;
            Properties[key] = stringVal;
        }

        public CultureInfo GetPreferedLanguageCulture()
        {
            var cultureInfoName = this.GetStringForKey("PreferedLanguage");
            if (cultureInfoName != null)
            {
                // Builds the culture from the name that SetPreferedLanguageCulture stored from
                // CultureInfo.Name.
                return new CultureInfo(cultureInfoName);
            }
            return null;
        }

        public IUserPreferencesService SetPreferedLanguageCulture(CultureInfo preferedLanguageCulture)
        {
            var cultureInfoName = preferedLanguageCulture.Name;
            this.SetStringForKey("PreferedLanguage", cultureInfoName);
            return this;
        }

        public bool HasDiscoveredMenu()
        {
            var hasDiscoveredMenu = this.GetStringForKey("HasDiscoveredMenu");
            // Only the exact string "true" counts. A missing key, "false" or any other text gives
            // false, so this flag defaults to false.
            return hasDiscoveredMenu != null && "true".Equals(hasDiscoveredMenu);
        }

        public IUserPreferencesService SetHasDiscoveredMenu(bool hasDiscoveredMenu)
        {
            var hasDiscoveredMenuString = hasDiscoveredMenu ? "true" : "false";
            this.SetStringForKey("HasDiscoveredMenu", hasDiscoveredMenuString);
            return this;
        }

        public string GetLastUsedPage()
        {
            return this.GetStringForKey("LastUsedPage");
        }

        public IUserPreferencesService SetLastUsedPage(string lastUsedPage)
        {
            this.SetStringForKey("LastUsedPage", lastUsedPage);
            return this;
        }

        public string GetTALSearchLocality()
        {
            return this.GetStringForKey("TALSearchLocality");
        }

        public IUserPreferencesService SetTALSearchLocality(string searchLocality)
        {
            this.SetStringForKey("TALSearchLocality", searchLocality);
            return this;
        }

        public string GetTALSearchDepartment()
        {
            return this.GetStringForKey("TALSearchDepartment");
        }

        public IUserPreferencesService SetTALSearchDepartment(string searchDepartment)
        {
            this.SetStringForKey("TALSearchDepartment", searchDepartment);
            return this;
        }

        public string GetTALSearchFaculty()
        {
            return this.GetStringForKey("TALSearchFaculty");
        }

        public IUserPreferencesService SetTALSearchFaculty(string searchFaculty)
        {
            this.SetStringForKey("TALSearchFaculty", searchFaculty);
            return this;
        }

        public MapVisibleRegionPref GetMapVisibleRegion()
        {
            var lat = GetDoubleForKey("MapVisibleRegion.Latitude");
            var lon = GetDoubleForKey("MapVisibleRegion.Longitude");
            var zoomLevel = GetDoubleForKey("MapVisibleRegion.ZoomLevel");

            // All three values must be present and parse; if any one is missing, the region as a
            // whole is reported as absent.
            if (lat.HasValue && lon.HasValue && zoomLevel.HasValue)
            {
                return new MapVisibleRegionPref(lat.Value, lon.Value, zoomLevel.Value);
            }
            return null;
        }

        public IUserPreferencesService SetMapVisibleRegion(MapVisibleRegionPref visibleRegion)
        {
            if (visibleRegion != null)
            {
                SetDoubleForKey("MapVisibleRegion.Latitude", visibleRegion.Latitude);
                SetDoubleForKey("MapVisibleRegion.Longitude", visibleRegion.Longitude);
                SetDoubleForKey("MapVisibleRegion.ZoomLevel", visibleRegion.ZoomLevel);
            }
            else
            {
                // Writing null under each key makes GetMapVisibleRegion return null afterwards.
                SetDoubleForKey("MapVisibleRegion.Latitude", null);
                SetDoubleForKey("MapVisibleRegion.Longitude", null);
                SetDoubleForKey("MapVisibleRegion.ZoomLevel", null);

            }
            return this;
        }

        public bool HasDiscoveredSimpleMap()
        {
            var hasDiscoveredSimpleMap = this.GetStringForKey("HasDiscoveredSimpleMap");
            return hasDiscoveredSimpleMap != null && "true".Equals(hasDiscoveredSimpleMap);
        }

        public IUserPreferencesService SetHasDiscoveredSimpleMap(bool hasDiscoveredSimpleMap)
        {
            var hasDiscoveredSimpleMapString = hasDiscoveredSimpleMap ? "true" : "false";
            this.SetStringForKey("HasDiscoveredSimpleMap", hasDiscoveredSimpleMapString);
            return this;
        }

        public bool ShowScheduleOnHomePage()
        {
            var showScheduleOnHomePage = this.GetStringForKey("ShowScheduleOnHomePage");
            // Unlike the discovery flags, a missing key gives true, so the schedule shows until it
            // is turned off explicitly.
            return showScheduleOnHomePage == null || "true".Equals(showScheduleOnHomePage);
        }

        public IUserPreferencesService SetShowScheduleOnHomePage(bool showScheduleOnHomePage)
        {
            var showScheduleOnHomePageString = showScheduleOnHomePage ? "true" : "false";
            SetStringForKey("ShowScheduleOnHomePage", showScheduleOnHomePageString); 
            return this;
        }

        public bool ShowCampusbussOnHomePage()
        {
            var showCampusbussOnHomePage = this.GetStringForKey("Campusbuss.ShowOnHomePage");
            // Defaults to false: only a stored "true" enables it.
            return showCampusbussOnHomePage != null && "true".Equals(showCampusbussOnHomePage);
        }

        public IUserPreferencesService SetShowCampusbussOnHomePage(bool showCampusbussOnHomePage)
        {
            var showCampusbussOnHomePageString = showCampusbussOnHomePage ? "true" : "false";
            this.SetStringForKey("Campusbuss.ShowOnHomePage", showCampusbussOnHomePageString);
            return this;
        }

        public bool ShowNewCampusbussInfoPage()
        {
            var showNewCampusbussInfoPage = this.GetStringForKey("Campusbuss.ShowNewCampusbussInfo");
            // Defaults to true when unset; any stored value other than "true" gives false.
            return showNewCampusbussInfoPage == null || "true".Equals(showNewCampusbussInfoPage);
        }

        public IUserPreferencesService SetShowNewCampusbussInfoPage(bool showNewCampusbussInfoPage)
        {
            var showNewCampusbussInfoPageString = showNewCampusbussInfoPage ? "true" : "false";
            this.SetStringForKey("Campusbuss.ShowNewCampusbussInfo", showNewCampusbussInfoPageString);
            return this;
        }

        public bool CampusbussUseLocationInformation()
        {
            var campusbussUseLocationInformation = this.GetStringForKey("Campusbuss.UseLocationInformation");
            // Defaults to true when unset, matching the schedule and info-page flags.
            return campusbussUseLocationInformation == null || "true".Equals(campusbussUseLocationInformation);
        }

        public IUserPreferencesService SetCampusbussUseLocationInformation(bool campusbussUseLocationInformation)
        {
            var campusbussUseLocationInformationString = campusbussUseLocationInformation ? "true" : "false";
            this.SetStringForKey("Campusbuss.UseLocationInformation", campusbussUseLocationInformationString);
            return this;
        }

        public int? CampusbussLastSelectedBusStopId()
        {
            var campusbussLastSelectedBusStopId = this.GetStringForKey("Campusbuss.LastSelectedBusStopId");
            int intResult;
            // A missing, non-numeric or out-of-range value gives null. For example, "12" gives 12
            // and "x" gives null.
            if (campusbussLastSelectedBusStopId != null && int.TryParse(campusbussLastSelectedBusStopId, NumberStyles.Integer, CultureInfo.InvariantCulture, out intResult))
            {
                return intResult;
            }
            return null;
        }

        public IUserPreferencesService SetCampusbussLastSelectedBusStopId(int? campusbussLastSelectedBusStopId)
        {
            // Stored with the invariant culture so the TryParse above reads it back; null stores a
            // null value.
            var campusbussLastSelectedBusStopIdString = campusbussLastSelectedBusStopId != null ? campusbussLastSelectedBusStopId.Value.ToString(CultureInfo.InvariantCulture) : null; 
            this.SetStringForKey("Campusbuss.LastSelectedBusStopId", campusbussLastSelectedBusStopIdString);
            return this;
        }
    }
}
