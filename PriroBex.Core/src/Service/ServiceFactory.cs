/*
 * Serves as the app-wide registry of services, reached through the static Instance. Most
 * properties create their service on first access and cache it in a backing field, either by
 * constructing it or by resolving a platform implementation through DependencyService.
 * FeatureService is the one that gets rebuilt: SetupOnLogin and CleanOnLogoutAsync discard and
 * recreate it so it reflects the new sign-in state, and ConfigChanged updates its flags in place.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Dependencies;

using AlbeNor.Model.API;
using Microsoft.AppCenter.Crashes;
using PriroBex.Core.Util;

namespace PriroBex.Core.Service
{
	
	public class ServiceFactory
	{
		/// <summary>
		/// Created when the type is first used; services reach each other through this shared
		/// instance.
		/// </summary>
		public static readonly ServiceFactory Instance = new ServiceFactory ();

		/// <summary>
		/// Each backing field stays null until its property is first read, and none is reset except
		/// _FeatureService.
		/// </summary>
		AppVersionService _AppVersionService;
		AuthenticationService _AuthenticationService;
		CampusbussService _CampusbussService;
		CampusbussV2Service _CampusbussV2Service;
		IClipboardService _ClipboardService;
		ICompatibilityService _CompatibilityService;
		ConfigService _ConfigService;
		ConnectivityService _ConnectivityService;
		CourseEvaluationService _CourseEvaluationService;
		FakeDataService _FakeDataService;
		FeatureService _FeatureService;
		InitializationService _InitializationService;
		KalasService _KalasService;
		LocalizationService _LocalizationService;
		ILogService _LogService;
		MessagingService _MessagingService;
		NewsService _NewsService;
		NewStudentService _NewStudentService;
		IPermissionService _PermissionService;
		ReportService _ReportService;
		RoomBookingService _RoomBookingService;
		ScheduleService _ScheduleService;
		SettingsService _SettingsService;
		SimpleMapService _SimpleMapService;
		StudentServicesService _StudentServicesService;
		ITALService _TalService;
		TokenRevokationService _TokenRevokationService;
		IUserPreferencesService _UserPreferencesService;

		public ServiceFactory ()
		{

		}

        /// <summary>
        /// Called after sign-in once the login check has run, so the rebuilt feature service reads
        /// the new state from AuthenticationService.IsLoggedIn.
        /// </summary>
        public void SetupOnLogin() {
            this._FeatureService = null;
            InitFeatureService();
        }

        /// <summary>
        /// Steps run in order and each is awaited. If one throws, the later steps and the feature
        /// service rebuild are skipped and the exception reaches the caller. The rebuild at the end
        /// re-runs the sign-in and schedule checks against the state left by logout.
        /// </summary>
        public async Task CleanOnLogoutAsync()
        {
            await this.UserPreferencesService.ClearAsync();
            await this.ReportService.CleanOnLogoutAsync();
            await this.ScheduleService.CleanOnLogoutAsync();
            this.CampusbussService.CleanOnLogout();
            this.CampusbussV2Service.CleanOnLogout();
            this.NewsService.CleanOnLogout();

            this._FeatureService = null;
            InitFeatureService();
        }

		public AppVersionService AppVersionService {
			get {
				if (this._AppVersionService == null) {
					this._AppVersionService = new AppVersionService ();
				}
				return this._AppVersionService;
			}
		}

		/// <summary>
		/// InitFeatureService reads its login state when building the feature service.
		/// </summary>
		public AuthenticationService AuthenticationService {
			get {
				if (this._AuthenticationService == null) {
					this._AuthenticationService = new AuthenticationService ();
				}
				return this._AuthenticationService;
			}
		}
		
		public CampusbussService CampusbussService {
			get {
				if (this._CampusbussService == null) {
					this._CampusbussService = new CampusbussService ();
				}
				return this._CampusbussService;
			}
		}

        public CampusbussV2Service CampusbussV2Service
        {
            get {
                if (this._CampusbussV2Service == null) {
                    this._CampusbussV2Service = new CampusbussV2Service();
                }
                return this._CampusbussV2Service;
            }
        }

        /// <summary>
        /// If DependencyService yields null, the field stays null and the lookup repeats on the
        /// next access; the same holds for the other DependencyService-backed properties.
        /// </summary>
        public IClipboardService ClipboardService
        {
            get {
                if (this._ClipboardService == null) {
                    this._ClipboardService = DependencyService.Get<IClipboardService>();
                }
                return this._ClipboardService;
            }
        }

        public ICompatibilityService CompatibilityService {
            get {
                if (this._CompatibilityService == null) {
                    this._CompatibilityService = DependencyService.Get<ICompatibilityService>();
                }
                return this._CompatibilityService;
            }
        }
		
		/// <summary>
		/// Both the source FeatureService is built from and the whoami provider that
		/// AuthenticationService uses.
		/// </summary>
		public ConfigService ConfigService {
			get {
				if (this._ConfigService == null) {
					this._ConfigService = new ConfigService ();
				}
				return this._ConfigService;
			}
		}

        public ConnectivityService ConnectivityService
        {
            get {
                if (this._ConnectivityService == null) {
                    this._ConnectivityService = new ConnectivityService();
                }
                return this._ConnectivityService;
            }
        }

        public CourseEvaluationService CourseEvaluationService
        {
            get {
                // Same lazy creation, written with the null-coalescing operator.
                return this._CourseEvaluationService ?? (this._CourseEvaluationService = new CourseEvaluationService());
            }
        }

		/// <summary>
		/// Unlike the other properties, it creates nothing and returns the field as it is.
		/// </summary>
		public FakeDataService FakeDataService {
			get {
				return this._FakeDataService;
			}
		}

		/// <summary>
		/// On the first call the feature service is built straight from the config DTO, without the
		/// HasBuiltSchema check that InitFeatureService performs. Later calls overwrite the period
		/// and feature flags on the existing object, so holders of the instance see the new values
		/// without fetching it again.
		/// </summary>
		internal void ConfigChanged(ConfigDTO config) {	
            if (this._FeatureService == null) {
                this._FeatureService = new FeatureService(config);
                return;
            }
            // Period flags come from the DTO's methods; the rest are copied from its AppConfig
            // section.
            this._FeatureService.IsNewStudentPeriod = config.IsNewStudentPeriod();
            this._FeatureService.IsKalasPeriod = config.IsKalasPeriod();

            this._FeatureService.IsStudyResultsEnabled = config.AppConfig.IsStudyResultsEnabled;
            this._FeatureService.IsCampusbussEnabled = config.AppConfig.IsCampusbussEnabled;
            this._FeatureService.IsRoomBookingEnabled = config.AppConfig.IsStudentRoomBookingEnabled;
            this._FeatureService.IsCourseEvaluationEnabled = config.AppConfig.IsCourseEvaluationEnabled;
        }

        /// <summary>
        /// Always goes through InitFeatureService, so reading it after a reset rebuilds the
        /// instance.
        /// </summary>
        public FeatureService FeatureService {
            get {
                InitFeatureService();

                return this._FeatureService;
            }
        }

        /// <summary>
        /// Builds from ConfigService only when no instance exists. HasBuiltSchema is set to true
        /// only when the synchronous login check passes and the schedule URL stored in the database
        /// is not blank. For example, a signed-in user with an empty stored URL, or a signed-out
        /// user with one, leaves it untouched.
        /// </summary>
        private void InitFeatureService() {
            if (this._FeatureService == null) {
                // Uses cached state or storage only, with no network call and no lock.
                var isLoggedIn = this.AuthenticationService.IsLoggedIn();
                
				var fs = new FeatureService(this.ConfigService);
                
                if(isLoggedIn && !String.IsNullOrWhiteSpace(this.ScheduleService.GetScheduleUrlFromDb())) {
                    fs.HasBuiltSchema = true;
                }
                
                this._FeatureService = fs;
            }
        }
		
		public InitializationService InitializationService {
			get {
				if (this._InitializationService == null) {
					this._InitializationService = new InitializationService ();
				}
				return this._InitializationService;
			}
		}

        public KalasService KalasService {
            get {
                if (this._KalasService == null) {
                    this._KalasService = new KalasService();
                }
                return this._KalasService;
            }
        }

        public LocalizationService LocalizationService {
            get {
                if (this._LocalizationService == null) {
                    // Wraps the platform ILocalizationService resolved at first access.
                    this._LocalizationService = new LocalizationService(DependencyService.Get<ILocalizationService>());
                }
                return this._LocalizationService;
            }
        }

        public ILogService LogService {
            get {
                if (this._LogService == null) {
                    this._LogService = DependencyService.Get<ILogService>();
                }
                return this._LogService;
            }
        }

        public MessagingService MessagingService {
            get {
                if (this._MessagingService == null) {
                    this._MessagingService = new MessagingService();
                }
                return this._MessagingService;
            }
        }

		public NewsService NewsService {
			get {
				if (this._NewsService == null) {
					this._NewsService = new NewsService();
				}
				return this._NewsService;
			}
		}

        public NewStudentService NewStudentService {
            get {
                if (this._NewStudentService == null) {
                    this._NewStudentService = new NewStudentService();
                }
                return this._NewStudentService;
            }
        }

        public IPermissionService PermissionService {
            get {
                if (this._PermissionService == null) {
                    this._PermissionService = DependencyService.Get<IPermissionService>();
                }
                return this._PermissionService;
            }
        }

        public ReportService ReportService
        {
            get {
                if (this._ReportService == null) {
                    this._ReportService = new ReportService();
                }
                return this._ReportService;
            }
        }

		public RoomBookingService RoomBookingService
		{
			get {
				if (this._RoomBookingService == null) {
					this._RoomBookingService = new RoomBookingService();
				}
				return this._RoomBookingService;
			}
		}

        public ScheduleService ScheduleService
        {
            get {
                if (this._ScheduleService == null) {
                    this._ScheduleService = new ScheduleService();
                }
                return this._ScheduleService;
            }
        }

        public SettingsService SettingsService
        {
            get {
                if (this._SettingsService == null) {
                    this._SettingsService = new SettingsService();
                }
                return this._SettingsService;
            }
        }

        public SimpleMapService SimpleMapService
        {
            get {
                if (this._SimpleMapService == null) {
                    this._SimpleMapService = new SimpleMapService();
                }
                return this._SimpleMapService;
            }
        }
        public StudentServicesService StudentServicesService
        {
            get {
                if (this._StudentServicesService == null) {
                    this._StudentServicesService = new StudentServicesService();
                }
                return this._StudentServicesService;
            }
        }
        public ITALService TALService
        {
            get {
                if (this._TalService == null) {
                    // The field is typed by the interface but filled with the concrete TALService.
                    this._TalService = new TALService();
                }
                return this._TalService;
            }
        }

        public TokenRevokationService TokenRevokationService {
            get {
                if (this._TokenRevokationService == null) {
                    this._TokenRevokationService = new TokenRevokationService();
                }
                return this._TokenRevokationService;
            }
        }

        public IUserPreferencesService UserPreferencesService {
            get {
                if (this._UserPreferencesService == null) {
                    // Device.OS is read only on first access; the chosen implementation is kept
                    // for the lifetime of this factory.
                    if (Device.OS == TargetPlatform.Android) {
                        this._UserPreferencesService = new AndroidUserPreferencesService();
                    } else {
                        this._UserPreferencesService = new UserPreferencesService();
                    }
                }
                return this._UserPreferencesService;
            }
        }
    }
}
