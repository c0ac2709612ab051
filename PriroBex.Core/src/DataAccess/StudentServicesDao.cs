using System.Threading.Tasks;
using PriroBex.Core.Model;

namespace PriroBex.Core.DataAccess
{
	/// <summary>
	/// The data access object for the Student Services feature.
	/// </summary>
	public class StudentServicesDao : FileSystemDAOBase
	{
		private static readonly string StudyResultsUserPreferencesPath = "studentservices/studyresults/userpreferences.json";

        #region Implementation of IDataAccessObject
		/// <summary>
		/// Cleans the data on logout.
		/// </summary>
		/// <returns>The on logout.</returns>
        public override async Task CleanOnLogoutAsync()
        {
            await DeleteStudyResultsUserPreferencesAsync();
        }
        #endregion

        #region Study results user preferences
        /// <summary>
        /// Determines whether this instance has study results user preferences.
        /// </summary>
        /// <returns><c>true</c> if this instance has study results user preferences; otherwise, <c>false</c>.</returns>
        public bool HasStudyResultsUserPreferences()
        {
            return Exists(StudyResultsUserPreferencesPath);
        }
        /// <summary>
        /// Gets the study results user preferences.
        /// </summary>
        /// <returns>The study results user preferences.</returns>
        public StudyResultsUserPreferences GetStudyResultsUserPreferences()
		{
			return GetObject<StudyResultsUserPreferences>(StudyResultsUserPreferencesPath);
		}
        /// <summary>
        /// Saves the study results user preferences.
        /// </summary>
        /// <param name="userPreferences">User preferences.</param>
        public async Task SaveStudyResultsUserPreferencesAsync(StudyResultsUserPreferences userPreferences)
        {
            await SaveObjectAsync(userPreferences, StudyResultsUserPreferencesPath);
        }
        /// <summary>
        /// Gets the study results user preferences.
        /// </summary>
        /// <returns>The study results user preferences.</returns>
        public async Task<StudyResultsUserPreferences> GetStudyResultsUserPreferencesAsync()
        {
            return await GetObjectAsync<StudyResultsUserPreferences>(StudyResultsUserPreferencesPath);
        }
        /// <summary>
        /// Deletes the study results user preferences.
        /// </summary>
        public async Task DeleteStudyResultsUserPreferencesAsync()
        {
            await DeleteObjectAsync<StudyResultsUserPreferences>(StudyResultsUserPreferencesPath);
        }
        #endregion

	}
}
