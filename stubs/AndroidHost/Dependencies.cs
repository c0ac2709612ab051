// Stand-ins for PriroBex.Droid's platform services (ClipboardService_Android, CompatibilityService_Android,
// EmailService_Android, PermissionService_Android, SecureStorage_Android), written for the console host, and for
// the PriroBex.Core.Dependencies interfaces that no platform implements: file system, log and localization.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriroBex.Core.Dependencies;
using Xamarin.Forms;
using Calendar = PriroBex.Core.Dependencies.Calendar;

namespace PriroBex.Droid
{
    static class Dependencies_Android
    {
        public static void Register()
        {
            DependencyService.Register<IClipboardService, ClipboardService_Android>();
            DependencyService.Register<ICompatibilityService, CompatibilityService_Android>();
            DependencyService.Register<IEmailService, EmailService_Android>();
            DependencyService.Register<IPermissionService, PermissionService_Android>();
            DependencyService.Register<ISecureStorage, SecureStorage_Android>();
            DependencyService.Register<IFileSystemService, FileSystemService_Android>();
            DependencyService.Register<ILogService, LogService_Android>();
            DependencyService.Register<ILocalizationService, LocalizationService_Android>();
        }
    }

    // Like Android's SharedPreferences "SPrirobex": a file in the data folder.
    public class SecureStorage_Android : ISecureStorage
    {
        static readonly string FilePath = Path.Combine(Host.DataFolder, "shared_prefs", "SPrirobex.json");
        readonly Dictionary<string, string> preferences;

