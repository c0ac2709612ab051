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
            var latestNewStudentConfig = await ServiceFactory.Instance.ConfigService.GetNewStudentConfigAsync();

            if (DAOFactory.Instance.NewStudentDao.HasNewStudentUserData())
            {
                var newStudentUserData = await DAOFactory.Instance.NewStudentDao.GetNewStudentUserDataAsync();

                if (ShouldUpdateConfigInNewStudentUserData(newStudentUserData, latestNewStudentConfig))
                {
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
            if (newStudentUserData.NewStudentConfig == null || newStudentUserData.NewStudentConfig.CheckboxItems == null)
            {
                return true;
            }

            if (newStudentConfig == null || newStudentConfig.CheckboxItems == null)
            {
                return false;
            }

            var ids1 = newStudentUserData.NewStudentConfig.CheckboxItems.Select(x => x.ID).ToList();
            var ids2 = newStudentConfig.CheckboxItems.Select(x => x.ID).ToList();

            if (ids1.Count > ids2.Count)
            {
                return false;
            }
            else if (ids1.Count < ids2.Count)
            {
                var idsInIds1ButNotInIds2 = ids1.Except(ids2).Count();
                return idsInIds1ButNotInIds2 == 0;
            }
            else
            {
                ids1.Sort();
                ids2.Sort();
                return ids1.SequenceEqual(ids2);
            }

        }

    }

}
