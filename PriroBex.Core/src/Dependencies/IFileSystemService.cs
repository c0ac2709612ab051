using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriroBex.Core.Dependencies
{
    public enum OpenPdfFileExceptionReason
    {
        FailedToCopyToExternalStorage,
		NoApplicationHandlesPdf,
		FailedToCopyToExternalStorageAccessDenied,
    }

    public interface IFileSystemService
    {
		// Internal storage (Shared_Preferences):
		bool ExistsInDb(string filename);
		void SaveToDb(string filename, string data);
		string LoadFromDb(string filename);
		void RemoveDbFile(string filename);
		IEnumerable<string> EnumerateDbFiles(string path);
		IEnumerable<string> EnumerateDbFiles(string path, string pattern);
		void DeleteDbDirectoryAtPath(string path);
		Task SaveToDbAsync(string filename, string data);
		Task<string> LoadFromDbAsync(string filename);
		Task RemoveDbFileAsync(string filename);
		Task <IEnumerable<string>> EnumerateDbFilesAsync(string path);
		Task <IEnumerable<string>> EnumerateDbFilesAsync(string path, string pattern);

		// External storage - used for example when opening pdf files (e.g. in another pdf viewer app) or photos of course offering documents where file lifetimes are unknown:
		bool DocumentFileExists(string filename);
		DateTime? DocumentFileLastModified(string filename);
		string GetPathForDocumentFile(string filename);
		void SaveDocumentFile(string filename, Stream fileStream);
		Stream GetDocumentFileStream(string filename);
		Task SaveDocumentFileAsync(string filename, Stream fileStream);
	}
}
