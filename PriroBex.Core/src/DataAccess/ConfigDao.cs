/*
 * Persists the app's configuration objects as JSON at fixed relative paths under config/ and also
 * loads defaults that are compiled into the assembly as manifest resources. Each kind of data
 * follows the same pattern: a Has check on the stored file, and Save and Get pairs that go through
 * the base class JSON helpers, where the async versions do the work inside Task.Run. For most
 * kinds there is also a GetEmbedded method that reads the bundled copy, so a stored copy and an
 * embedded default can exist side by side. On logout only the whoami file is deleted; every other
 * config file is left in place.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Evdevan.Maps.Model.GeoJSON;
using Newtonsoft.Json;

namespace PriroBex.Core.DataAccess
{
	public class ConfigDao : FileSystemDAOBase
	{
		/// <summary>
		/// Paths are relative and are only ever handed to the base class primitives (Exists,
		/// SaveJsonObject, GetJsonObjectAtPath, DeleteJsonObjectAtPath), which decide where they
		/// land.
		/// </summary>
		private static readonly string ConfigPath = "config/config.json";
        private static readonly string GeoDataPath = "config/geodata.json";
        /// <summary>
        /// Whoami is the only path here that CleanOnLogoutAsync deletes.
        /// </summary>
        private static readonly string WhoamiPath = "config/whoami.json";
        private static readonly string NewStudentConfigPath = "config/newstudentconfig.json";
        private static readonly string CampusbussConfigPath = "config/campusbussconfig.json";
        /// <summary>
        /// The V2 bus config and its timetable use separate files, so either one can be replaced
        /// without rewriting the other or the V1 config.
        /// </summary>
        private static readonly string CampusbussV2ConfigPath = "config/campusbussconfigv2.json";
        private static readonly string CampusbussV2TimetablePath = "config/campusbusstimetablev2.json";
        private static readonly string RoomBookingConfigPath = "config/config_roombooking.json";
        private static readonly string CourseEvaluationConfigPath = "config/config_courseevaluation.json";
        private static readonly string AuthConfigPath = "config/config_auth.json";


		// Config

		public bool HasConfig ()
		{
			// This only checks presence. A file that exists but holds empty text still makes
			// GetConfig return null, because GetObject returns default(T) for empty text.
			return this.Exists(ConfigPath);
		}

		public async Task SaveConfigAsync (ConfigDTO configDto)
		{
			await SaveObjectAsync<ConfigDTO> (configDto, ConfigPath);
		}

		public async Task<ConfigDTO> GetConfigAsync ()
		{
			// Returns null when the stored text is null or empty. Malformed JSON makes Json.NET
			// throw, and the exception surfaces through the awaited task.
			return await GetObjectAsync<ConfigDTO> (ConfigPath);
		}

		public ConfigDTO GetConfig ()
		{
			return GetObject<ConfigDTO> (ConfigPath);
		}

		public ConfigDTO GetEmbeddedConfig ()
		{
			ServiceFactory.Instance.LogService.WLog ("Reading config from bundle", LogTag.GENERAL);
			var assembly = typeof(ConfigDao).GetTypeInfo().Assembly;
			// The name is the assembly's resource prefix plus the file name. If no resource has
			// that name, GetManifestResourceStream returns null and the StreamReader constructor
			// throws ArgumentNullException.
			var stream = assembly.GetManifestResourceStream ("PriroBex.Core.Resources.config.json");
			var text = "";
			// Disposing the reader also disposes the resource stream under it.
			using (var reader = new System.IO.StreamReader (stream)) {
				text = reader.ReadToEnd ();
			}
			// Deserializes with default Json.NET settings, the same ones that SaveObject uses when
			// no delegate is given.
			return JsonConvert.DeserializeObject<ConfigDTO> (text);
		}

        // Whoami

        public bool HasWhoami()
        {
            return this.Exists(WhoamiPath);
        }

        public async Task SaveWhoamiAsync(Whoami whoami)
        {
			await SaveObjectAsync<Whoami>(whoami, WhoamiPath);
        }

        public async Task<Whoami> GetWhoamiAsync()
        {
			return await GetObjectAsync<Whoami> (WhoamiPath);
        }

        public Whoami GetWhoami()
        {
			return GetObject<Whoami> (WhoamiPath);
        }

		public async Task DeleteWhoamiAsync()
		{
			await DeleteObjectAsync<Whoami> (WhoamiPath);
		}

        /// <summary>
        /// A failed delete is reported and swallowed, so the returned task still completes
        /// normally.
        /// </summary>
        public override async Task CleanOnLogoutAsync()
		{
			try {
				await DeleteWhoamiAsync ();
			} catch (Exception e) {
				ReportUtil.Report (e);
			}
		}
        
        // New Student Config

        public NewStudentConfig GetEmbeddedNewStudentConfig()
        {
            // This logs the same message as GetEmbeddedConfig, so the log line alone does not show
            // which bundle was read.
            ServiceFactory.Instance.LogService.WLog("Reading config from bundle", LogTag.GENERAL);
            var assembly = typeof(ConfigDao).GetTypeInfo().Assembly;
			// The resource is named newstudent.json, which differs from the stored file name
			// newstudentconfig.json.
			var stream = assembly.GetManifestResourceStream("PriroBex.Core.Resources.newstudent.json");
            string text = "";
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            return JsonConvert.DeserializeObject<NewStudentConfig>(text);
        }

        public bool HasNewStudentConfig()
        {
            return this.Exists(NewStudentConfigPath);
        }

        public async Task SaveNewStudentConfigAsync(NewStudentConfig newStudentConfig)
        {
            await SaveObjectAsync<NewStudentConfig>(newStudentConfig, NewStudentConfigPath);
        }

		public async Task<NewStudentConfig> GetNewStudentConfigAsync() 
		{
			return await GetObjectAsync<NewStudentConfig>(NewStudentConfigPath);
		}

        public NewStudentConfig GetNewStudentConfig()
        {
            return GetObject<NewStudentConfig>(NewStudentConfigPath);
        }

        // Campusbuss Config

        public CampusbussConfig GetEmbeddedCampusbussConfig()
        {
            // Goes through ReadBundleResource, so "campusbuss" opens the resource
            // PriroBex.Core.Resources.campusbuss.json.
            return ReadBundleResource<CampusbussConfig>("campusbuss");
        }

        public bool HasCampusbussConfig()
        {
            return this.Exists(CampusbussConfigPath);
        }

        public async Task SaveCampusbussConfigAsync(CampusbussConfig campusbussConfig)
        {
            await SaveObjectAsync<CampusbussConfig>(campusbussConfig, CampusbussConfigPath);
        }

        public async Task<CampusbussConfig> GetCampusbussConfigAsync()
        {
			return await GetObjectAsync<CampusbussConfig>(CampusbussConfigPath);
        }

        public CampusbussConfig GetCampusbussConfig()
        {
			return GetObject<CampusbussConfig>(CampusbussConfigPath);
        }

        public CampusbussV2Config GetEmbeddedCampusbussV2Config()
        {
            return ReadBundleResource<CampusbussV2Config>("campusbussv2");
        }

        public bool HasCampusbussV2Config()
        {
            return this.Exists(CampusbussV2ConfigPath);
        }

        public async Task SaveCampusbussV2ConfigAsync(CampusbussV2Config campusbussV2Config)
        {
            await SaveObjectAsync<CampusbussV2Config>(campusbussV2Config, CampusbussV2ConfigPath);
        }

        public async Task<CampusbussV2Config> GetCampusbussV2ConfigAsync() 
        {
			return await GetObjectAsync<CampusbussV2Config>(CampusbussV2ConfigPath);
        }

        public CampusbussV2Config GetCampusbussV2Config()
        {
			return GetObject<CampusbussV2Config>(CampusbussV2ConfigPath);
        }

        /// <summary>
        /// The timetable has no embedded default and no synchronous getter. This check and the
        /// async getter, which returns null when nothing was stored, are the only ways to read it.
        /// </summary>
        public bool HasCampusbussV2Timetable()
        {
            return this.Exists(CampusbussV2TimetablePath);
        }

        public async Task SaveCampusbussV2TimetableAsync(TimeTable timetable)
        {
            await SaveObjectAsync<TimeTable>(timetable, CampusbussV2TimetablePath);
        }

        public async Task<TimeTable> GetCampusbussV2TimetableAsync()
        {
            return await GetObjectAsync<TimeTable>(CampusbussV2TimetablePath);
        }


        // Room Booking

        public RoomBookingConfig GetEmbeddedRoomBookingConfig()
        {
            // Here the resource name matches the stored file name, config_roombooking.json.
            return ReadBundleResource<RoomBookingConfig>("config_roombooking");
        }

        public bool HasRoomBookingConfig()
        {
            return Exists(RoomBookingConfigPath);
        }

        public async Task SaveRoomBookingConfigAsync(RoomBookingConfig roomBookingConfig)
        {
            await SaveObjectAsync<RoomBookingConfig>(roomBookingConfig, RoomBookingConfigPath);
        }

        public async Task<RoomBookingConfig> GetRoomBookingConfigAsync()
        {
            return await GetObjectAsync<RoomBookingConfig>(RoomBookingConfigPath);
        }

        public RoomBookingConfig GetRoomBookingConfig()
        {
            return GetObject<RoomBookingConfig>(RoomBookingConfigPath);
        }

		public CourseEvaluationConfig GetEmbeddedCourseEvaluationConfig()
        {
            return ReadBundleResource<CourseEvaluationConfig>("config_courseevaluation");
        }

        public bool HasCourseEvaluationConfig()
        {
            return Exists(CourseEvaluationConfigPath);
        }

        public async Task SaveCourseEvaluationConfigAsync(CourseEvaluationConfig courseEvaluationConfig)
        {
            await SaveObjectAsync<CourseEvaluationConfig>(courseEvaluationConfig, CourseEvaluationConfigPath);
        }

        public async Task<CourseEvaluationConfig> GetCourseEvaluationConfigAsync()
        {
            return await GetObjectAsync<CourseEvaluationConfig>(CourseEvaluationConfigPath);
        }

        public CourseEvaluationConfig GetCourseEvaluationConfig()
        {
            return GetObject<CourseEvaluationConfig>(CourseEvaluationConfigPath);
        }

        public AuthConfig GetEmbeddedAuthConfig()
        {
            return ReadBundleResource<AuthConfig>("config_auth");
        }

        public bool HasAuthConfig()
        {
            return Exists(AuthConfigPath);
        }

        public async Task SaveAuthConfigAsync(AuthConfig authConfig)
        {
            await SaveObjectAsync<AuthConfig>(authConfig, AuthConfigPath);
        }

        public async Task<AuthConfig> GetAuthConfigAsync()
        {
            return await GetObjectAsync<AuthConfig>(AuthConfigPath);
        }

        public AuthConfig GetAuthConfig()
        {
            return GetObject<AuthConfig>(AuthConfigPath);
        }

        // GeoData

        public bool HasGeoData()
        {
            return this.Exists(GeoDataPath);
        }

        public async Task SaveGeoDataAsync(GeoData geodata)
        {
			// The stored file holds a whole serialized GeoData object, while the bundled resource
			// holds only the feature collection.
			await SaveObjectAsync<GeoData>(geodata, GeoDataPath);
        }

        public async Task<GeoData> GetGeoDataAsync()
        {
			return await GetObjectAsync<GeoData> (GeoDataPath);
        }

        public GeoData GetGeoData()
        {
			return GetObject<GeoData> (GeoDataPath);
        }

        public GeoData GetEmbeddedGeoData()
        {
            ServiceFactory.Instance.LogService.WLog("Reading geo data from bundle", LogTag.GENERAL);
			var assembly = typeof(ConfigDao).GetTypeInfo().Assembly;
			var stream = assembly.GetManifestResourceStream ("PriroBex.Core.Resources.geodata.json");
            string text = "";
            using (var reader = new System.IO.StreamReader(stream)) {
                text = reader.ReadToEnd();
            }
			// The bundled file is read as a GeoJSON feature collection and then wrapped in a new
			// GeoData as its PointData.
			GeoJFeatureCollection points = JsonConvert.DeserializeObject<GeoJFeatureCollection> (text);

			return new GeoData {
				PointData = points,
			};
        }

		/// <summary>
		/// Shared loader for bundled JSON. It logs the read, builds the resource name as
		/// PriroBex.Core.Resources.{resourceName}.json, reads the whole stream and deserializes it
		/// as T. For example, "config_auth" opens PriroBex.Core.Resources.config_auth.json.
		/// </summary>
		private T ReadBundleResource<T>(string resourceName)
        {
            ServiceFactory.Instance.LogService.WLog("Reading " + resourceName + " config from bundle", LogTag.GENERAL);
			var assembly = typeof(ConfigDao).GetTypeInfo().Assembly;
			// A wrong resourceName yields a null stream, which makes the StreamReader constructor
			// below throw.
			var stream = assembly.GetManifestResourceStream ("PriroBex.Core.Resources." + resourceName + ".json");
            string text = "";
            using (var reader = new System.IO.StreamReader(stream)) {
                text = reader.ReadToEnd();
            }
			return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
