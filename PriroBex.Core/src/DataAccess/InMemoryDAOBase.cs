/*
 * Keeps DAOBase storage in a process-wide dictionary from path to JSON text instead of on disk; a
 * directory exists only as a path prefix followed by a slash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.DataAccess
{
    public abstract class InMemoryDAOBase : DAOBase
    {
        /// <summary>
        /// Static, so all instances of every subclass share one store, and its contents last until
        /// the process ends.
        /// </summary>
        private static Dictionary<string, string> InMemoryDb = new Dictionary<string, string>();

        public InMemoryDAOBase()
        {
        }

        protected override bool Exists(string path)
        {
            return InMemoryDb.ContainsKey(path);
        }

        protected override void SaveJsonObject(string jsonObject, string path)
        {
            InMemoryDb[path] = jsonObject;
        }

        protected override string GetJsonObjectAtPath(string path)
        {
            if (InMemoryDb.ContainsKey(path))
            {
                return InMemoryDb[path];
            }

            return null;
        }

        protected override void DeleteJsonObjectAtPath(string path)
        {
            if (InMemoryDb.ContainsKey(path))
            {
                InMemoryDb.Remove(path);
            }
        }

        protected override IEnumerable<string> EnumerateDbObjectPaths(string path)
        {
            // Appending the slash keeps a sibling such as "report2/x.json" out of the listing for
            // "report". The query is lazy and runs against the live dictionary.
            var condition = path + "/";
            return InMemoryDb.Select(x => x.Key).Where(x => x.StartsWith(condition));
        }

        protected override void DeleteDirectoryAtPath(string path)
        {
            var condition = path + "/";
            // ToList copies the matching keys first, because removing from a Dictionary while
            // enumerating it throws.
            foreach (var file in InMemoryDb.Select(x => x.Key).Where(x => x.StartsWith(condition)).ToList())
            {
                InMemoryDb.Remove(file);
            }
        }
    }
}
