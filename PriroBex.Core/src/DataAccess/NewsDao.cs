using System.Threading.Tasks;
using PriroBex.Core.Model;

namespace PriroBex.Core.DataAccess
{
    /// <summary>
    /// The data access object for the News feature.
    /// </summary>
    public class NewsDao: FileSystemDAOBase
    {
        private static readonly string NewsUserDataPath = "News/NewsUserData.json";

        #region Implementation of IDataAccessObject
        /// <summary>
        /// Cleans the data on logout.
        /// </summary>
        /// <returns>The on logout.</returns>
        public override async Task CleanOnLogoutAsync()
        {
            await Task.Run(() =>
            {
                DeleteDirectoryAtPath("News");
            });
        }
        #endregion

        #region NewsUserData
        /// <summary>
        /// Determines whether this instance has News user data.
        /// </summary>
        /// <returns><c>true</c> if this instance has News user data; otherwise, <c>false</c>.</returns>
        public bool HasNewsUserData()
        {
            return Exists(NewsUserDataPath);
        }
        /// <summary>
        /// Saves the News user data.
        /// </summary>
        /// <returns>The News user data.</returns>
        /// <param name="newsUserData">News user data.</param>
        public async Task SaveNewsUserDataAsync(NewsUserData newsUserData)
        {
            await SaveObjectAsync(newsUserData, NewsUserDataPath);
        }
        /// <summary>
        /// Gets the News user data.
        /// </summary>
        /// <returns>The News user data.</returns>
        public async Task<NewsUserData> GetNewsUserDataAsync()
        {
            return await GetObjectAsync<NewsUserData>(NewsUserDataPath);
        }
        #endregion
    }
}
