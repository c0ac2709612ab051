/*
 * Runs the app's startup data loading, choosing a logged-in or not-logged-in sequence, and exposes
 * the running work as InitTask so other services can wait for it. Init and InitAsync go through
 * LaunchInitAsync, which asks the authentication service which sequence to run, runs it, and then
 * tries to revoke pending tokens. The two LaunchInit...Async entry points run one sequence
 * directly and skip both the login check and the revocation. Each public entry point stores its
 * task in _InitTask before awaiting it and clears it in finally. Inside a sequence, every step
 * catches and logs its own exception, so one failed load does not stop the steps after it.
 */
using PriroBex.Core.Dependencies;
using PriroBex.Core.Util;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriroBex.Core.Service
{
    public class InitializationService
    {
        /// <summary>
        /// Holds the task of the most recently started run and is shared by all three public entry
        /// points; whichever run ends sets it back to null.
        /// </summary>
        private Task _InitTask;

        /// <summary>
        /// The task from InitAsync is handed to Forget instead of being awaited, so Init returns
        /// without waiting for the loading; code that needs completion can await InitTask while it
        /// is non-null.
        /// </summary>
        public void Init()
        {
            InitAsync().Forget();
        }

        /// <summary>
        /// Runs the logged-in sequence directly, without the login check and without the token
        /// revocation that LaunchInitAsync adds.
        /// </summary>
        public async Task LaunchInitLoggedInAsync()
        {
            try
            {
                // Assigned before the await so InitTask exposes the sequence to waiters such as
                // ReportService.SendReports for as long as it runs.
                _InitTask = LaunchInitLoggedInInternalAsync();
                await _InitTask;
            }
            finally
            {
                // In finally so InitTask goes back to null whether the sequence completes or
                // throws.
                _InitTask = null;
            }
        }

        /// <summary>
        /// Same pattern as LaunchInitLoggedInAsync, for the not-logged-in sequence.
        /// </summary>
        public async Task LaunchInitNotLoggedInAsync()
        {
            try
            {
                _InitTask = LaunchInitNotLoggedInInternalAsync();
                await _InitTask;
            }
            finally
            {
                _InitTask = null;
            }
        }

        /// <summary>
        /// Null when no run is active; ReportService.SendReports awaits it when non-null so reports
        /// are posted only after startup loading has finished.
        /// </summary>
        public Task InitTask
        {
            get
            {
                return _InitTask;
            }
        }

        public async Task InitAsync()
        {
            try
            {
                _InitTask = LaunchInitAsync();

                await _InitTask;
            }
            finally
            {
                _InitTask = null;
            }
        }

        /// <summary>
        /// Exceptions from IsLoggedInAsync are not caught here and propagate to the caller; every
        /// later step handles its own failures.
        /// </summary>
        private async Task LaunchInitAsync()
        {
            if (await ServiceFactory.Instance.AuthenticationService.IsLoggedInAsync())
            {
                await LaunchInitLoggedInInternalAsync();
            }
            else
            {
                await LaunchInitNotLoggedInInternalAsync();
            }

            // TryRevokePendingTokens
            try
            {
                // Runs after the chosen sequence has finished, on both paths; a failure is logged
                // under the security tag and not rethrown.
                await ServiceFactory.Instance.TokenRevokationService.TryRevokePendingTokens();
            }
            catch (Exception ex)
            {
                ServiceFactory.Instance.LogService.ILog("TryRevokePendingTokens failed", ex, LogTag.SECURITY);
            }
        }

        /// <summary>
        /// Starts the loads in waves: the launch hook alone, then the config download together with
        /// four account-related loads, then, once config is done, four more loads. Each wave is
        /// started before anything in it is awaited, so its tasks run concurrently and the await
        /// order below only decides when failures are logged.
        /// </summary>
        private async Task LaunchInitLoggedInInternalAsync()
        {
            Task onApplicationLaunchTask = ServiceFactory.Instance.ConfigService.OnApplicationLaunchAsync();
            Task getAppDataTask = null;

            try
            {
                // Nothing else is started until this finishes or fails, so every later request
                // comes after the launch hook.
                await onApplicationLaunchTask;
            }
            catch (Exception ex)
            {
                // Failures are passed to HttpUtil at Warning severity and logged, and the sequence
                // carries on.
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init OnApplicationLaunch failed", ex, LogTag.GENERAL);
            }

            // We don't need this for sure, but we queue it before all the other requests, so that we don't do it after that.
            getAppDataTask = ServiceFactory.Instance.ConfigService.PerformDownloadAndSaveConfigAsync();

            // The other things
            Task<Model.TALNotifications> getTalNotificationsTask = ServiceFactory.Instance.TALService.GetNotificationsAsync(true);
            Task<Model.GetStudentCoursesResult> getCoursesTask = ServiceFactory.Instance.StudentServicesService.GetCoursesFromDbOrDownloadAsync();
            Task<Model.TALMyEvents> getMyExamsTask = ServiceFactory.Instance.TALService.GetMyExamsAsync(true);
            Task<Model.TALSpecialNeedSemesters> specialNeedsTask = ServiceFactory.Instance.TALService.GetMySpecialNeedSemestersAsync(false);
            
            try
            {
                // The second wave below starts only after the config download completes or fails,
                // while the four loads above keep running.
                await getAppDataTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetConfig failed", ex, LogTag.GENERAL);
            }
            
            Task<Model.SchemaMyCriteria> scheduleCriteriaTask = ServiceFactory.Instance.ScheduleService.SynchronizeMyCriteriaAsync();
            Task<Model.TimeTable> getCampusbussTimetableTask = ServiceFactory.Instance.CampusbussV2Service.PerformDownloadAndSaveTimetableAsync();
            Task<Model.CourseEvaluations> getCourseEvaluationsTask = ServiceFactory.Instance.CourseEvaluationService.PerformDownloadAndSaveCourseEvaluationsAsync();
            Task getKalasProgramTask = GetKalasPdfProgramIfNeededAsync();

            try
            {
                // Each remaining task is awaited in its own try, so a failure is logged and the
                // next task is still awaited; with a single try a faulted task would leave the
                // ones after it unobserved.
                await getTalNotificationsTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetTalNotifications failed", ex, LogTag.GENERAL);
            }

            try
            {
                await getCoursesTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetCourses failed", ex, LogTag.GENERAL);
            }

            try
            {
                await getMyExamsTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetMyExams failed", ex, LogTag.GENERAL);
            }

            try
            {
                await specialNeedsTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init SpecialNeed failed", ex, LogTag.GENERAL);
            }
            
            try
            {
                await scheduleCriteriaTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Synchronize Schedule criteria failed", ex, LogTag.GENERAL);
            }

            try
            {
                await getCampusbussTimetableTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetCampusbussTimetable failed", ex, LogTag.GENERAL);
            }
            
            try
            {
                await getCourseEvaluationsTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetCourseEvaluations failed", ex, LogTag.GENERAL);
            }
            
            try
            {
                await getKalasProgramTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetKalasProgram failed", ex, LogTag.GENERAL);
            }
            
            // Reached after every task above has completed or failed.
            ServiceFactory.Instance.LogService.ILog("Init: Done.", LogTag.GENERAL);
        }

        /// <summary>
        /// Launch hook, config, bus timetable and PDF program, each started only after the previous
        /// one has finished, so unlike the logged-in path nothing here runs in parallel.
        /// </summary>
        private async Task LaunchInitNotLoggedInInternalAsync()
        {
            Task onApplicationLaunchTask = ServiceFactory.Instance.ConfigService.OnApplicationLaunchAsync();
            try
            {
                await onApplicationLaunchTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init OnApplicationLaunch failed", ex, LogTag.GENERAL);
            }

            Task getAppDataTask = ServiceFactory.Instance.ConfigService.PerformDownloadAndSaveConfigAsync();
            try
            {
                await getAppDataTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetConfig failed", ex, LogTag.GENERAL);
            }
            Task getCampusbussTimetableTask = ServiceFactory.Instance.CampusbussV2Service.PerformDownloadAndSaveTimetableAsync();
            try
            {
                await getCampusbussTimetableTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetCampusbussTimetable failed", ex, LogTag.GENERAL);
            }
            Task getKalasProgramTask = GetKalasPdfProgramIfNeededAsync();
            try
            {
                await getKalasProgramTask;
            }
            catch (Exception ex)
            {
                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                ServiceFactory.Instance.LogService.WLog("Init GetKalasProgram failed", ex, LogTag.GENERAL);
            }

            ServiceFactory.Instance.LogService.ILog("Init: Done. (Not logged in)", LogTag.GENERAL);
        }

        /// <summary>
        /// Wraps the KalasService call so both sequences can start it as a task and handle its
        /// failure like the others.
        /// </summary>
        private async Task GetKalasPdfProgramIfNeededAsync()
        {
            await ServiceFactory.Instance.KalasService.GetKalasPdfProgramIfNeededAsync();
        }
    }
}
