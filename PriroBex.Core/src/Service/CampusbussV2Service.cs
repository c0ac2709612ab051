/*
 * Fetches live bus positions and the bus timetable through the gateway and maps them to app
 * models. The timetable is cached through the config DAO: GetTimetableAsync returns the cached
 * copy and refreshes it when it reports it is due, while PerformDownloadAndSaveTimetableAsync
 * forces a download. Both public timetable methods hold TimetableLock around the shared private
 * download-and-save step, so only one timetable read or download runs at a time.
 */
using System;
using PriroBex.Core.Dependencies;
using System.Threading.Tasks;
using PriroBex.Core.Gateway;
using AlbeNor.Model.API;
using AlbeNor.Model.API.CampusbussV2;
using System.Collections.Generic;
using PriroBex.Core.Model;
using System.Linq;
using PriroBex.Core.Util;
using PriroBex.Core.DataAccess;
using System.Threading;

namespace PriroBex.Core.Service
{
    public class CampusbussV2Service
    {
        /// <summary>
        /// This is a single-slot semaphore and it is not reentrant, so the private download step
        /// must never call either public timetable method or it would wait on itself.
        /// </summary>
        private SemaphoreSlim TimetableLock = new SemaphoreSlim(1);

        public void CleanOnLogout()
        {
        }

        public async Task<List<LiveBus>> GetLiveBusesAsync()
        {
            return await GetLiveBusesInternalAsync();
        }

        private async Task<List<LiveBus>> GetLiveBusesInternalAsync()
        {
            var liveBuses = await GatewayFactory.Instance.CampusbussV2Gateway.GetBusesAsync();
            // A null response or a null LiveBuses collection yields null rather than an empty
            // list, so callers must handle null.
            return liveBuses?.LiveBuses?.Select(liveBus => liveBus.ToLiveBus()).ToList();
        }


        /// <summary>
        /// Gets the timetable. Returns cached data if available.
        /// Downloads data from AppProxy if it isn't available
        /// </summary>
        /// <returns>The timetable async.</returns>
        /// <remarks>
        /// The caller must have already checked for connectivity
        /// </remarks>
        public async Task<TimeTable> GetTimetableAsync()
        {
            try
            {
                await TimetableLock.WaitAsync();

                if (DAOFactory.Instance.ConfigDao.HasCampusbussV2Timetable())
                {
                    ServiceFactory.Instance.LogService.DLog("GetTimetableAsync: Getting from cache", LogTag.GENERAL);
                    var timetableFromCache = await DAOFactory.Instance.ConfigDao.GetCampusbussV2TimetableAsync();
                    // A stale cache is refreshed but never discarded: if the download returns null
                    // or throws, the cached timetable is returned instead.
                    if (timetableFromCache.ShouldRefreshObject())
                    {
                        try
                        {
                            return await DownloadAndSaveTimetableAsync() ?? timetableFromCache;
                        }
                        catch (Exception)
                        {
                            return timetableFromCache; //return possibly outdated data
                        }
                    }
                    else
                    {
                        return timetableFromCache;
                    }
                }
                ServiceFactory.Instance.LogService.DLog("GetTimetableAsync: Downloading from AppProxy", LogTag.GENERAL);
                // With no cache, failures are not absorbed: a connectivity or gateway exception
                // reaches the caller, and a null DTO makes this return null.
                return await DownloadAndSaveTimetableAsync();
            }
            finally
            {
                TimetableLock.Release();
            }
        }

        public async Task<TimeTable> PerformDownloadAndSaveTimetableAsync()
        {
            try
            {
                await TimetableLock.WaitAsync();

                ServiceFactory.Instance.LogService.DLog("PerformDownloadAndSaveTimetableAsync: Downloading from AppProxy", LogTag.GENERAL);
                return await DownloadAndSaveTimetableAsync();
            }
            finally
            {
                TimetableLock.Release();
            }
        }

        private async Task<TimeTable> DownloadAndSaveTimetableAsync()
        {
            await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();//Check for connectivity. Will throw an exception when things go wrong

            var timetableDTO = await GatewayFactory.Instance.CampusbussV2Gateway.GetTimetableAsync();

            // Returning here skips the save, so the existing cache stays untouched.
            if (timetableDTO == null)
                return null;

            var timetable = timetableDTO.ToTimeTable();
            // Saving before returning means the next GetTimetableAsync call finds this copy in the
            // cache.
            await DAOFactory.Instance.ConfigDao.SaveCampusbussV2TimetableAsync(timetable);
            return timetable;
        }
    }
}
