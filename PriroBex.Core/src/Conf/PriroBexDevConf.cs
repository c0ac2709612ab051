/*
 * Holds the development build's fixed settings as public constants and static properties. These
 * cover the base addresses for the API, resources and mobile sign-in service, the OAuth2
 * parameters, the app name and support contact, switches for the debug menu and crash generation,
 * telemetry keys, the minimum log level and the log tags shown in the debug menu. Every getter
 * returns a constant, except the instrumentation key, which branches on the platform. The
 * test-internal, beta and production classes declare the same members with the same types, so a
 * member added here needs its counterpart in each of them.
 */
using System;
using System.IO;
using Xamarin.Forms;

using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Conf
{
	public class PriroBexDevConf
	{
		//
		// the following values are intentionally not exposed as application settings
		// since In most cases they should not be changed between two different 
		// builds of the app.
		//
		public const string ApiBaseUrl = "https://proxy-test.example/api/";
		public const string ResourceBaseUrl = "https://proxy-test.example/Resources/";
		/// <summary>
		/// Being const, these values are copied into each assembly that reads them when that
		/// assembly is compiled, so a change only takes effect once those callers are rebuilt.
		/// </summary>
		public const string MobileAuthBaseUrl = "https://mobileauth-test.example/";
		public const string SupportMailAddress = "developer@example.com";
		public const string AppName = "Campus-app Dev";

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
				return true;
			}
		}

		public static bool IsCrashGenerationAvailable {
			get {
				// Of the four configurations, only this one returns true here.
				return true;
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
					// Any platform other than iOS or Android makes this getter throw, with the
					// platform name in the message, so reading it there fails at the call site.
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
				// DEBUG here and in the test-internal build, whereas beta and production return
				// WARN.
				return LogLevel.DEBUG;
			}
		}

        /// <summary>
        /// The App Center keys are split by platform and leave the choice to the caller, while the
        /// instrumentation key above makes that choice itself from Device.OS.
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
