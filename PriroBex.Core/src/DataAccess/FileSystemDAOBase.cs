/*
 * Maps the storage hooks of DAOBase onto the platform IFileSystemService, so each subclass reads,
 * writes, lists and deletes its JSON files on the device file system. Each override passes its
 * path unchanged to a single service method.
 */
using System.Collections.Generic;
using PriroBex.Core.Dependencies;
using Xamarin.Forms;

namespace PriroBex.Core.DataAccess
{
    public abstract class FileSystemDAOBase : DAOBase
    {
        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService on every access, so the platform
        /// must register an IFileSystemService before any of these methods runs.
        /// </summary>
        private IFileSystemService FileSystemService => DependencyService.Get<IFileSystemService>();

        public FileSystemDAOBase()
        {
        }

        protected override bool Exists(string path)
        {
            return FileSystemService.ExistsInDb(path);
        }

        protected override void SaveJsonObject(string jsonObject, string path)
        {
            FileSystemService.SaveToDb(path, jsonObject);
        }

        protected override string GetJsonObjectAtPath(string path)
        {
            return FileSystemService.LoadFromDb(path);
        }

        protected override void DeleteJsonObjectAtPath(string path)
        {
            FileSystemService.RemoveDbFile(path);
        }

        protected override IEnumerable<string> EnumerateDbObjectPaths(string path)
        {
            return FileSystemService.EnumerateDbFiles(path);
        }

        protected override void DeleteDirectoryAtPath(string path)
        {
            FileSystemService.DeleteDbDirectoryAtPath(path);
        }
    }
}
