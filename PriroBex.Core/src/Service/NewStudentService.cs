/*
 * Loads and stores the new-student checklist data and keeps its embedded config in step with the
 * latest new-student config. When stored data exists, its config is swapped for the latest one
 * only if the checkbox IDs are compatible. Otherwise a fresh object carries the latest config.
 */
using PriroBex.Core.DataAccess;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using System.Linq;
using System.Threading.Tasks;

namespace PriroBex.Core.Service
{
    public class NewStudentService
    {
        public NewStudentService()
        {
        }

        public bool HasNewStudentUserData()
        {
            return DAOFactory.Instance.NewStudentDao.HasNewStudentUserData();
        }

        public async Task<NewStudentUserData> GetNewStudentUserDataAsync()
        {
            // Fetched before checking storage because both branches need it.
            var latestNewStudentConfig = await ServiceFactory.Instance.ConfigService.GetNewStudentConfigAsync();

            if (DAOFactory.Instance.NewStudentDao.HasNewStudentUserData())
            {
                var newStudentUserData = await DAOFactory.Instance.NewStudentDao.GetNewStudentUserDataAsync();

                if (ShouldUpdateConfigInNewStudentUserData(newStudentUserData, latestNewStudentConfig))
                {
                    // This change happens only in memory; it reaches storage only if the caller
                    // later passes the object to SaveNewStudentUserDataAsync.
                    newStudentUserData.NewStudentConfig = latestNewStudentConfig;
                }
                return newStudentUserData;

            }
            else
            {
                return new NewStudentUserData()
                {
                    NewStudentConfig = latestNewStudentConfig
                };
            }
        }

        public async Task SaveNewStudentUserDataAsync(NewStudentUserData newStudentUserData)
        {
            await DAOFactory.Instance.NewStudentDao.SaveNewStudentUserDataAsync(newStudentUserData);
        }

        private bool ShouldUpdateConfigInNewStudentUserData(NewStudentUserData newStudentUserData, NewStudentConfig newStudentConfig)
        {
            // Stored data with no config or no checkbox list is always replaced.
            if (newStudentUserData.NewStudentConfig == null || newStudentUserData.NewStudentConfig.CheckboxItems == null)
            {
                return true;
            }

            if (newStudentConfig == null || newStudentConfig.CheckboxItems == null)
            {
                // With no usable latest config, the saved one is kept.
                return false;
            }

            var savedIds = newStudentUserData.NewStudentConfig.CheckboxItems.Select(x => x.ID).ToList();
            var latestIds = newStudentConfig.CheckboxItems.Select(x => x.ID).ToList();

            if (savedIds.Count > latestIds.Count)
            {
                // Fewer latest items means some were removed, so the saved config is kept.
                return false;
            }
            else if (savedIds.Count < latestIds.Count)
            {
                var savedIdsMissingFromLatest = savedIds.Except(latestIds).Count();
                // Accepts only when every saved ID still exists: saved {1,2} and latest {1,2,3}
                // gives 0 missing and true, while saved {1,4} gives 1 missing and false.
                return savedIdsMissingFromLatest == 0;
            }
            else
            {
                savedIds.Sort();
                latestIds.Sort();
                // With equal counts, sorting ignores order, so saved {2,1} and latest {1,2} match
                // and return true.
                return savedIds.SequenceEqual(latestIds);
            }

        }

    }

}
