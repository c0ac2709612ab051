/*
 * Persists a single NewStudentUserData record as JSON under the NewStudent folder through the
 * inherited save, load and exists helpers.
 */
using System;
using System.Threading.Tasks;

using Evdevan.Campusbuss.Client;
using Xamarin.Forms;
using System.Net.Http;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;

namespace PriroBex.Core.DataAccess
{
    public class NewStudentDao : FileSystemDAOBase
    {
        static readonly string NewStudentUserDataPath = "NewStudent/NewStudentUserData.json";

        public NewStudentDao()
        {

        }

        public bool HasNewStudentUserData()
        {
            return Exists(NewStudentUserDataPath);
        }

        public async Task SaveNewStudentUserDataAsync(NewStudentUserData newStudentUserData)
        {
            await SaveObjectAsync(newStudentUserData, NewStudentUserDataPath);
        }

        public async Task<NewStudentUserData> GetNewStudentUserDataAsync()
        {
            return await GetObjectAsync<NewStudentUserData>(NewStudentUserDataPath);
        }

        public override async Task CleanOnLogoutAsync()
        {
            // DeleteDirectoryAtPath is synchronous, so it runs on the thread pool. Removing the
            // whole "NewStudent" folder also removes the file at NewStudentUserDataPath and
            // anything else stored beneath it.
            await Task.Run(() => 
            {
                DeleteDirectoryAtPath("NewStudent");
            });
        }
    }
}
