/*
 * Provides the storage-independent half of the data access layer. Subclasses supply raw string I/O
 * by path (exists, save, read, delete, delete directory, list), and this class layers JSON
 * serialization and Task.Run wrappers on top of it. Every object-level method ends in one of those
 * abstract primitives. Reading null or empty text yields default(T) rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Service;
using Newtonsoft.Json;

namespace PriroBex.Core.DataAccess
{
    public abstract class DAOBase
    {
        protected abstract bool Exists(string path);

        protected abstract void SaveJsonObject(string jsonObject, string path);

        protected abstract string GetJsonObjectAtPath(string path);

        protected abstract void DeleteJsonObjectAtPath(string path);

        protected abstract void DeleteDirectoryAtPath(string path);

        protected abstract IEnumerable<string> EnumerateDbObjectPaths(string path);
        
        /// <summary>
        /// Each DAO decides for itself what, if anything, logout clears.
        /// </summary>
        public abstract Task CleanOnLogoutAsync();

        #region Serialisation with json and save in Writeable Document Folder
        
        	/// <summary>
        	/// All saves run one after another inside a single Task.Run. If one save throws, the
        	/// loop stops, objects already written stay written, and the exception surfaces through
        	/// the returned task.
        	/// </summary>
        	protected async Task SaveObjectsAsync<T>(IEnumerable<ObjectPath> objectPaths, Func<object, string> serializeDelegate = null)
		{
			await Task.Run(() =>
			{
					foreach(var objectPath in objectPaths)
					{
						SaveObject<T>(objectPath.o, objectPath.path, serializeDelegate);
					}
			});
		}

		protected async Task SaveObjectAsync<T>(T o, string path, Func<object,string> serializeDelegate = null)
        {
            await Task.Run(() =>
            {
				SaveObject<T>(o, path, serializeDelegate);
            });
        }

		protected void SaveObject<T>(object o, string path, Func<object, string> serializeDelegate = null)
		{
			string serializedString;
			// With no delegate, default Json.NET settings are used; a delegate gives the caller
			// full control over the text written.
			if (serializeDelegate == null) {
				serializedString = JsonConvert.SerializeObject(o);
			} else {
				serializedString = serializeDelegate(o);
			}
			SaveJsonObject(serializedString, path);
		}

        protected async Task<T> GetObjectAsync<T>(string path, Func<string,T> deserializeDelegate = null)
        {
            return await Task.Run<T>(() =>
            {
                return GetObject<T>(path, deserializeDelegate);
            });
        }

        protected T GetObject <T>(string path, Func<string,T> deserializeDelegate = null)
        {
            string jsonString = GetJsonObjectAtPath(path);
            // Null or empty text yields default(T), which is null for a reference type, instead of
            // a deserialization error.
            if (!string.IsNullOrEmpty(jsonString)) 
			{
				T result;
				if (deserializeDelegate == null) {
					result = JsonConvert.DeserializeObject<T>(jsonString);
				} else {
					result = deserializeDelegate(jsonString);
				}
				return result;
            }
            return default(T);
        }

		protected async Task DeleteObjectAsync<T>(string path)
		{
			await Task.Run(() =>
			{
				DeleteObject<T>(path);
			});
		}

		protected void DeleteObject<T>(string path)
		{
			DeleteJsonObjectAtPath(path);
		}

        /// <summary>
        /// Lazily yields one deserialized object per listed path and skips paths whose text is null
        /// or empty. Each file is read only when the caller advances the enumeration.
        /// </summary>
        protected IEnumerable<T> EnumerateDbObjects<T>(string path)
        {
            foreach (var p in EnumerateDbObjectPaths(path))
            {
                var jsonString = GetJsonObjectAtPath(p);
                if (!string.IsNullOrEmpty(jsonString))
                {
                    var result = JsonConvert.DeserializeObject<T>(jsonString);
                    yield return result;
                }
            }
        }

		/// <summary>
		/// The whole enumeration runs on a thread-pool thread, so processDbObject is called there
		/// and not on the awaiting caller's context.
		/// </summary>
		protected async Task EnumerateDbObjects<T>(string path, ProcessDbObjectDelegate<T> processDbObject)
        {
			await Task.Run(() =>
            {
				foreach (var o in EnumerateDbObjects<T>(path)) {
					processDbObject(o);
				}
            });
        }

		#endregion
	}
}
