/*
 * Groups platform-specific operations behind one interface: network-activity signals, web view
 * cache clearing, device and app identity, display scaling, PDF opening and calendar access.
 * GetCalendars supplies the calendar that AddCalendarAllDayEvent takes, and OpenCalendarAppAt
 * takes the result of that call. FallbackAddCalendarAllDayEvent needs no calendar.
 */
using System;
using System.Collections.Generic;

namespace PriroBex.Core.Dependencies
{
	public interface ICompatibilityService
	{
		void WillStartNetworkOperation ();
		void DidFinishNetworkOperation ();
		void ClearWebViewCaches();
		string GetDeviceModelName();
		string GetOsName();
		string GetOsVersion();
		string GetAppId();
		string GetAppName();
		string GetAppVersion();
		bool IsAndroidSdkOrLater(BuildVersionCodes buildVersionCode);
		double GetPixelSize(double pointSize);
		double? GetUserPrefFontScale();
		void OpenPdfFile(string filename, string filepath, string openPdfFileLocalizedAction, Action<Exception> errorAction);
		List<Calendar> GetCalendars();
		AddCalendarEventResult AddCalendarAllDayEvent(Calendar selectedCalendar, string title, string description, DateTime start);
		void OpenCalendarAppAt(AddCalendarEventResult result);
		void FallbackAddCalendarAllDayEvent(string title, string description, DateTime start);
	}
}
