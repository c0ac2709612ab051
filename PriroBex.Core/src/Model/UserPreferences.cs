/*
 * Names of user preference keys, and default values for some of them. No values are stored or read
 * here; the class only supplies the constants, and names with a dot prefix group the keys for the
 * map region and the campus bus settings.
 */
namespace PriroBex.Core.Model
{
    public class UserPreferences
    {
        public const string PreferedLanguageProperty = "PreferedLanguage";
        public const string HasDiscoveredMenuProperty = "HasDiscoveredMenu";
        public const string LastUsedPageProperty = "LastUsedPage";

        public const string TALSearchLocalityProperty = "TALSearchLocality";
        public const string TALSearchDepartmentProperty = "TALSearchDepartment";
        public const string TALSearchFacultyProperty = "TALSearchFaculty";
        /// <summary>
        /// The three map region keys together describe one saved visible region.
        /// </summary>
        public const string MapVisibleRegionLatitudeProperty = "MapVisibleRegion.Latitude";
        public const string MapVisibleRegionLongitudeProperty = "MapVisibleRegion.Longitude";
        public const string MapVisibleRegionZoomLevelProperty = "MapVisibleRegion.ZoomLevel";
        public const string HasDiscoveredSimpleMapProperty = "HasDiscoveredSimpleMap";

        /// <summary>
        /// Keys that have a default are followed by a matching Default constant.
        /// </summary>
        public const string ShowScheduleOnHomePageProperty = "ShowScheduleOnHomePage";
        public const bool ShowScheduleOnHomePageDefault = true;

        public const string ShowCampusbussOnHomePageProperty = "Campusbuss.ShowOnHomePage";
        public const bool ShowCampusbussOnHomePageDefault = false;


        public const string ShowNewCampusbussInfoPageProperty = "Campusbuss.ShowNewCampusbussInfo";
        public const bool ShowNewCampusbussInfoPageDefault = true;

        public const string CampusbussUseLocationInformationProperty = "Campusbuss.UseLocationInformation";
        public const bool CampusbussUseLocationInformationDefault = true;

        /// <summary>
        /// This key, like the language, menu, page and search keys above, has no default constant
        /// here.
        /// </summary>
        public const string CampusbussLastSelectedBusStopIdProperty = "Campusbuss.LastSelectedBusStopId";

        public UserPreferences ()
        {

        }
    }
}
