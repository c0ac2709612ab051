/*
 * Holds the production build's fixed settings. These are the production proxy and sign-in
 * addresses, the OAuth2 parameters, the app name without an environment suffix and its own support
 * contact. Its properties supply the switches, telemetry keys, minimum log level and debug-menu
 * log tags. Every getter returns a constant, except the instrumentation key, which branches on the
 * platform. LogTags is a writable static array field, so replacing it or changing an element is
 * seen by every reader in the process.
 */
using System;
using System.IO;
using Xamarin.Forms;

using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Conf
{
	public class PriroBexProdConf
	{
		//
		// the following values are intentionally not exposed as application settings
		// since In most cases they should not be changed between two different 
		// builds of the app.
		//
		public const string ApiBaseUrl = "https://proxy.example/api/";
		public const string ResourceBaseUrl = "https://proxy.example/Resources/";
        public const string MobileAuthBaseUrl = "https://mobileauth.example/";
        /// <summary>
        /// Production is the only configuration whose support contact differs from the one shared
        /// by the other three builds.
        /// </summary>
        public const string SupportMailAddress = "helpdesk@student.university.example";

		public const string AppName = "Campus-app";
            
		//
		// the following values are used when configuring OAuth2 authentication
		//
		public const string OAuth2AdfsHost = "fs.example";
		public const string OAuth2ClientId = "YOUR_OAUTH2_CLIENT_ID";
		/// <summary>
		/// The OAuth2 host is shared with beta; the two differ here only in the resource value.
		/// </summary>
		public const string OAuth2Resource = "https://www.student.university.example/app";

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
				// Both switches are off in production, as in beta.
				return false;
			}
		}

		public static bool IsCrashGenerationAvailable {
			get {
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
					// Throws on any platform other than iOS or Android, so reading this key there
					// fails at the caller.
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
				// WARN, the same as beta; the development and test-internal builds return DEBUG.
				return LogLevel.WARN;
			}
		}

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