        public SecureStorage_Android()
        {
            preferences = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        static ILogService Log => DependencyService.Get<ILogService>();

        public void Store(string key, byte[] dataBytes)
        {
            Log.DLog("SecureStorage: Saving " + (dataBytes?.Length ?? 0) + " bytes for key='" + key + "'", LogTag.SECURITY);
            lock (preferences)
            {
                preferences[key] = Encoding.UTF8.GetString(dataBytes);
                Commit();
            }
        }

        public byte[] Retrieve(string key)
        {
            Log.DLog("SecureStorage: Retrieve data for key='" + key + "'", LogTag.SECURITY);
            lock (preferences)
                return Encoding.UTF8.GetBytes(preferences.TryGetValue(key, out var data) ? data : string.Empty);
        }

        public void Delete(string key)
        {
            Log.DLog("SecureStorage: Delete data for key='" + key + "'", LogTag.SECURITY);
            lock (preferences)
                if (preferences.Remove(key))
                    Commit();
        }

        public bool Contains(string key)
        {
            lock (preferences)
                return preferences.ContainsKey(key);
        }

        void Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(preferences));
        }
    }

    public class CompatibilityService_Android : ICompatibilityService
    {
        /// <summary>
        /// The SDK level is a constant here, so IsAndroidSdkOrLater gives the same answer on every
        /// run, where a phone compares against the Android version it runs.
        /// </summary>
        const int SdkInt = (int)BuildVersionCodes.V11;

        public void WillStartNetworkOperation() { }

        public void DidFinishNetworkOperation() { }

        public void ClearWebViewCaches() => WebViewLoader.Cookies = new CookieContainer();

        /// <summary>
        /// Gives the name of the computer running the host, not the phone model a device would
        /// report.
        /// </summary>
        public string GetDeviceModelName() => Environment.MachineName;

        public string GetOsName() => "Android";

        public string GetOsVersion() => "11";

        public bool IsAndroidSdkOrLater(BuildVersionCodes buildVersionCode) => SdkInt >= (int)buildVersionCode;

        public string GetAppId() => "prirobex.droid";

        public string GetAppName() => "PriroBex";

        public string GetAppVersion() => typeof(Host).Assembly.GetName().Version.ToString(3);

        public double GetPixelSize(double pointSize) => pointSize * DeviceInfo_Android.Density;

        public double? GetUserPrefFontScale() => null;

        public void OpenPdfFile(string filename, string filepath, string openPdfFileLocalizedAction, Action<Exception> errorAction) =>
            Host.Note(openPdfFileLocalizedAction + ": open PDF " + filename + " (" + filepath + ")");

        // The phone's one calendar, primary; its events are kept in calendar.jsonl in the data folder, one a line.
        static readonly string CalendarPath = Path.Combine(Host.DataFolder, "calendar.jsonl");
        static readonly AndroidCalendar PhoneCalendar = new AndroidCalendar { CalendarId = 1, CalendarName = "Phone", IsPrimary = true };

        /// <summary>
        /// A phone lists the calendars of its accounts; here there is always this single one, and
        /// AddCalendarAllDayEvent always reports success.
        /// </summary>
        public List<Calendar> GetCalendars() => new List<Calendar> { PhoneCalendar };

        public AddCalendarEventResult AddCalendarAllDayEvent(Calendar selectedCalendar, string title, string description, DateTime start)
        {
            File.AppendAllText(CalendarPath, JsonConvert.SerializeObject(new { Start = start.ToString("yyyy-MM-dd"), AllDay = true, Title = title, Description = description }) + "\n");
            return new AddCalendarEventResult { Success = true, CalendarName = PhoneCalendar.CalendarName, StartDate = start };
        }

        public void OpenCalendarAppAt(AddCalendarEventResult result) => Host.Note("open calendar at " + result.StartDate?.ToString("yyyy-MM-dd"));

        public void FallbackAddCalendarAllDayEvent(string title, string description, DateTime start) =>
            Host.Note("add all-day calendar event " + start.ToString("yyyy-MM-dd") + ": " + title + " (" + description + ")");
    }

    public class PermissionService_Android : IPermissionService
    {
        /// <summary>
        /// Every check passes at once and nothing is asked, while on Android the user can refuse
        /// location or calendar access and the callback then gets false.
        /// </summary>
        public void CheckLocationPermission(CheckLocationMessages messages, Action<bool> completion) => completion(true);

        public bool IsPreciseLocationEnabled() => true;

        public bool IsCrudeLocationEnabled() => true;

        public bool IsCalendarPermissionDenied() => false;

        public bool IsCalendarPermissionEnabled() => true;

        public void RequestCalendarPermission(CheckCalendarMessages messages, Action<bool, string> completion) => completion(true, "");
    }

    public class EmailService_Android : IEmailService
    {
        /// <summary>
        /// CanSend is fixed at true, and ShowDraftAsync prints the draft as a note instead of
        /// opening a mail app for the user to pick.
        /// </summary>
        public bool CanSend => true;

        public Task ShowDraftAsync(string subject, string body, bool html, string to, string chooseMailAppTitle) =>
            ShowDraftAsync(subject, body, html, new[] { to }, new string[0], new string[0], chooseMailAppTitle);

        public Task ShowDraftAsync(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, string chooseMailAppTitle)
        {
            Host.Note(chooseMailAppTitle + ": e-mail draft\n  to: " + string.Join(", ", to)
                + (cc?.Length > 0 ? "\n  cc: " + string.Join(", ", cc) : "")
                + (bcc?.Length > 0 ? "\n  bcc: " + string.Join(", ", bcc) : "")
                + "\n  subject: " + subject
                + "\n  body: " + (html ? WebViewLoader.ToText(body, int.MaxValue) : body)?.Replace("\n", "\n    "));
            return Task.FromResult(0);
        }
    }

    public class ClipboardService_Android : IClipboardService
    {
        /// <summary>
        /// The text lives only in this object, unlike Android's clipboard, which other apps share
        /// and which keeps its text after the app ends.
        /// </summary>
        string _Text;

        public void CopyToClipboard(string text, string copiedToastText = null)
        {
            _Text = text;
            if (copiedToastText != null)
                Host.Note("toast: " + copiedToastText);
        }

        public string GetStringFromClipboard() => _Text;
    }

    // "Db" files are the app's internal storage, document files its external storage.
    public class FileSystemService_Android : IFileSystemService
    {
        static readonly string Db = Path.Combine(Host.DataFolder, "db"), Documents = Path.Combine(Host.DataFolder, "Documents");

        static string DbPath(string path) => Path.Combine(Db, path);

        static string Prepare(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        public bool ExistsInDb(string filename) => File.Exists(DbPath(filename));

        public void SaveToDb(string filename, string data) => File.WriteAllText(Prepare(DbPath(filename)), data);

        public string LoadFromDb(string filename) => ExistsInDb(filename) ? File.ReadAllText(DbPath(filename)) : null;

        public void RemoveDbFile(string filename)
        {
            if (ExistsInDb(filename))
                File.Delete(DbPath(filename));
        }

        public IEnumerable<string> EnumerateDbFiles(string path) => EnumerateDbFiles(path, "*");

        public IEnumerable<string> EnumerateDbFiles(string path, string pattern) => Directory.Exists(DbPath(path))
            ? Directory.GetFiles(DbPath(path), pattern).Select(f => Path.GetRelativePath(Db, f)).ToList()
            : new List<string>();

        public void DeleteDbDirectoryAtPath(string path)
        {
            if (Directory.Exists(DbPath(path)))
                Directory.Delete(DbPath(path), true);
        }

        public Task SaveToDbAsync(string filename, string data) => Task.Run(() => SaveToDb(filename, data));

        public Task<string> LoadFromDbAsync(string filename) => Task.Run(() => LoadFromDb(filename));

        public Task RemoveDbFileAsync(string filename) => Task.Run(() => RemoveDbFile(filename));

        public Task<IEnumerable<string>> EnumerateDbFilesAsync(string path) => Task.Run(() => EnumerateDbFiles(path));

        public Task<IEnumerable<string>> EnumerateDbFilesAsync(string path, string pattern) => Task.Run(() => EnumerateDbFiles(path, pattern));

        public bool DocumentFileExists(string filename) => File.Exists(GetPathForDocumentFile(filename));

        public DateTime? DocumentFileLastModified(string filename) =>
            DocumentFileExists(filename) ? File.GetLastWriteTime(GetPathForDocumentFile(filename)) : (DateTime?)null;

        public string GetPathForDocumentFile(string filename) => Path.Combine(Documents, filename);

        public void SaveDocumentFile(string filename, Stream fileStream)
        {
            using (var file = File.Create(Prepare(GetPathForDocumentFile(filename))))
                fileStream.CopyTo(file);
        }

        public Stream GetDocumentFileStream(string filename) => File.OpenRead(GetPathForDocumentFile(filename));

        public async Task SaveDocumentFileAsync(string filename, Stream fileStream)
        {
            using (var file = File.Create(Prepare(GetPathForDocumentFile(filename))))
                await fileStream.CopyToAsync(file);
        }
    }

    // Every entry goes to log.txt in the data folder; warnings and errors also to stderr.
    public class LogService_Android : ILogService
    {
        static readonly string FilePath = Path.Combine(Host.DataFolder, "log.txt");
        static readonly object FileLock = new object();

        public void DLog(string message, LogTag tag = LogTag.GENERAL) => Write("D", message, null, tag);

        public void ILog(string message, LogTag tag = LogTag.GENERAL) => Write("I", message, null, tag);

        public void ILog(string message, Exception e, LogTag tag = LogTag.GENERAL) => Write("I", message, e, tag);

        public void WLog(string message, LogTag tag = LogTag.GENERAL) => Write("W", message, null, tag);

        public void WLog(string message, Exception e, LogTag tag = LogTag.GENERAL) => Write("W", message, e, tag);

        public void ELog(string message, LogTag tag = LogTag.GENERAL) => Write("E", message, null, tag);

        public void ELog(string message, Exception e, LogTag tag = LogTag.GENERAL) => Write("E", message, e, tag);

        static void Write(string level, string message, Exception e, LogTag tag)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " [" + tag + "] " + message + (e == null ? "" : " " + e);
            lock (FileLock)
                File.AppendAllText(FilePath, line + Environment.NewLine);
            if (level == "W" || level == "E")
                Console.Error.WriteLine(line);
        }
    }

    // The phone's language: LC_ALL or LANG (e.g. sv_SE.UTF-8), else en-US.
    public class LocalizationService_Android : ILocalizationService
    {
        /// <summary>
        /// The culture comes from the host's environment variables, not from a phone's language
        /// setting, so it is read anew on each call from the process environment.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var lang = Environment.GetEnvironmentVariable("LC_ALL");
            if (string.IsNullOrEmpty(lang))
                lang = Environment.GetEnvironmentVariable("LANG") ?? "";
            lang = lang.Split('.')[0].Replace('_', '-');
            try
            {
                return lang == "" || lang == "C" || lang == "POSIX" ? new CultureInfo("en-US") : new CultureInfo(lang);
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo("en-US");
            }
        }
    }
}
