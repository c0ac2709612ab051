/*
 * Gets the local path to the festival PDF programme, downloading a new copy only during the Kalas
 * period and when the config says the device copy is stale. Concurrent callers share one in-flight
 * download through a task field guarded by a one-slot semaphore. The field is cleared once the
 * task finishes, so each later call re-checks the config. Any download or save failure falls back
 * to the copy already on disk, and the result is null when there is none.
 */
using PriroBex.Core.DataAccess;
using PriroBex.Core.Gateway;
using PriroBex.Core.Util;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PriroBex.Core.Service
{
    public class KalasService
    {
        private Task<String> _KalasPdfProgramDownloadTask;
        /// <summary>
        /// One slot, so only one caller at a time can read or replace the shared task field.
        /// </summary>
        private SemaphoreSlim _TaskSemaphore = new SemaphoreSlim(1, 1);

        public KalasService()
        {
        }

        public async Task<String> GetKalasPdfProgramIfNeededAsync()
        {
            await _TaskSemaphore.WaitAsync();
            Task<String> task = null;
            try
            {
                // Do not start new task if another one is already running
                if (_KalasPdfProgramDownloadTask == null)
                {
                    // Callers that arrive while this task runs get the same task, so two
                    // simultaneous calls trigger one download.
                    _KalasPdfProgramDownloadTask = InternalGetKalasPdfProgramIfNeededAsync();
                }
                task = _KalasPdfProgramDownloadTask;
            }
            finally
            {
                _TaskSemaphore.Release();
            }

            String path;
            try
            {
                // The semaphore is released before this await so that other callers can join the
                // running task instead of blocking behind it.
                path = await task;
            }
            finally
            {
                await _TaskSemaphore.WaitAsync();
                try
                {
                    // Clearing the field after completion, including on failure, makes the next
                    // call start a fresh check rather than reuse an old result or exception.
                    _KalasPdfProgramDownloadTask = null;
                }
                finally
                {
                    _TaskSemaphore.Release();
                }
            }

            return path;
        }

        private async Task<String> InternalGetKalasPdfProgramIfNeededAsync()
        {
            // Stays null outside the Kalas period.
            var path = default(String);
            var isEnglish = LocUtil.IsEnglish;

            if (ServiceFactory.Instance.FeatureService.IsKalasPeriod)
            {
                var latestModifiedDateOnDevice = DAOFactory.Instance.KalasDao.GetPdfProgramLastModifiedDate(isEnglish);
                var newConfig = ServiceFactory.Instance.ConfigService.GetConfig();
                // The config decides, from the device copy's last-modified date, whether a newer
                // programme must be fetched; the language choice selects which file is compared.
                var shouldDownloadKalasProgram = newConfig.ShouldDownloadKalasProgram(latestModifiedDateOnDevice);
                if (shouldDownloadKalasProgram)
                {
                    try
                    {
                        var stream = await GatewayFactory.Instance.KalasGateway.GetPdfProgramStreamAsync(isEnglish);
                        path = await DAOFactory.Instance.KalasDao.SavePdfProgram(isEnglish, stream);
                    }
                    catch (Exception)
                    {
                        // Any exception from fetching or saving falls back to the existing file
                        // for the current language, or null if none is stored.
                        path = GetPathForPdfProgram();
                    }
                }
                else
                {
                    // This path is taken without a HasPdfProgram check, unlike the fallback.
                    path = DAOFactory.Instance.KalasDao.GetPathForPdfProgram(isEnglish);
                }
            }
            return path;
        }

        public String GetPathForPdfProgram()
        {
            var isEnglish = LocUtil.IsEnglish;
            if (DAOFactory.Instance.KalasDao.HasPdfProgram(isEnglish))
            {
                return DAOFactory.Instance.KalasDao.GetPathForPdfProgram(isEnglish);
            }
            else
            {
                return null;
            }
        }
    }
}
