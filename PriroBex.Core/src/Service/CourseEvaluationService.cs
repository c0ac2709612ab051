/*
 * Serves course evaluations from a local cache backed by a download, and stores a date until which
 * the evaluations warning stays silent. GetCourseEvaluationsAsync and
 * PerformDownloadAndSaveCourseEvaluationsAsync share one semaphore, so only one read-or-download
 * runs at a time; both release it in finally. A download first checks connectivity, then calls the
 * gateway and rejects any non-success result code. It then maps the results to the model and saves
 * them through the DAO before returning.
 */
using System;
using PriroBex.Core.Model;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Gateway;
using PriroBex.Core.Util;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using System.Globalization;

namespace PriroBex.Core.Service
{
    public class CourseEvaluationService
    {
        /// <summary>
        /// Count 1 makes this an async lock; it is not reentrant, so the private download methods
        /// take no lock and rely on their callers holding it.
        /// </summary>
        SemaphoreSlim GetCourseEvaluationsLock = new SemaphoreSlim(1);

        /// <summary>
        /// Deletes the cached evaluations without taking the lock.
        /// </summary>
        public async Task InvalidateCourseEvaluations()
        {
            await DAOFactory.Instance.CourseEvaluationDao.DeleteCourseEvaluationsAsync();
        }

        public async Task<CourseEvaluations> GetCourseEvaluationsFromDbAsync()
        {
            return await DAOFactory.Instance.CourseEvaluationDao.GetCourseEvaluationsAsync();
        }

        public async Task<CourseEvaluations> GetCourseEvaluationsAsync(bool forceReload = false)
        {
            try
            {
                await GetCourseEvaluationsLock.WaitAsync();
                CourseEvaluations courseEvaluationsFromDb = await DAOFactory.Instance.CourseEvaluationDao.GetCourseEvaluationsAsync();
                // Downloads when forced, when nothing is cached, or when the cached object reports
                // it should refresh; otherwise no network call is made.
                if (forceReload || courseEvaluationsFromDb == null || courseEvaluationsFromDb.ShouldRefreshObject())
                {
                    try
                    {
                        // Saving happens only after a successful download, so a failed download
                        // leaves the cache as it was.
                        return await DownloadAndSaveCourseEvaluationsAsync();
                    }
                    catch (Exception)
                    {
                        // If the download fails due to bad connectivity, just return an old object if it's no more than a day old
                        if (courseEvaluationsFromDb != null && DateTimeUtil.SecondsSince1970 - courseEvaluationsFromDb.DataTimestamp < 86400L)
                        {
                            return courseEvaluationsFromDb;
                        }
                        // Nothing cached, or cached data at least 86400 seconds old: the original
                        // error propagates; for example, data 80000 seconds old is returned, while
                        // data 90000 seconds old is not.
                        throw;
                    }
                }
                else
                {
                    return courseEvaluationsFromDb;
                }
            }
            finally
            {
                GetCourseEvaluationsLock.Release();
            }
        }

        /// <summary>
        /// Forces a download under the same lock, without the stale-data fallback, so any failure
        /// reaches the caller.
        /// </summary>
        public async Task<CourseEvaluations> PerformDownloadAndSaveCourseEvaluationsAsync()
        {
            try
            {
                await GetCourseEvaluationsLock.WaitAsync();
                ServiceFactory.Instance.LogService.DLog("PerformDownloadAndSaveCourseEvaluationsAsync: Downloading from AppProxy", LogTag.GENERAL);
                
                return await DownloadAndSaveCourseEvaluationsAsync();

            }
            finally
            {
                GetCourseEvaluationsLock.Release();
            }
        }

        async Task<CourseEvaluations> DownloadAndSaveCourseEvaluationsAsync()
        {
            CourseEvaluations courseEvaluations = await DownloadCourseEvaluationsAsync();
            await DAOFactory.Instance.CourseEvaluationDao.SaveCourseEvaluationsAsync(courseEvaluations);
            return courseEvaluations;
        }

        async Task<CourseEvaluations> DownloadCourseEvaluationsAsync()
        {
            // Runs before the gateway call, so connectivity is checked ahead of any request.
            await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            var dto = await GatewayFactory.Instance.CourseEvaluationGateway.GetCourseEvaluationsAsync();
            if (dto == null)
                return null;

            // Any result code other than Success throws with the code's name, which the callers
            // above either fall back from or propagate.
            if (dto.metadata.customResult.ResultCode != AlbeNor.Model.API.Evaliuate.GetCourseEvaluationsResultCode.Success)
                throw new Exception("GetCourseEvaluations failed with error: " + dto.metadata.customResult.ResultCode.Name);

            // A null results list gives null Evaluations rather than an empty list.
            return new CourseEvaluations
            {
                Evaluations = dto.results?.Select(r => new CourseEvaluation
                {
                    CourseCode = r.CourseCode,
                    CourseTitle = r.CourseTitle,
                    SyllabusLink = r.SyllabusLink, 
                    Vfu = r.Vfu, 
                    SurveyLink = r.SurveyLink, 
                    SurveyCloseDayDate = r.SurveyCloseDayDate, 
                    HoursLeftToAnswer = r.HoursLeftToAnswer, 
                    Answered = r.Answered,
                    ReportCommentedCreated = r.ReportCommentedCreated,
                    ReportCreated = r.ReportCreated,
                    ReportLink = r.ReportLink                }).ToList()
            };
        }       

        public async Task DismissCourseEvaluationsWarningAsync()
        {
            // The dismiss period comes from config, defaulting to 7 days when the config or value
            // is missing or not positive; e.g. 3 silences for 3 days from now, in UTC.
            var dismissDaysConfig = (await ServiceFactory.Instance.ConfigService.GetCourseEvaluationConfigAsync())?.DismissWarningTimeoutDays;
            await DAOFactory.Instance.CourseEvaluationDao.SaveDismissCourseEvaluationsWarning(new CourseEvaluationWarningDismiss
            {
                SilenceUntil = DateTime.UtcNow.AddDays((dismissDaysConfig != null && dismissDaysConfig > 0) ? (int)dismissDaysConfig : 7).ToString(CourseEvaluationWarningDismiss.DateTimeFormat, CultureInfo.InvariantCulture)
            });
        }

        public async Task<DateTime?> GetDismissCourseEvaluationsWarningAsync()
        {
            var warningString = (await DAOFactory.Instance.CourseEvaluationDao.GetDismissCourseEvaluationsWarning())?.SilenceUntil;
            
            DateTime dateTime;
            // Parsed with the same format used for saving; AssumeUniversal reads it as UTC, and
            // without AdjustToUniversal the result comes back converted to local time.
            if (warningString != null && DateTime.TryParseExact(warningString, CourseEvaluationWarningDismiss.DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dateTime))
            {
                return dateTime;
            }
            // A missing record or an unparsable string gives null.
            return null;
        }
    }
}
