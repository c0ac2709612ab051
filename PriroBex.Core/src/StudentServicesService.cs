/*
 * Downloads the student's course list through a gateway and keeps the last successful result in
 * memory, serving it again while it is at most two minutes old. Course requests pass through one
 * semaphore, so concurrent callers wait their turn and at most one download runs at a time.
 * Study-result preferences are read from and saved to a DAO. The async read and the save share a
 * second semaphore, so a read never overlaps a save. A missing stored value becomes a fresh
 * default object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PriroBex.Core.Model;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Service;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using AlbeNor.Model.API.StudentServices;
using PriroBex.Core.Gateway;

namespace PriroBex.Core
{
    public class StudentServicesService
    {
        /// <summary>
        /// Time of the last successful download; it stays null until one succeeds, which keeps the
        /// cache check false.
        /// </summary>
        private DateTime? _LatestCoursesFetch = null;
        /// <summary>
        /// Last successful download result; a failed download never overwrites it.
        /// </summary>
        private GetStudentCoursesResult _CoursesFromDb = null;

        /// <summary>
        /// Initial count 1 admits one caller at a time to the cache check and download.
        /// </summary>
        readonly SemaphoreSlim GetCoursesLock = new SemaphoreSlim(1);

        /// <summary>
        /// This method implements an memory cache on top of the DataAccess-object's storage. The in-memory cache is there to help the application load the start page faster, and limit communication with the store between consequtive calls. The time for invalidating the in-memory cache is 2 minutes since last fetch.
        /// </summary>
        /// <returns>The courses from db or download async.</returns>
        public async Task<GetStudentCoursesResult> GetCoursesFromDbOrDownloadAsync()
        {
            try
            {
                await GetCoursesLock.WaitAsync();

                bool CoursesAreCached = _CoursesFromDb != null;


                // Example: a fetch 90 seconds ago gives 1.5 minutes, which is within the limit, so
                // the cached result is returned; after 2.5 minutes a new download runs instead.
                if (CoursesAreCached && _LatestCoursesFetch.HasValue &&
                   (DateTime.Now - _LatestCoursesFetch.Value).TotalMinutes <= 2)
                {
                    // A cache hit still waits 250 ms before returning, and it holds the lock while
                    // it waits.
                    await Task.Delay(250);
                    return await Task.FromResult(_CoursesFromDb);
                }

                // Reached on the first call, after expiry, or while no download has yet succeeded;
                // the download runs with the lock held.
                return await DownloadAndSaveCoursesAsync();
            }
            finally
            {
                GetCoursesLock.Release();
            }
        }

        private async Task<GetStudentCoursesResult> DownloadAndSaveCoursesAsync()
        {
            var downloadResult = await DownloadCoursesAsync();
            // Only a Success result is cached and timestamped, so a failure still goes back to the
            // caller but the next call downloads again.
            if (downloadResult.ResultCode == GetStudentCoursesResultCode.Success)
            {
                _CoursesFromDb = downloadResult;
                _LatestCoursesFetch = DateTime.Now;
            }
            return downloadResult;
        }

        private async Task<GetStudentCoursesResult> DownloadCoursesAsync()
        {
            // Awaited before the gateway request; its outcome is not inspected here.
            await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
            var response = await GatewayFactory.Instance.StudentServicesGateway.GetCoursesAsync();

            List<StudentCourseDTO> courseListDTO = null;
            GetCoursesResult studentCourseResult = null;
            GetCoursesResultCode getCoursesResultCode = null;
            // A null response, null metadata or null custom result leaves the matching values
            // null. An empty result set leaves the course list null rather than empty. Both are
            // passed to the mapper as they are.
            if (response != null)
            {
                if (response.results != null && response.results.Count() > 0)
                {
                    courseListDTO = response.results.ToList();
                }

                if (response.metadata != null)
                {
                    studentCourseResult = response.metadata.customResult;
                    if (studentCourseResult != null)
                    {
                        getCoursesResultCode = studentCourseResult.GetCoursesResultCode;
                    }
                }
            }

            return new GetStudentCoursesResult()
            {
                StudentCourses = StudentServicesMapper.Map(courseListDTO),
                ResultCode = StudentServicesMapper.Map(getCoursesResultCode)
            };
        }

        public StudyResultsUserPreferences GetStudyResultsPreferences()
        {
            // This synchronous read does not take the semaphore used by the async methods below.
            var prefs = DAOFactory.Instance.StudentServicesDao.GetStudyResultsUserPreferences();
            return prefs ?? new StudyResultsUserPreferences();
        }

        /// <summary>
        /// Shared by the async read and the save, so a read cannot run during a write.
        /// </summary>
        readonly SemaphoreSlim StudyResultsPreferencesLock = new SemaphoreSlim(1);

        public async Task<StudyResultsUserPreferences> GetStudyResultsPreferencesAsync()
        {
            try
            {
                await StudyResultsPreferencesLock.WaitAsync();

                var prefs = await DAOFactory.Instance.StudentServicesDao.GetStudyResultsUserPreferencesAsync();
                // A null from the DAO becomes a new default preferences object, so callers never
                // receive null.
                return prefs ?? new StudyResultsUserPreferences();
            }
            finally
            {
                StudyResultsPreferencesLock.Release();
            }
        }

        public async Task SaveStudyResultsPreferencesAsync(StudyResultsUserPreferences prefs)
        {
            try
            {
                await StudyResultsPreferencesLock.WaitAsync();

                // If the save throws, the finally block still releases the lock.
                await DAOFactory.Instance.StudentServicesDao.SaveStudyResultsUserPreferencesAsync(prefs);
            }
            finally
            {
                StudyResultsPreferencesLock.Release();
            }
        }
    }
}
