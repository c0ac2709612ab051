/*
 * Answers location and calendar permission questions for the shared code. Permission prompts are
 * delegated to MainActivity. The location checks combine provider status with the runtime
 * permission.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;
using AndroidX.Core.Content;
using Xamarin.Forms;

namespace PriroBex.Droid
{
    public class PermissionService_Android : IPermissionService
    {
        public void CheckLocationPermission(CheckLocationMessages messages, System.Action<bool> completion)
		{
			MainActivity.Instance.CheckLocationPermission (messages, completion);
		}

		public bool IsPreciseLocationEnabled()
        {
            return IsLocationEnabled(Android.Manifest.Permission.AccessFineLocation);
        }

        public bool IsCrudeLocationEnabled()
        {
            return IsLocationEnabled(Android.Manifest.Permission.AccessCoarseLocation);
        }

        /// <summary>
        /// Returns true only when GPS or network location is switched on and, on Android 6 or
        /// later, the given permission is granted.
        /// </summary>
        private bool IsLocationEnabled(string locationPermission)
        {
            var locationManager = (LocationManager)Forms.Context.GetSystemService(Android.Content.Context.LocationService);

            var gpsEnabled = false;
            var networkEnabled = false;
            try
            {
                // An exception from the provider query counts as disabled rather than being
                // thrown.
                gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch (Exception)
            {
            }

            try
            {
                networkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch (Exception)
            {
            }

            if (!gpsEnabled && !networkEnabled)
            {
                return false;
            }

            // Before Android 6, permissions are granted at install time, so provider status is
            // enough.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                return true;
            }

            if (ContextCompat.CheckSelfPermission(Forms.Context, locationPermission) != Permission.Granted)
            {
                return false;
            }
            return true;
        }

        public bool IsCalendarPermissionDenied()
        {
            return false; // Android doesn't have this use-case - always fresh dialog!
        }

        public bool IsCalendarPermissionEnabled()
        {
            return MainActivity.Instance.IsCalendarPermissionEnabled();
        }

        public void RequestCalendarPermission(CheckCalendarMessages messages, Action<bool, string> completion)
        {
            MainActivity.Instance.CheckCalendarPermission(messages, completion);
        }
    }
}
