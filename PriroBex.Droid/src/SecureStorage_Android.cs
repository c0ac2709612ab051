/*
 * Keeps byte arrays in a private SharedPreferences file by storing them as UTF-8 strings under the
 * caller's key. Writes and deletions are committed synchronously.
 */
using System;
using Android.App;
using Android.Content;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;

namespace PriroBex.Droid
{
    public class SecureStorage_Android : ISecureStorage
    {
        const string SharedPreferencesKey = "SPrirobex";
        readonly ISharedPreferences preferences;

		public SecureStorage_Android()
	    {
            preferences = Application.Context.GetSharedPreferences(SharedPreferencesKey, FileCreationMode.Private);
	    }

		public void Store(string key, byte[] dataBytes)
		{
            ServiceFactory.Instance.LogService.DLog("SecureStorage: Saving " + (dataBytes?.Length ?? 0) + " bytes for key='" + key + "'", LogTag.SecureStorage);

            using (var editor = preferences.Edit())
			{
                // Bytes are decoded as UTF-8, so only valid UTF-8 round-trips unchanged; invalid
                // sequences come back altered.
                editor.PutString(key, System.Text.Encoding.UTF8.GetString(dataBytes));
                editor.Commit();
			}
		}

        public byte[] Retrieve(string key)
		{
            ServiceFactory.Instance.LogService.DLog("SecureStorage: Retrieve data for key='" + key + "'", LogTag.SecureStorage);
            // A missing key returns an empty array, not null; use Contains to tell a missing key
            // from stored empty data.
            var data = preferences.GetString(key, string.Empty);
            return System.Text.Encoding.UTF8.GetBytes(data);
		}

		public void Delete (string key)
		{
            ServiceFactory.Instance.LogService.DLog("SecureStorage: Delete data for key='" + key + "'", LogTag.SecureStorage);
			// An absent key returns early without opening an editor.
			if (!preferences.Contains (key)) {
				return;
			}
			using (var editor = preferences.Edit()) {
				editor.Remove (key);
				editor.Commit ();
			}
		}

        public bool Contains(string key)
        {
            return preferences.Contains(key);
        }
	}
}
