/*
 * Android-side answers to device, app and display questions, plus PDF opening and system calendar
 * access, for the shared code. Most calls act on whichever activity CrossCurrentActivity currently
 * tracks, while cache clearing and the storage permission prompt go through MainActivity.Instance.
 * For PDFs, OpenPdfFile asks MainActivity for write-storage permission. OpenPdfFileInternal then
 * copies the file to public external storage and launches a chooser, and any failure arrives at
 * the caller's errorAction as an exception. For calendars, a private query lists the visible,
 * writable calendars, and both GetCalendars and AddCalendarAllDayEvent build on it. Dates are
 * turned into epoch milliseconds by the TimeInMillis extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AndroidX.Core.Content;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Webkit;
using Java.IO;
using Java.Util;
using PriroBex.Core.Dependencies;
using PriroBex.Droid.Util;
using Plugin.CurrentActivity;
using BuildVersionCodes = PriroBex.Core.Dependencies.BuildVersionCodes;
using Calendar = PriroBex.Core.Dependencies.Calendar;
using Environment = Android.OS.Environment;
using TimeZone = Java.Util.TimeZone;
using Uri = Android.Net.Uri;

namespace PriroBex.Droid
{
	public class CompatibilityService_Android : ICompatibilityService
	{
		private const string OS_NAME_ANDROID = "Android";
		private const string Prirobex_Name = "PriroBex";

		public CompatibilityService_Android ()
		{
		}

		/// <summary>
		/// Looked up anew on every access, so each call uses the activity the plugin tracks at that
		/// moment rather than one captured at construction.
		/// </summary>
		Android.App.Activity CurrentActivity {
			get {
				return CrossCurrentActivity.Current.Activity;
			}
		}

		/// <summary>
		/// Both network hooks are empty on Android, so calling them has no effect.
		/// </summary>
		public void WillStartNetworkOperation(){
		}

		public void DidFinishNetworkOperation(){
		}

		/// <summary>
		/// A temporary WebView is created only to reach the app-wide WebView cache; true also
		/// deletes disk files. Cookie clearing uses the asynchronous call without a callback on
		/// Lollipop and later, and the older synchronous call below that.
		/// </summary>
		public void ClearWebViewCaches() {
			WebView webkit = new WebView(MainActivity.Instance);
			webkit.ClearCache(true);
			if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop) {
				CookieManager.Instance.RemoveAllCookies(null);
			} else {
				CookieManager.Instance.RemoveAllCookie();
			}
		}

		public string GetDeviceModelName() {
			var manufacturer = Build.Manufacturer;
			var model = Build.Model;
		    // Avoids naming the maker twice, using a case-sensitive comparison. Manufacturer
		    // "Google" with model "Google Pixel" returns "Google Pixel", while "samsung" with
		    // "SM-G991B" returns "SAMSUNG SM-G991B".
		    if (model.StartsWith(manufacturer) || string.IsNullOrEmpty(manufacturer))
		    {
		        return model;
		    }
			return manufacturer.ToUpperInvariant() +" "+model;
		}

		public string GetOsName() {
			return OS_NAME_ANDROID;
		}

		public string GetOsVersion() {
			return Build.VERSION.Release;
		}

		/// <summary>
		/// Compares plain integers, so it holds only as far as the shared BuildVersionCodes values
		/// equal Android API levels.
		/// </summary>
		public bool IsAndroidSdkOrLater(BuildVersionCodes buildVersionCode) {
			return (int) Build.VERSION.SdkInt >= (int) buildVersionCode;
		}

		public string GetAppId() {
			return CurrentActivity.PackageName;
		}

		public string GetAppName() {
			return Prirobex_Name;
		}

		public string GetAppVersion() {
			var context = CurrentActivity;
			// Flag 0 asks for no extra package details; VersionName is the user-facing version
			// string from the manifest.
			return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
		}

        public double GetPixelSize(double pointSize) {
    		// Treats the input as density-independent pixels. For example, 10 on a screen with
    		// density 2.0 gives 20 physical pixels.
    		return TypedValue.ApplyDimension(ComplexUnitType.Dip, (float) pointSize, CurrentActivity.Resources.DisplayMetrics);
        }

        public double? GetUserPrefFontScale() {
            // returns current system font size multiplier (from Settings > Display > Font Size)
            try {
                var StandardFontSize = 1.0; // Android System Default (100%) is taken as the standard font size
                var userPrefFontScale = Settings.System.GetFloat(CurrentActivity.ContentResolver, Settings.System.FontScale);
                // Only scales above 1.01 are reported. A setting of 1.15 returns 1.15, while 1.0
                // or a reduced 0.85 returns null, so smaller fonts are treated like the default.
                return userPrefFontScale > StandardFontSize + 0.01 ? (double?)userPrefFontScale : null;
            } catch (Settings.SettingNotFoundException) {
                return null;
            }
        }

        private bool IsExternalStorageWritable() {
            var state = Environment.ExternalStorageState;
            // Only the fully mounted state counts; a read-only mount is reported as not writable.
            if (Environment.MediaMounted.Equals(state)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the source into a public Documents or Downloads folder and returns the new File.
        /// A file with the same name is overwritten, and any failure surfaces as
        /// OpenPdfFileException with reason FailedToWriteExternalStorage.
        /// </summary>
        private File CopyToExternalStoragePrivateFile(string filename, string sourceFilePath) {
            if (!IsExternalStorageWritable ()) {
                throw new OpenPdfFileException (OpenPdfFileExceptionReason.FailedToWriteExternalStorage, "External storage not writable");
            }

            string targetFolder;
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Kitkat) {
                // API >= the 19 KITKAT version
                targetFolder = Environment.DirectoryDocuments;

                // The DOCUMENTS folder doesn't exist somewhere between the KITKAT and Lollipop versions, fallback to DOWNLOADS for those versions
                File documentsExternalStorage = Environment.GetExternalStoragePublicDirectory(targetFolder);
                // A missing Documents folder on this device switches the target to Downloads.
                if (documentsExternalStorage == null || !documentsExternalStorage.Exists()) {
                    targetFolder = Environment.DirectoryDownloads;
                }
            } else {
                // Backwards compatibility for API < the 19 KITKAT version
                targetFolder = Environment.DirectoryDownloads;
            }

            var storagePath = Environment.GetExternalStoragePublicDirectory(targetFolder);
            var file = new File(storagePath, filename);

            FileInputStream input = null;
            FileOutputStream output = null;
            try {
                // Creates the target folder if needed; the Mkdirs result is not checked, so a
                // failure shows up when the output stream is opened.
                storagePath.Mkdirs();
                input = new FileInputStream(sourceFilePath); 
                output = new FileOutputStream(file);

                // The whole file is held in one buffer sized from Available() and written in a
                // single call.
                byte[] buffer = new byte[input.Available()];
                input.Read(buffer);
                output.Write(buffer);
                input.Close();
                output.Close();
			} catch (IOException e) {
				throw new OpenPdfFileException(OpenPdfFileExceptionReason.FailedToWriteExternalStorage, e.Message);
			} finally {
				// The streams may already be closed above; a repeated close is harmless, and
				// errors from it are swallowed so they cannot hide the original exception.
				try { input?.Close(); } catch (IOException) { }
				try { output?.Close(); } catch (IOException) { }
			}
			return file;
		}

        /// <summary>
        /// Errors are never thrown to the caller. Permission denial and every failure in the copy
        /// or launch are passed to errorAction from inside the permission callback.
        /// </summary>
        public void OpenPdfFile(string filename, string filepath, string openPdfFileLocalizedAction, Action<Exception> errorAction) {
			MainActivity.Instance.CheckWriteExternalStoragePermission ((success) => {
				try {
					if (success) {
						OpenPdfFileInternal(filename, filepath, openPdfFileLocalizedAction);
					} else {
						// Thrown inside the try so that denial reaches errorAction through the
						// same path as other failures.
						throw new OpenPdfFileException (OpenPdfFileExceptionReason.PermissionDenied, "Permission not granted");
					}
				} catch (Exception ex) {
					errorAction.Invoke (ex);
				}
			});
		}

        /// <summary>
        /// Public and without its own permission check, so callers must already hold write access
        /// to external storage.
        /// </summary>
        public void OpenPdfFileInternal(string filename, string filepath, string openPdfFileLocalizedAction) {
			var file = CopyToExternalStoragePrivateFile(filename, filepath);
			var intent = new Intent (Intent.ActionView);
			// The copied file is passed as a file Uri with the PDF MIME type. NoHistory keeps the
			// viewer activity out of the back stack once the user leaves it.
			intent.SetDataAndType (Uri.FromFile (file), "application/pdf");
			intent.SetFlags(ActivityFlags.NoHistory);
			var chooserIntent = Intent.CreateChooser (intent, openPdfFileLocalizedAction);
			try {
				CurrentActivity.StartActivity (chooserIntent);
			} catch (ActivityNotFoundException e) {
				throw new OpenPdfFileException (OpenPdfFileExceptionReason.FailedToOpenApplicationForPdf, e.Message);
			}
		}

        public List<Calendar> GetCalendars() {
			// OrderByDescending on a bool puts primary calendars first. LINQ ordering is stable,
			// so the rest keep the provider's order.
			var availableCalendars = GetCalendars (CurrentActivity.ContentResolver)
				.OrderByDescending(c => c.Item3);

			return availableCalendars.Select(delegate(Tuple<long, string, bool> c) {
				// Keeps the provider row id so AddCalendarAllDayEvent can find the same calendar
				// again.
				var cal = new AndroidCalendar() {
					CalendarId = c.Item1,
				};
				cal.CalendarName = c.Item2;
				cal.IsPrimary = c.Item3;
				return (Calendar)cal;
			}).ToList();
		}

        public AddCalendarEventResult AddCalendarAllDayEvent(Calendar selectedCalendar, string title, string description, DateTime start) {
			var result = new AddCalendarEventResult () {
				StartDate = start
            };

			var cr = CurrentActivity.ContentResolver;

			var calendars = GetCalendars (cr);
			// Re-queries the provider instead of trusting the passed object. A calendar hidden or
			// made read-only since it was listed therefore yields "No calendar found."
			var sel = calendars.FirstOrDefault (c => c.Item1 == (selectedCalendar as AndroidCalendar).CalendarId);
			if (sel == null) {
				result.Error = "No calendar found.";
				return result;
			}
			var sel_cal_id = sel.Item1;
			result.CalendarName = sel.Item2;

			ContentValues values = new ContentValues();
			// Times are wall-clock times in the device time zone. For a given day, the start is
			// noon of that day and the end is the following midnight.
			values.Put(CalendarContract.Events.InterfaceConsts.Dtstart, start.Date.AddHours(12).TimeInMillis());
			values.Put(CalendarContract.Events.InterfaceConsts.Dtend, start.AddDays(1).Date.TimeInMillis());
			values.Put(CalendarContract.Events.InterfaceConsts.Title, title);
			values.Put(CalendarContract.Events.InterfaceConsts.Description, description);
			values.Put(CalendarContract.Events.InterfaceConsts.AllDay, true);
			values.Put(CalendarContract.Events.InterfaceConsts.HasAlarm, true);
			values.Put(CalendarContract.Events.InterfaceConsts.CalendarId, sel_cal_id);
			values.Put(CalendarContract.Events.InterfaceConsts.EventTimezone, TimeZone.Default.ID);
			Uri uri = null;
			try
			{
				uri = cr.Insert(CalendarContract.Events.ContentUri, values);
				// Insert returns a null Uri when the provider does not create the row, which
				// counts as failure.
				result.Success = uri != null;
			}
			catch (System.Exception ex)
			{
				result.Error = ex.Message;
			}
			if (result.Success)
			{
				// The new event's id is the last segment of the returned content Uri, for example
				// ".../events/42" gives 42.
				long eventID = long.Parse(uri.LastPathSegment);
				result.AndroidEventId = eventID;
				new LogService_Android().DLog($"AddCalendarAllDayEvent {eventID}", LogTag.Operation);

				// A fresh ContentValues is used so that none of the event columns leak into the
				// reminder row.
				values = new ContentValues();
				values.Put(CalendarContract.Reminders.InterfaceConsts.EventId, eventID);
				values.Put(CalendarContract.Reminders.InterfaceConsts.Method, (int)RemindersMethod.Alert);
				// Reminder minutes count back from the event start, so this sets the reminder 960
				// minutes before the start.
				values.Put(CalendarContract.Reminders.InterfaceConsts.Minutes, 16 * 60); // 16 * 60 = alert at 8 o'clock on the day before
				try
				{
					uri = cr.Insert(CalendarContract.Reminders.ContentUri, values);
					// Overwrites the event's Success. A failed reminder therefore reports false
					// even though the event exists and AndroidEventId is set.
					result.Success = uri != null;
				}
				catch (System.Exception ex)
				{
					result.Error = ex.Message;
				}
			}
			return result;
		}

		// Projection array. Creating indices for this array instead of doing
		// dynamic lookups improves performance.
		public static readonly string[] EVENT_PROJECTION = new string[] {
			CalendarContract.Calendars.InterfaceConsts.Id,                           // 0
			CalendarContract.Calendars.InterfaceConsts.AccountName,                  // 1
			CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,          // 2
			CalendarContract.Calendars.InterfaceConsts.IsPrimary                     // 3
		};

		// The indices for the projection array above.
		private const int PROJECTION_ID_INDEX = 0;
		private const int PROJECTION_ACCOUNT_NAME_INDEX = 1;
		private const int PROJECTION_DISPLAY_NAME_INDEX = 2;
		private const int PROJECTION_IS_PRIMARY_INDEX = 3;

		/// <summary>
		/// Returns visible calendars whose access level is at least contributor, meaning events can
		/// be written to them. Results are yielded lazily, so the cursor stays open until
		/// enumeration ends or is abandoned, and disposal closes it. Every call runs a new query.
		/// </summary>
		private IEnumerable<Tuple<long, string, bool>> GetCalendars(ContentResolver cr) {
			String selection = "((" +
				CalendarContract.Calendars.InterfaceConsts.Visible + " = ?) AND (" +
				CalendarContract.Calendars.InterfaceConsts.CalendarAccessLevel + " >= ?))";

			String[] selectionArgs = new String[] {
				"1",
				((int)CalendarAccess.AccessContributor).ToString()
			};

            using (var cur = cr.Query (CalendarContract.Calendars.ContentUri, EVENT_PROJECTION, selection, selectionArgs, null)) {
    			while (cur.MoveToNext ()) {
                    var id = cur.GetLong (PROJECTION_ID_INDEX);
                    var accName = cur.GetString (PROJECTION_ACCOUNT_NAME_INDEX);
                    var displayName = cur.GetString (PROJECTION_DISPLAY_NAME_INDEX);
                    // The provider stores IsPrimary as an integer, where 1 means primary.
                    var isPrimary = cur.GetInt (PROJECTION_IS_PRIMARY_INDEX) == 1 ? true : false; // Number to Boolean

                    // Adds the account name only when it differs from the display name. For
                    // example, "Work" on account "A" becomes "Work (A)", while "A" on account "A"
                    // stays "A".
                    var listDisplayName = (accName != displayName) ? (displayName + " (" + accName + ")") : displayName;

                    yield return new Tuple<long, string, bool>(id, listDisplayName, isPrimary);
                }
            }
		}

        /// <summary>
        /// Builds a calendar content Uri ending in "time/&lt;millis&gt;" for midnight of the start
        /// day to open the calendar app at that day. It does nothing when StartDate is empty.
        /// </summary>
        public void OpenCalendarAppAt(AddCalendarEventResult result) {
			if (result.StartDate.HasValue) {
				var builder = CalendarContract.ContentUri.BuildUpon();
				builder.AppendPath("time");
				ContentUris.AppendId(builder, result.StartDate.Value.Date.TimeInMillis());
				var intent = new Intent(Intent.ActionView).SetData(builder.Build());
				CurrentActivity.StartActivity(intent);
			}
		}

        /// <summary>
        /// Hands the event to the calendar app's own insert screen instead of writing to the
        /// provider. Here the event runs from midnight to the next midnight, with no noon shift.
        /// The launch happens on a worker thread, and a failure is reported by a toast posted back
        /// to the UI thread.
        /// </summary>
        public void FallbackAddCalendarAllDayEvent(string title, string description, DateTime start) {
			Intent intent = new Intent(Intent.ActionInsert);
			intent.SetData(CalendarContract.Events.ContentUri);
			intent.PutExtra(CalendarContract.ExtraEventBeginTime, start.Date.TimeInMillis());
			intent.PutExtra(CalendarContract.ExtraEventEndTime, start.AddDays(1).Date.TimeInMillis());
			intent.PutExtra(CalendarContract.Events.InterfaceConsts.Title, title);
			intent.PutExtra(CalendarContract.Events.InterfaceConsts.Description, description);
			intent.PutExtra(CalendarContract.Events.InterfaceConsts.AllDay, true);
			System.Threading.Tasks.Task.Run(() => {
				try {
					CurrentActivity.StartActivity(intent);
				} catch (Exception) {
					CurrentActivity.RunOnUiThread(() =>
						Android.Widget.Toast.MakeText(CurrentActivity.ApplicationContext,
							"Unable to add calendar event", Android.Widget.ToastLength.Short).Show());
				}
			});
		}
	}
}
