/*
 * Saves, loads and checks for one TALSpecialNeedSemesters object stored as JSON at a fixed path,
 * using the base class helpers.
 */
using System.Threading.Tasks;
using PriroBex.Core.Model;

namespace PriroBex.Core.DataAccess
{
	public class TALSpecialNeedSemestersDao : FileSystemDAOBase
	{
		/// <summary>
		/// This path sits under TAL/, the directory that TALEventDao's logout cleanup passes to
		/// DeleteDirectoryAtPath.
		/// </summary>
		static readonly string TALSpecialNeedSemestersPath = "TAL/TALSpecialNeedSemesters.json";
        
		public bool HasTALSpecialNeedSemesters()
        {
            return this.Exists(TALSpecialNeedSemestersPath);
        }
        
		public async Task SaveTALSpecialNeedSemestersAsync(TALSpecialNeedSemesters talSpecialNeedSemesters)
        {
			await SaveObjectAsync<TALSpecialNeedSemesters>(talSpecialNeedSemesters, TALSpecialNeedSemestersPath);
        }
        
		public async Task<TALSpecialNeedSemesters> GetTALSpecialNeedSemestersAsync()
        {
			return await GetObjectAsync<TALSpecialNeedSemesters>(TALSpecialNeedSemestersPath);
        }

		public override Task CleanOnLogoutAsync()
		{
			// Clears nothing itself; the returned task only runs an empty delegate.
			return Task.Run(delegate {});
		}
	}
}
