/*
 * Holds the internal test build's fixed settings. It shares the development build's service
 * addresses and OAuth2 parameters but has its own app name. Its properties supply the debug-menu
 * and crash-generation switches, telemetry keys, minimum log level and the log tags shown in the
 * debug menu. Each getter returns a constant, except the instrumentation key, which branches on
 * the platform. Members and types match the other configuration classes one for one, so any change
 * here has to be mirrored in them.
 */
using System;
using System.IO;
using Xamarin.Forms;

using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Conf
{
	public class PriroBexTestInternalConf
	{
		//
		// the following values are intentionally not exposed as application settings
		// since In most cases they should not be changed between two different 
		// builds of the app.
		//
		public const string ApiBaseUrl = "https://proxy-test.example/api/";
		public const string ResourceBaseUrl = "https://proxy-test.example/Resources/";
		/// <summary>
		/// These addresses and the OAuth2 values below are the same as in the development build;
		/// only the app name and the crash switch set the two apart.
		/// </summary>
		public const string MobileAuthBaseUrl = "https://mobileauth-test.example/";
		public const string SupportMailAddress = "developer@example.com";
		public const string AppName = "Campus-app Test Internal";

		//
		// the following values are used when configuring OAuth2 authentication
		//
		public const string OAuth2AdfsHost = "fs-test.example";
		public const string OAuth2ClientId = "YOUR_OAUTH2_TEST_CLIENT_ID";
		public const string OAuth2Resource = "https://www.university.example/app/test_short";

		//
		// The following hard-coded values, they should not be changed between builds.
		//
		public const string OAuth2CallbackUrl = "http://localhost/authCallback";
		public const string TALFallbackUrl = "http://www.university.example/student/dagens-tentor/";

		//
		// the following values depend on the build/deployment configuration
		// and must resp. should be changed before deploying to test, beta and
		// production environments
		//
		public static bool IsDebugMenuAvailable {            
			get { 
				// The debug menu stays on in this build, as in development.
				return true;
			}
		}

		public static bool IsCrashGenerationAvailable {
			get {
				// Unlike the development build, crash generation is turned off here.
				return false;
			}
		}

		public static string ApplicationInsightsInstrumentationKey {
			get {
				if (Device.OS == TargetPlatform.iOS)
				{
					return "YOUR_APPLICATION_INSIGHTS_IOS_KEY";
				}
				else if (Device.OS == TargetPlatform.Android)
				{
					return "YOUR_APPLICATION_INSIGHTS_ANDROID_KEY";
				}
				else
				{
					// Platforms other than iOS and Android make this getter throw rather than
					// return a key; the message includes the platform name.
					throw new Exception("Unsupported Device OS '" + Device.OS.ToString() + "'");
				}
			}
		}

		public static string XamarinInsightsApiKey {
			get {
				return "YOUR_XAMARIN_INSIGHTS_API_KEY";
			}
		}

		public static LogLevel MinLogLevel {
			get { 
				// DEBUG, matching the development build; beta and production return WARN instead.
				return LogLevel.DEBUG;
			}
		}

        /// <summary>
        /// Each platform has its own App Center key and the caller picks one. The instrumentation
        /// key above makes that choice itself from Device.OS.
        /// </summary>
        public static string AppCenteriOSKey
        {
            get
            {
                return "YOUR_APP_CENTER_IOS_KEY";
            }
        }

        public static string AppCenterAndroidKey
        {
            get
            {
                return "YOUR_APP_CENTER_ANDROID_KEY";
            }
        }

        /// <summary>
        /// This variable defines which log tags should have their logs 
        /// visible in the debug menu. 
        /// The values are prepended by a time stamp and a custom 'log tag', 
        /// and can also optionally be appended to a Log File,
        /// depending on this class' implementation.
        /// </summary>
        public static LogTag[] LogTags = new LogTag[]
        {
            LogTag.GENERAL,
            LogTag.HTTP, 
            LogTag.SECURITY
        };  
	}
}
