/*
 * Stores two JSON files for the course evaluation feature through the FileSystemDAOBase helpers:
 * the course evaluations themselves and the info about a dismissed warning, each under its own
 * fixed relative path in a shared folder. Callers can check for a file with the Has methods, and
 * can save, read and delete it. Reads of the warning info first check that the file exists.
 * CleanOnLogoutAsync deletes both files in turn when the user logs out.
 */
using System.Threading.Tasks;
using PriroBex.Core.Model;
using System;
using PriroBex.Core.Util;

namespace PriroBex.Core.DataAccess
{
    /// <summary>
    /// The data access object for the course evaluation feature.
    /// </summary>
    public class CourseEvaluationDao: FileSystemDAOBase
    {
        /// <summary>
        /// Every evaluations call uses this relative path, so the Has, Get, Save and Delete methods
        /// agree on it; data saved under an earlier value of it would no longer be found.
        /// </summary>
        private static readonly string CourseEvaluationsPath = "courseevaluation/courseevaluation.json";
        /// <summary>
        /// Kept apart from the evaluations file, so checking or deleting one leaves the other as it
        /// is.
        /// </summary>
        private static readonly string DismissInfoPath = "courseevaluation/warningdismissinfo.json";

        #region CourseEvaluations

        /// <summary>
        /// HasCourseEvaluations
        /// </summary>
        /// <returns>true or false</returns>
        public bool HasCourseEvaluations()
        {
            return Exists(CourseEvaluationsPath);
        }

        /// <summary>
        /// SaveCourseEvaluationsAsync
        /// </summary>
        /// <returns>nothing</returns>
        /// <param name="courseEvaluations">Course evaluations</param>
        public async Task SaveCourseEvaluationsAsync(CourseEvaluations courseEvaluations)
        {
            await SaveObjectAsync(courseEvaluations, CourseEvaluationsPath);
        }

        /// <summary>
        /// GetCourseEvaluationsAsync
        /// </summary>
        /// <returns>Course evaluations</returns>
        public async Task<CourseEvaluations> GetCourseEvaluationsAsync()
        {
            return await GetObjectAsync<CourseEvaluations>(CourseEvaluationsPath);
        }

        /// <summary>
        /// GetCourseEvaluations
        /// </summary>
        /// <returns>Course evaluations</returns>
        public CourseEvaluations GetCourseEvaluations()
        {
            // Synchronous counterpart that reads the same path as GetCourseEvaluationsAsync.
            return GetObject<CourseEvaluations>(CourseEvaluationsPath);
        }

        /// <summary>
        /// DeleteCourseEvaluationsAsync
        /// </summary>
        public async Task DeleteCourseEvaluationsAsync()
        {
            await DeleteObjectAsync<CourseEvaluations>(CourseEvaluationsPath);
        }

        #endregion

        #region Dismiss warning

        /// <summary>
        /// SaveDismissCourseEvaluationsWarning
        /// </summary>
        /// <returns>nothing</returns>
        /// <param name="dismissInfo">Dismiss info</param>
        public async Task SaveDismissCourseEvaluationsWarning(CourseEvaluationWarningDismiss dismissInfo)
		{
            await SaveObjectAsync(dismissInfo, DismissInfoPath);
        }

        /// <summary>
        /// HasDismissCourseEvaluationsWarning
        /// </summary>
        /// <returns>true or false</returns>
        public bool HasDismissCourseEvaluationsWarning()
        {
            return Exists(DismissInfoPath);
        }

        /// <summary>
        /// GetDismissCourseEvaluationsWarning
        /// </summary>
        /// <returns>Warning dismiss info</returns>
        public async Task<CourseEvaluationWarningDismiss> GetDismissCourseEvaluationsWarning()
        {
			// The existence check makes a missing file give null here instead of whatever
			// GetObjectAsync does for an absent path.
			if (HasDismissCourseEvaluationsWarning())
			{
				return await GetObjectAsync<CourseEvaluationWarningDismiss>(DismissInfoPath);
			}
			return null;
        }

		/// <summary>
		/// DeleteDismissCourseEvaluationsWarningAsync
		/// </summary>
		public async Task DeleteDismissCourseEvaluationsWarningAsync()
        {
            await DeleteObjectAsync<CourseEvaluations>(DismissInfoPath);
        }
		#endregion

        #region Implementation of IDataAccessObject
		/// <summary>
		/// Cleans the data on logout.
		/// </summary>
		/// <returns>The on logout.</returns>
        public override async Task CleanOnLogoutAsync()
        {
            try
            {
                // The two deletes run in order, so an exception from this first one skips the
                // second. Either failure is reported as a warning and does not reach the caller of
                // CleanOnLogoutAsync.
                await DeleteCourseEvaluationsAsync();
				await DeleteDismissCourseEvaluationsWarningAsync();
            }
			catch (Exception ex)
			{
				ReportUtil.Report(ex, Severity.Warning);
			}
        }
        #endregion
    }
}
