/*
 * Holds the beta build's fixed settings. Beta has its own proxy addresses but uses the same
 * sign-in service and OAuth2 host as production, together with a beta OAuth2 resource. Its
 * properties supply the debug and crash switches, telemetry keys, minimum log level and debug-menu
 * log tags. All getters return constants except the instrumentation key, which branches on the
 * platform. The member set matches the other configuration classes, so keep them in step.
 */
using System;
using System.IO;
using Xamarin.Forms;

using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Conf
{
	public class PriroBexBetaConf
	{
		//
		// the following values are intentionally not exposed as application settings
		// since In most cases they should not be changed between two different 
		// builds of the app.
		//
		public const string ApiBaseUrl = "https://proxy-beta.example/api/";
		/// <summary>
		/// Keep the trailing slash on the base addresses. When a relative path is resolved against
		/// a base without one, System.Uri replaces the last segment instead of appending to it.
		/// </summary>
		public const string ResourceBaseUrl = "https://proxy-beta.example/Resources/";
		/// <summary>
		/// Unlike the development and test-internal builds, beta signs in through the same mobile
		/// authentication service and OAuth2 host as production. On the sign-in side it differs
		/// from production only in the OAuth2 resource.
		/// </summary>
		public const string MobileAuthBaseUrl = "https://mobileauth.example/";

		public const string SupportMailAddress = "developer@example.com";
		public const string AppName = "Campus-app Beta";
            
		//
		// the following values are used when configuring OAuth2 authentication
		//
		public const string OAuth2AdfsHost = "fs.example";
		public const string OAuth2ClientId = "YOUR_OAUTH2_CLIENT_ID";
		public const string OAuth2Resource = "https://www.student.university.example/app/beta";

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
				// Beta and production both hide the debug menu and disable crash generation.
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
					// Throws on any platform other than iOS or Android, naming that platform in
					// the message.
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
				// WARN, as in production, whereas the development and test-internal builds return
				// DEBUG.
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
