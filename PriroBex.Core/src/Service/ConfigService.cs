/*
 * Manages three kinds of app data: the signed-in user's identity (Whoami), the remote app
 * configuration with its separately stored sub-configs, and map geodata. Each is kept in the local
 * store behind DAOFactory.Instance.ConfigDao and fetched through
 * GatewayFactory.Instance.ConfigGateway after a connectivity check. Synchronous getters read the
 * stored copy and fall back to an embedded copy without downloading. Async getters read the store
 * first and download only when nothing is stored, while Perform* methods always download. One
 * semaphore per data kind serializes its store checks and downloads, and GetGeoData refreshes in
 * the background and reports through GeoDataUpdated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Dependencies;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Gateway;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PriroBex.Core.Service
{
    public class ConfigService
    {
        /// <summary>
        /// Count of 1 makes this an async mutex around the read-then-download in GetWhoamiAsync, so
        /// two callers that both find no stored Whoami still trigger only one download.
        /// SemaphoreSlim is not reentrant, so nothing called while it is held may call
        /// GetWhoamiAsync again.
        /// </summary>
        SemaphoreSlim GetWhoamiLock = new SemaphoreSlim(1);
        /// <summary>
        /// Shared by GetConfigAsync and PerformDownloadAndSaveConfigAsync so that a cache read and
        /// a forced download never interleave. The synchronous getters do not take it.
        /// </summary>
        SemaphoreSlim ConfigLock = new SemaphoreSlim(1);
        /// <summary>
        /// Shared by GetGeoDataAsync and PerformDownloadAndSaveGeoDataAsync. The background refresh
        /// in GetGeoData goes through the latter, so it queues behind any download already in
        /// progress.
        /// </summary>
        SemaphoreSlim GeoDataLock = new SemaphoreSlim(1);

        public ConfigService()
        {
        }

        /// <summary>
        /// Removes only the stored copy, so the next GetWhoamiAsync finds nothing and downloads
        /// again.
        /// </summary>
        public async Task InvalidateWhoami()
        {
            await DAOFactory.Instance.ConfigDao.DeleteWhoamiAsync();
        }

        /// <summary>
        /// Reads the store directly, without the lock and without downloading, so it returns
        /// whatever is stored, possibly null.
        /// </summary>
        public async Task<Whoami> GetWhoamiFromDbAsync()
        {
            return await DAOFactory.Instance.ConfigDao.GetWhoamiAsync();
        }

        public async Task<Whoami> GetWhoamiAsync(bool forceReload = false)
        {
            try
            {
                await GetWhoamiLock.WaitAsync();
                Whoami whoami = await DAOFactory.Instance.ConfigDao.GetWhoamiAsync();
                // forceReload skips the stored copy even when one exists, and the download then
                // replaces it. If the gateway returns null, that null is passed to SaveWhoamiAsync
                // and returned to the caller.
                if (whoami == null || forceReload)
                {
                    return await DownloadAndSaveWhoamiAsync();
                }
                else
                {
                    return whoami;
                }
            }
            finally
            {
                GetWhoamiLock.Release();
            }
        }

        /// <summary>
        /// Saving comes after the download, so if the download throws, nothing is saved and any
        /// stored Whoami is left as it was.
        /// </summary>
        private async Task<Whoami> DownloadAndSaveWhoamiAsync()
        {
            Whoami whoami = await DownloadWhoamiAsync();
            await DAOFactory.Instance.ConfigDao.SaveWhoamiAsync(whoami);
            return whoami;
        }

        private async Task<Whoami> DownloadWhoamiAsync()
        {
            await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            WhoamiDTO whoami = await GatewayFactory.Instance.ConfigGateway.GetWhoamiAsync();
            if (whoami == null)
            {
                return null;
            }
            else
            {
                // Copies the DTO field by field. A field added to WhoamiDTO but not listed here is
                // not kept in the stored Whoami.
                return new Whoami()
                {
                    IsAuthenticated = whoami.IsAuthenticated,
                    FullName = whoami.FullName,
                    GivenName = whoami.GivenName,
                    FamilyName = whoami.FamilyName,
                    LiUid = whoami.LiUid,
                    LiUdomain = whoami.LiUdomain,
                    Email = whoami.Email,
                    Pnr = whoami.Pnr,
                    TTL = whoami.TTL,
                    Expires = whoami.Expires,
                    CanOverride = whoami.CanOverride
                };
            }
        }

        /// <summary>
        /// Reads through GetConfig, so it uses the stored or embedded config and never downloads.
        /// KOD, BENAMNS and BENAMNE map to Kod, NameSv and NameEn. If the config, TalConfig or
        /// Localities is null, it returns an empty list, never null.
        /// </summary>
        public List<TALCity> GetCities()
        {
            ConfigDTO config = GetConfig();
            List<TALCity> cities = new List<TALCity>();
            if (config?.TalConfig?.Localities != null)
            {
                foreach (var item in config.TalConfig.Localities)
                {
                    cities.Add(new TALCity() { Kod = item.KOD, NameSv = item.BENAMNS, NameEn = item.BENAMNE });
                }
            }
            return cities;
        }

        /// <summary>
        /// Same mapping and empty-list rule as GetCities, applied to TalConfig.Departments.
        /// </summary>
        public List<TALDepartment> GetDepartments()
        {
            ConfigDTO config = GetConfig();
            List<TALDepartment> departments = new List<TALDepartment>();
            if (config?.TalConfig?.Departments != null)
            {
                foreach (var item in config.TalConfig.Departments)
                {
                    departments.Add(new TALDepartment() { Kod = item.KOD, NameSv = item.BENAMNS, NameEn = item.BENAMNE });
                }
            }
            return departments;
        }

        /// <summary>
        /// Same mapping and empty-list rule as GetCities, applied to TalConfig.Faculties.
        /// </summary>
        public List<TALFaculty> GetFaculties()
        {
            ConfigDTO config = GetConfig();
            List<TALFaculty> faculties = new List<TALFaculty>();
            if (config?.TalConfig?.Faculties != null)
            {
                foreach (var item in config.TalConfig.Faculties)
                {
                    faculties.Add(new TALFaculty() { Kod = item.KOD, NameSv = item.BENAMNS, NameEn = item.BENAMNE });
                }
            }
            return faculties;
        }

        /// <summary>
        /// Synchronous and lock-free: the stored config if one exists, else the embedded one. A
        /// stored config lacks the sub-configs that DownloadAndSaveConfigAsync strips out, so those
        /// must be read through their own getters.
        /// </summary>
        public ConfigDTO GetConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedConfig();
        }

        /// <summary>
        /// Cache-first. The lock stays held through the download, so a second caller arriving
        /// during a first download waits, then finds HasConfig true and reads the stored copy
        /// instead of downloading again.
        /// </summary>
        public async Task<ConfigDTO> GetConfigAsync()
        {
            try
            {
                await ConfigLock.WaitAsync();
                if (DAOFactory.Instance.ConfigDao.HasConfig() == true)
                {
                    ServiceFactory.Instance.LogService.DLog("GetConfigAsync: Getting from cache", LogTag.GENERAL);
                    return await DAOFactory.Instance.ConfigDao.GetConfigAsync();
                }
                ServiceFactory.Instance.LogService.DLog("GetConfigAsync: Downloading from AppProxy", LogTag.GENERAL);
                return await DownloadAndSaveConfigAsync();
            }
            finally
            {
                ConfigLock.Release();
            }
        }
        /// <summary>
        /// Always downloads, even when a config is stored, under the same lock as GetConfigAsync.
        /// </summary>
        public async Task<ConfigDTO> PerformDownloadAndSaveConfigAsync()
        {
            try
            {                
                await ConfigLock.WaitAsync();
                ServiceFactory.Instance.LogService.DLog("PerformDownloadAndSaveConfigAsync: Downloading from AppProxy", LogTag.GENERAL);
                return await DownloadAndSaveConfigAsync();
            }
            finally
            {
                ConfigLock.Release();
            }            
        }

        /// <summary>
        /// Both callers hold ConfigLock while this runs. Each sub-config present in the download is
        /// detached from the DTO by setting it to null, converted, and saved on its own. When the
        /// server leaves a sub-config out, this method does not touch the stored copy of it.
        /// </summary>
        private async Task<ConfigDTO> DownloadAndSaveConfigAsync()
        {
             await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            ConfigDTO configDto = await GatewayFactory.Instance.ConfigGateway.GetConfigAsync();
            // Save the new student config seperately
            if (configDto.NewStudentConfig != null)
            {
                var newStudentConfDto = configDto.NewStudentConfig;
                configDto.NewStudentConfig = null;
                await DAOFactory.Instance.ConfigDao.SaveNewStudentConfigAsync(newStudentConfDto.ToNewStudentConfig());
            }

            // Save the campusbuss config seperately
            if (configDto.CampusbussConfig != null)
            {
                var campusbussConfigDto = configDto.CampusbussConfig;
                configDto.CampusbussConfig = null;
                await DAOFactory.Instance.ConfigDao.SaveCampusbussConfigAsync(campusbussConfigDto.ToCampusbussConfig());
            }

            // Save the campusbuss v2 config seperately
            if (configDto.CampusbussV2Config != null)
            {
                var campusbussV2ConfigDto = configDto.CampusbussV2Config;
                configDto.CampusbussV2Config = null;
                await DAOFactory.Instance.ConfigDao.SaveCampusbussV2ConfigAsync(campusbussV2ConfigDto.ToCampusbussV2Config());
            }

            // Save the student room booking config seperately
            if (configDto.StudentRoomBookingConfig != null)
            {
                var studentRoomBookingConfigDto = configDto.StudentRoomBookingConfig;
                configDto.StudentRoomBookingConfig = null;
                await DAOFactory.Instance.ConfigDao.SaveRoomBookingConfigAsync(studentRoomBookingConfigDto.ToRoomBookingConfig());
            }

            // Save the course evaluation config seperately
            if (configDto.CourseEvaluationConfig != null)
            {
                var courseEvaluationConfigDto = configDto.CourseEvaluationConfig;
                configDto.CourseEvaluationConfig = null;
                await DAOFactory.Instance.ConfigDao.SaveCourseEvaluationConfigAsync(courseEvaluationConfigDto.ToCourseEvaluationConfig());
            }

            // Save the authentication config
            if (configDto.AuthConfig != null)
            {
                var authConfigDto = configDto.AuthConfig;
                configDto.AuthConfig = null;
                await DAOFactory.Instance.ConfigDao.SaveAuthConfigAsync(authConfigDto.ToAuthConfig());
            }

            // Save the rest of the config
            await DAOFactory.Instance.ConfigDao.SaveConfigAsync(configDto);
            // Signal resync
            ServiceFactory.Instance.ConfigChanged(configDto);

            // BeginInvokeOnMainThread only queues the call and does not wait. The message may
            // therefore be sent after this method has returned and ConfigLock has been released.
            Device.BeginInvokeOnMainThread(() =>
            {
                ServiceFactory.Instance.MessagingService.SendConfigWasUpdatedMessage();                
            });
            return configDto;
        }

        /// <summary>
        /// Stored copy if present, else the embedded one, with no download and no lock. In this
        /// class, the stored sub-configs below are written only by DownloadAndSaveConfigAsync.
        /// </summary>
        public NewStudentConfig GetNewStudentConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasNewStudentConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetNewStudentConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedNewStudentConfig();
        }

        /// <summary>
        /// Only the stored read is async. The embedded fallback is read synchronously, the same way
        /// as in GetNewStudentConfig.
        /// </summary>
        public async Task<NewStudentConfig> GetNewStudentConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasNewStudentConfig() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetNewStudentConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedNewStudentConfig();
        }

        /// <summary>
        /// Same stored-then-embedded rule as GetNewStudentConfig, for the campusbuss sub-config.
        /// </summary>
        public CampusbussConfig GetCampusbussConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasCampusbussConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetCampusbussConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCampusbussConfig();
        }

        public async Task<CampusbussConfig> GetCampusbussConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasCampusbussConfig() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetCampusbussConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCampusbussConfig();
        }

        /// <summary>
        /// Same stored-then-embedded rule, for the v2 campusbuss sub-config, which is stored apart
        /// from the first version.
        /// </summary>
        public CampusbussV2Config GetCampusbussV2Config()
        {
            if (DAOFactory.Instance.ConfigDao.HasCampusbussV2Config() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetCampusbussV2Config();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCampusbussV2Config();
        }

        public async Task<CampusbussV2Config> GetCampusbussV2ConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasCampusbussV2Config() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetCampusbussV2ConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCampusbussV2Config();
        }

        /// <summary>
        /// Same stored-then-embedded rule, for the room booking config saved from
        /// StudentRoomBookingConfig.
        /// </summary>
        public RoomBookingConfig GetRoomBookingConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasRoomBookingConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetRoomBookingConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedRoomBookingConfig();
        }

        public async Task<RoomBookingConfig> GetRoomBookingConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasRoomBookingConfig() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetRoomBookingConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedRoomBookingConfig();
        }

        /// <summary>
        /// Same stored-then-embedded rule, for the course evaluation sub-config.
        /// </summary>
        public CourseEvaluationConfig GetCourseEvaluationConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasCourseEvaluationConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetCourseEvaluationConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCourseEvaluationConfig();
        }

        public async Task<CourseEvaluationConfig> GetCourseEvaluationConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasCourseEvaluationConfig() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetCourseEvaluationConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedCourseEvaluationConfig();
        }

        /// <summary>
        /// Same stored-then-embedded rule, for the authentication sub-config.
        /// </summary>
        public AuthConfig GetAuthConfig()
        {
            if (DAOFactory.Instance.ConfigDao.HasAuthConfig() == true)
            {
                return DAOFactory.Instance.ConfigDao.GetAuthConfig();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedAuthConfig();
        }

        public async Task<AuthConfig> GetAuthConfigAsync()
        {
            if (DAOFactory.Instance.ConfigDao.HasAuthConfig() == true)
            {
                return await DAOFactory.Instance.ConfigDao.GetAuthConfigAsync();
            }
            return DAOFactory.Instance.ConfigDao.GetEmbeddedAuthConfig();
        }

        /// <summary>
        /// Runs the connectivity check first, then notifies the gateway. It takes no lock and reads
        /// or writes nothing in the store.
        /// </summary>
        public async Task OnApplicationLaunchAsync()
        {
           await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            await GatewayFactory.Instance.ConfigGateway.OnApplicationLaunchAsync();
        }

        /// <summary>
        /// Raised only from the background continuation in GetGeoData. It is not posted to the main
        /// thread here, so handlers that touch UI must do that themselves.
        /// </summary>
        public event EventHandler<EventData<GeoData>> GeoDataUpdated;

        /// <summary>
        /// Returns at once with stored or embedded data, and may start a background download. On
        /// first launch nothing is stored, so the embedded data is returned, a download starts, and
        /// GeoDataUpdated later carries the downloaded data. With stored data where
        /// ShouldRefreshObject is true, the stale copy is returned and a refresh starts. With
        /// stored data that is null, no refresh starts.
        /// </summary>
        public GeoData GetGeoData()
        {
            bool hasGeoData = DAOFactory.Instance.ConfigDao.HasGeoData();
            GeoData geodata;
            if (hasGeoData == true)
            {
                geodata = DAOFactory.Instance.ConfigDao.GetGeoData();
            }
            else
            {
                geodata = DAOFactory.Instance.ConfigDao.GetEmbeddedGeoData();
            }
            // If we did not start with any geodata or if we did and it is further back than the validation time so we should refresh the data, make an async call to AppProxy to get the latest data
            if (!hasGeoData || (hasGeoData && geodata != null && geodata.ShouldRefreshObject()))
            {
                // Async fire-and-forget task
                PerformDownloadAndSaveGeoDataAsync().ContinueWith((previousTask) =>
                {
                    // Runs after the download task ends. The handler is copied to a local first,
                    // so an unsubscribe between the null check and the call cannot leave it null.
                    // The event is raised only for a non-null result.
                    if (previousTask.Status == TaskStatus.RanToCompletion)
                    {
                        var handler = GeoDataUpdated;
                        if (previousTask.Result != null && handler != null)
                        {
                            ServiceFactory.Instance.LogService.DLog("GetGeoData: Notifying GUI", LogTag.GENERAL);
                            handler(this, new EventData<GeoData>(previousTask.Result));
                        }
                    }
                    else if (previousTask.IsCanceled)
                    {
                        // A throw inside the continuation faults the continuation task handed to
                        // Forget, not this method's caller, which already has its return value.
                        throw new Exception("GeoData download was cancelled");
                    }
                    else if (previousTask.Exception != null)
                    {
                        // Unwraps the AggregateException so the original download exception is
                        // rethrown when there is one.
                        if (previousTask.Exception.InnerException != null)
                        {
                            throw previousTask.Exception.InnerException;
                        }
                        else
                        {
                            throw previousTask.Exception;
                        }
                    }
                    else
                    {
                        throw new Exception("Unknown error while downloading GeoData");
                    }
                }).Forget();
            }
            return geodata;
        }

        /// <summary>
        /// Cache-first with no staleness check, unlike GetGeoData: stored data is returned however
        /// old, and a download happens only when nothing is stored.
        /// </summary>
        public async Task<GeoData> GetGeoDataAsync()
        {
            try
            {
                await GeoDataLock.WaitAsync();
                if (DAOFactory.Instance.ConfigDao.HasGeoData() == true)
                {
                    ServiceFactory.Instance.LogService.DLog("GetGeoDataAsync: Getting from cache", LogTag.GENERAL);
                    return await DAOFactory.Instance.ConfigDao.GetGeoDataAsync();
                }
                ServiceFactory.Instance.LogService.DLog("GetGeoDataAsync: Downloading from AppProxy", LogTag.GENERAL);
                return await DownloadAndSaveGeoDataAsync();
            }
            finally
            {
                GeoDataLock.Release();
            }
        }

        /// <summary>
        /// Always downloads. Because it waits on GeoDataLock, a refresh that starts while
        /// GetGeoDataAsync is downloading runs after that download ends and downloads again.
        /// </summary>
        public async Task<GeoData> PerformDownloadAndSaveGeoDataAsync()
        {
            try
            {
                await GeoDataLock.WaitAsync();
                ServiceFactory.Instance.LogService.DLog("PerformDownloadAndSaveGeoDataAsync: Downloading from AppProxy", LogTag.GENERAL);
                return await DownloadAndSaveGeoDataAsync();
            }
            finally
            {
                GeoDataLock.Release();
            }
        }

        /// <summary>
        /// Wraps the gateway's feature collection as PointData and saves it before returning. The
        /// gateway's result is not checked, so a null collection is still wrapped and saved.
        /// </summary>
        private async Task<GeoData> DownloadAndSaveGeoDataAsync()
        {
            await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            Evdevan.Maps.Model.GeoJSON.GeoJFeatureCollection geoDataDto = await GatewayFactory.Instance.ConfigGateway.GetGeoDataAsync();
            GeoData geodata = new GeoData()
            {
                PointData = geoDataDto,
            };
            await DAOFactory.Instance.ConfigDao.SaveGeoDataAsync(geodata);
            return geodata;
        }
    }
}
