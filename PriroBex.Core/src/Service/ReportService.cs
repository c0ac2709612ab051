/*
 * Collects location and request reports in an in-memory queue that is mirrored through the report
 * DAO, and posts them in batches to the log endpoint. Each Report call first loads previously
 * saved reports once via EnsureInitAsync, appends the new report, and starts TrySendAsync without
 * awaiting it. TrySendAsync merges calls that arrive within SendDelay into one SendReports run.
 * SendReports saves the queue, snapshots up to MaxSend items from its head into SendingReports,
 * waits for any running initialization, posts the snapshot, then removes that many items from the
 * head and saves again. QueueLock guards QueuedReports, SendLock keeps sending and logout cleanup
 * apart, and TrySendLock guards WaitingToSend.
 */
using PriroBex.Core.DataAccess;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using AlbeNor.Model.API.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriroBex.Core.Service
{
    public class ReportService
    {
        #region Fields

        /// <summary>
        /// When both are held, SendLock is taken first and QueueLock second, as in
        /// CleanOnLogoutAsync and SendReports.
        /// </summary>
        private readonly SemaphoreSlim QueueLock = new SemaphoreSlim(1);
        private readonly List<LogItemDTOBase> QueuedReports = new List<LogItemDTOBase>();
        /// <summary>
        /// Snapshot of the head of QueuedReports being posted; it is only changed while SendLock is
        /// held.
        /// </summary>
        private readonly List<LogItemDTOBase> SendingReports = new List<LogItemDTOBase>();
        private readonly SemaphoreSlim SendLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim TrySendLock = new SemaphoreSlim(1);

        /// <summary>
        /// Set while a TrySendAsync call is delaying or sending; other calls that see it set return
        /// at once.
        /// </summary>
        private bool WaitingToSend = false;

        /// <summary>
        /// Upper bound on reports per post; for example, with 2500 queued, one send posts the first
        /// 1000 and leaves 1500 for later sends.
        /// </summary>
        private const int MaxSend = 1000;
        private const int SendDelay = 500;

        #endregion Fields

        #region Public

        /// <summary>
        /// Waits for SendLock so that no send is in progress while both lists and the stored
        /// reports are cleared.
        /// </summary>
        public async Task CleanOnLogoutAsync()
        {
            try
            {
                await SendLock.WaitAsync();

                // Queue/Sending some pii might be in this. This may contain references to application tokens.
                // Not a security risk, but just clean it.
                await QueueLock.WaitAsync();
                try
                {
                    QueuedReports.Clear();
                }
                finally
                {
                    QueueLock.Release();
                }
                SendingReports.Clear();

                // Database, as well
                await DAOFactory.Instance.ReportDao.CleanOnLogoutAsync();
            }
            finally
            {
                SendLock.Release();
            }
        }

        #endregion Public

        #region Private

        private bool _Initialized = false;
        /// <summary>
        /// Loads stored reports into the queue on first use; the flag is checked under QueueLock so
        /// concurrent callers load them only once. If GetReportsAsync throws, _Initialized stays
        /// false and the next call tries again.
        /// </summary>
        private async Task EnsureInitAsync()
        {
            try
            {
                await QueueLock.WaitAsync();
                if (!_Initialized)
                {
                    List<LogItemDTOBase> existingReports = await DAOFactory.Instance.ReportDao.GetReportsAsync();
                    QueuedReports.AddRange(existingReports);
                    _Initialized = true;
                }
            }
            finally
            {
                QueueLock.Release();
            }
        }

        #endregion Private

        #region Location Reporting

        /// <summary>
        /// Makes sure stored reports are loaded, queues this one, and starts a send without waiting
        /// for it.
        /// </summary>
        public async Task ReportLocationAsync(string caller, bool success, long timeElapsed, long timeout)
        {
            await EnsureInitAsync();
            await QueueReportAsync(new LogLocationItemDTO { Caller = caller, Success = success, TimeElapsed = timeElapsed, Timeout = timeout });
            Util.TaskExtensions.Forget(TrySendAsync());
        }

        #endregion Location Reporting

        #region Request Reporting

        public async Task ReportRequestAsync(string requestAbsolutPath, int statusCode, long timeElapsed, Exception exception)
        {
            await EnsureInitAsync();
            // The exception is stored as its ToString text, or null when there is none.
            await QueueReportAsync(new LogRequestItemDTO { RequestUri = requestAbsolutPath, StatusCode = statusCode, RequestDurationMillis = timeElapsed, Exception = exception?.ToString() });
            Util.TaskExtensions.Forget(TrySendAsync());
        }

        #endregion Request Reporting

        #region Queuing

        private async Task QueueReportAsync(LogItemDTOBase obj)
        {
            try
            {
                await QueueLock.WaitAsync();
                QueuedReports.Add(obj);
            }
            finally
            {
                QueueLock.Release();
            }
        }

        #endregion Queuing

        #region Sending

        private async Task TrySendAsync()
        {
            try
            {
                await TrySendLock.WaitAsync();
                // The check and the set happen under TrySendLock, so only one caller gets past
                // this point until WaitingToSend is reset.
                if (WaitingToSend)
                {
                    return;
                }
                else
                {
                    WaitingToSend = true;
                }
            }
            finally
            {
                TrySendLock.Release();
            }

            // The delay lets reports queued during this window go out in the same batch.
            await Task.Delay(SendDelay);

            try
            {
                await TrySendLock.WaitAsync();
                // Holding TrySendLock for the whole send makes new callers wait at the first
                // WaitAsync; once this call resets WaitingToSend they start a fresh delayed send,
                // so reports queued meanwhile still get sent.
                await SendReports();
            }
            finally
            {
                // Reset even when the post throws; the unsent batch then stays at the head of
                // QueuedReports and goes out with a later send.
                WaitingToSend = false;
                TrySendLock.Release();
            }
        }

        private async Task SendReports()
        {
            try
            {
                await SendLock.WaitAsync();

                // Prepare reports for send
                // Note that this is the very same object, so it might be modified
                // Continue to add new reports, just not to  the reloaded objects.
                try
                {
                    await QueueLock.WaitAsync();
                    // The queue is saved before posting so its reports can be reloaded by
                    // EnsureInitAsync after a restart.
                    await DAOFactory.Instance.ReportDao.SaveReportsAsync(QueuedReports);
                    SendingReports.Clear();
                    if (QueuedReports.Count <= MaxSend)
                    {
                        SendingReports.AddRange(QueuedReports);
                    }
                    else
                    {
                        // The snapshot is always taken from the head, so reports are sent in queue
                        // order.
                        SendingReports.AddRange(QueuedReports.GetRange(0, MaxSend));
                    }
                }
                finally
                {
                    QueueLock.Release();
                }

                // Ensure that initialization is done
                if (ServiceFactory.Instance.InitializationService.InitTask != null)
                {
                    await ServiceFactory.Instance.InitializationService.InitTask;
                }

                // Send
                ServiceFactory.Instance.LogService.DLog("Sending " + SendingReports.Count.ToString() + " reports...", LogTag.GENERAL);
                string json = JsonConvert.SerializeObject(new LogContainerDTO
                {
                    LogLocationItems = SendingReports.Where(r => r is LogLocationItemDTO).Select(r => r as LogLocationItemDTO).ToList(),
                    LogRequestItems = SendingReports.Where(r => r is LogRequestItemDTO).Select(r => r as LogRequestItemDTO).ToList(),
                });
                await AppProxyHttpClient.Instance.PerformJsonPostAsync("log/v1/log", json, 12d, 1);
                ServiceFactory.Instance.LogService.DLog(SendingReports.Count.ToString() + " reports sent", LogTag.GENERAL);

                // Remove sent and save
                await QueueLock.WaitAsync();
                try
                {
                    // Reports queued during the post were appended after the snapshot, so the
                    // first SendingReports.Count items are exactly the ones just sent.
                    QueuedReports.RemoveRange(0, SendingReports.Count);
                    SendingReports.Clear();
                    await DAOFactory.Instance.ReportDao.SaveReportsAsync(QueuedReports);
                }
                finally
                {
                    QueueLock.Release();
                }
            }
            finally
            {
                SendLock.Release();
            }
        }

        #endregion Sending
    }
}
