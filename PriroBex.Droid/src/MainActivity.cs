/*
 * Hosts the Xamarin.Forms app on Android and handles runtime permission checks for location,
 * calendar and external storage. OnCreate initializes Forms, maps, NControl and user dialogs,
 * loads App, and publishes the activity through the static Instance so shared code can call the
 * check methods. Each check method either answers its completion callback right away or stores the
 * callback in a field and asks Android for permission. OnRequestPermissionsResult later routes the
 * answer by request code, invokes the stored callback and clears it. Only one pending callback per
 * permission kind is held, so a second request made before the first answer overwrites the first
 * callback.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using Acr.UserDialogs;
using Android.Locations;
using Xamarin.Forms;
using AndroidX.Core.Content;
using Android.Provider;
using PriroBex.Core.Dependencies;
using PriroBex.Core;
using Xamarin.Forms.Platform.Android;
using NControl.Droid;

namespace PriroBex.Droid
{
    [Activity(Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsApplicationActivity
    {
        /// <summary>
        /// Assigned in OnCreate to the most recently created activity; it is null until then.
        /// </summary>
        public static MainActivity Instance;

        /// <summary>
        /// Pending location callback, stored only while a system request or a rationale dialog is
        /// outstanding, and set back to null once OnRequestPermissionsResult has invoked it.
        /// </summary>
        private Action<bool> _CheckLocationPermissionCompletion;

        private CheckLocationMessages _CheckLocationMessages;

        /// <summary>
        /// Request codes tell OnRequestPermissionsResult which stored callback to answer, so the
        /// three values must stay distinct.
        /// </summary>
        private const int RequestLocationId = 0;

        private const int RequestExtStorageId = 1;

        private const int RequestCalendarId = 2;

        private readonly string[] PermissionsLocation =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation
        };

        private readonly string[] PermissionsCalendar =
        {
            Android.Manifest.Permission.ReadCalendar,
            Android.Manifest.Permission.WriteCalendar
        };

        private readonly string[] PermissionsExternalStorage =
        {
            Android.Manifest.Permission.WriteExternalStorage
        };

        private Action<bool, string> _CheckCalendarPermissionCompletion;

        private CheckCalendarMessages _CheckCalendarMessages;

        private Action<bool> _CheckStoragePermissionCompletion;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Assigned before LoadApplication so code started by App can already reach this
            // activity.
            Instance = this;

            Xamarin.Forms.Forms.Init(this, bundle);

            Xamarin.FormsMaps.Init(this, bundle);

            NControlViewRenderer.Init();

            UserDialogs.Init(this);

            LoadApplication (new App ());

            // Builds a transparent colour drawable and sets it as the action bar icon, so no
            // visible icon is drawn.
            var color = new Android.Graphics.Color(ContextCompat.GetColor(this, Android.Resource.Color.Transparent));
            this.ActionBar.SetIcon(new Android.Graphics.Drawables.ColorDrawable(color));
        }

        /// <summary>
        /// Location services are checked before permissions: if neither the GPS nor the network
        /// provider is enabled, the user sees a message and the callback gets false without any
        /// permission prompt.
        /// </summary>
        public void CheckLocationPermission(CheckLocationMessages messages, Action<bool> completion)
        {
            _CheckLocationMessages = messages;

            var locationManager = (LocationManager)GetSystemService(Context.LocationService);

            var gps_enabled = false;
            var network_enabled = false;

            // A provider lookup that throws is treated the same as a disabled provider.
            try
            {
                gps_enabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                network_enabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch (Exception)
            {
                // ignored
            }

            if (!gps_enabled && !network_enabled)
            {
                ShowErrorDialog(messages.LocationDisabledOnPhoneMessage);
                completion(false);
                return;
            }
                
            // Below API 23 (Marshmallow), permissions are granted at install time, so there is
            // nothing to request.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                completion(true);
                return;
            }

            // Only fine location decides whether permission is already granted, although the
            // request below asks for both coarse and fine location.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted)
            {
                completion(true);
                return;
            }

            // When Android asks for a rationale, the explanation dialog is shown first and the
            // permission request is sent only after the user taps Ok; that dialog cannot be
            // cancelled because it has an okAction.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation))
            {
                if (_CheckLocationMessages != null)
                {
                    ShowErrorDialog(
                        error: _CheckLocationMessages.LocationUsageExplanationMessage, 
                        okAction: () => ActivityCompat.RequestPermissions(this, PermissionsLocation, RequestLocationId));
                }

                _CheckLocationPermissionCompletion = completion;
            }
            else
            {
                ActivityCompat.RequestPermissions(this, PermissionsLocation, RequestLocationId);
                _CheckLocationPermissionCompletion = completion;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestLocationId:
                    {
                        // Location counts as granted only when every requested permission was
                        // granted; an empty result array is treated as a denial.
                        if (grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted))
                        {
                            _CheckLocationPermissionCompletion?.Invoke(true);
                            _CheckLocationPermissionCompletion = null;
                        }
                        else 
                        {
                            // On denial, the denied-for-application message is shown before the
                            // callback receives false.
                            if (_CheckLocationMessages != null)
                            {
                                ShowErrorDialog(_CheckLocationMessages.LocationDeniedForApplication);
                            }
                            _CheckLocationPermissionCompletion?.Invoke(false);
                            _CheckLocationPermissionCompletion = null;
                        }
                    }
                    break;

                case RequestExtStorageId:
                    // Only the first result is checked; that is WriteExternalStorage, the only
                    // permission in its request.
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        _CheckStoragePermissionCompletion?.Invoke(true);
                        _CheckStoragePermissionCompletion = null;
                    }
                    else 
                    {
                        _CheckStoragePermissionCompletion?.Invoke(false);
                        _CheckStoragePermissionCompletion = null;
                    }
                    break;

                case RequestCalendarId:
                    // Only the first result is checked. Results follow the requested order, so
                    // this is ReadCalendar, and the outcome of WriteCalendar is ignored here.
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        // The string argument is always empty on this path.
                        _CheckCalendarPermissionCompletion?.Invoke(true, "");
                        _CheckCalendarPermissionCompletion = null;
                    }
                    else
                    {
                        _CheckCalendarPermissionCompletion?.Invoke(false, "");
                        _CheckCalendarPermissionCompletion = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// The dialog can be cancelled only when there is no okAction, so a dialog that leads to a
        /// permission request can be closed only by tapping Ok.
        /// </summary>
        private void ShowErrorDialog(string error, Action okAction = null)
        {
            new AlertDialog.Builder(this)
                .SetMessage(error)
                .SetPositiveButton("Ok", (s, e) => okAction?.Invoke())
                .SetCancelable(okAction == null)
                .Show();
        }

        /// <summary>
        /// Checks without prompting the user, and returns true only when both read and write
        /// calendar permissions are granted.
        /// </summary>
        public bool IsCalendarPermissionEnabled()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return true;
            }

            return PermissionsCalendar.All(p => ContextCompat.CheckSelfPermission(this, p) == Permission.Granted);
        }

        /// <summary>
        /// Follows the same flow as the location check but without the device-setting step, and
        /// requires both calendar permissions before answering true immediately.
        /// </summary>
        public void CheckCalendarPermission(CheckCalendarMessages messages, Action<bool, string> completion)
        {
            _CheckCalendarMessages = messages;

            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                completion(true, "");
                return;
            }

            if (PermissionsCalendar.All(p => ContextCompat.CheckSelfPermission (this, p) == Permission.Granted))
            {
                completion(true, "");
                return;
            }

            // A rationale is shown if Android asks for one for either calendar permission.
            if (PermissionsCalendar.Any(p => ActivityCompat.ShouldShowRequestPermissionRationale (this, p)))
            {
                if (_CheckCalendarMessages != null)
                {
                    ShowErrorDialog(
                        error: _CheckCalendarMessages.CalendarUsageExplanationMessage,
                        okAction: () => ActivityCompat.RequestPermissions(this, PermissionsCalendar, RequestCalendarId));
                }

                _CheckCalendarPermissionCompletion = completion;
            }
            else
            {
                ActivityCompat.RequestPermissions(this, PermissionsCalendar, RequestCalendarId);
                _CheckCalendarPermissionCompletion = completion;
            }
        }

        /// <summary>
        /// Unlike the other checks, this one shows no rationale dialog and takes no messages; if
        /// permission is missing, it goes straight to the system prompt.
        /// </summary>
        public void CheckWriteExternalStoragePermission(Action<bool> completion)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                completion(true);
                return;
            }

            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, PermissionsExternalStorage, RequestExtStorageId);
                _CheckStoragePermissionCompletion = completion;
            }
            else
            {
                completion(true);
            }
        }
    }
}
