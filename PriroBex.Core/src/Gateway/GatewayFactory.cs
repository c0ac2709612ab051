/*
 * Holds one process-wide factory, Instance, that hands out backend gateway objects. Each gateway
 * property creates its gateway on first read and returns that same cached object on later reads.
 * CreateCampusbussGateway instead builds a fresh gateway on every call from the current Campusbuss
 * configuration in ServiceFactory.
 */
using PriroBex.Core.Service;

namespace PriroBex.Core.Gateway
{
	/// <summary>
	/// The gateway factory exposes all backend SERVICES that this client should have access to.
	/// </summary>
	public class GatewayFactory
	{
		/// <summary>
		/// Shared entry point; the cached gateways live on this one object, so all callers reading
		/// a property get the same instance.
		/// </summary>
		public static readonly GatewayFactory Instance = new GatewayFactory();
        
		/// <summary>
		/// These backing fields stay null until their property is first read.
		/// </summary>
		private CampusbussV2Gateway _CampusbussV2Gateway;
		private ConfigGateway _ConfigGateway;
		private CourseEvaluationGateway _CourseEvaluationGateway;
		private KalasGateway _KalasGateway;
		private MobileAuthGateway _MobileAuthGateway;
		private NewsGateway _NewsGateway;
		private RoomBookingGateway _RoomBookingGateway;
		private ScheduleGateway _ScheduleGateway;
		private StudentServicesGateway _StudentServicesGateway;
		private TALv2Gateway _TalGateway;

        /// <summary>
        /// Creates a new instance of a CampusbussGateway.
        /// </summary>
        /// <returns>The campusbuss gateway.</returns>
		public CampusbussGateway CreateCampusbussGateway()
		{
		    // Not cached: each call reads the config again, so a config change shows up in the
		    // next gateway created.
		    return new CampusbussGateway(ServiceFactory.Instance.ConfigService.GetCampusbussConfig());
		}

        #region Gateway properties

        public CampusbussV2Gateway CampusbussV2Gateway
		{
			get
			{
				if (_CampusbussV2Gateway == null)
				{
					_CampusbussV2Gateway = new CampusbussV2Gateway();
                }
                return _CampusbussV2Gateway;
			}
		}

		public ConfigGateway ConfigGateway
		{
			get
			{
				if (_ConfigGateway == null)
				{
					_ConfigGateway = new ConfigGateway();
				}
                return _ConfigGateway;
			}
		}

		public CourseEvaluationGateway CourseEvaluationGateway
		{
			get
			{
				// Same lazy caching as the other properties, written with the null-coalescing
				// operator: assign on first read, reuse afterwards.
				return _CourseEvaluationGateway ?? (_CourseEvaluationGateway = new CourseEvaluationGateway());
			}
		}

	    public KalasGateway KalasGateway
		{
			get
			{
				if (_KalasGateway == null)
				{
					_KalasGateway = new KalasGateway();
				}
				return _KalasGateway;
			}
		}

	    public MobileAuthGateway MobileAuthGateway
		{
			get
			{
				if (_MobileAuthGateway == null)
				{
					_MobileAuthGateway = new MobileAuthGateway();
				}
				return _MobileAuthGateway;
			}
		}

		public NewsGateway NewsGateway
		{
			get
			{
				if (_NewsGateway == null)
				{
					_NewsGateway = new NewsGateway();
				}
                return _NewsGateway;
			}
		}

		public RoomBookingGateway RoomBookingGateway
		{
			get
			{
				if (_RoomBookingGateway == null)
				{
					_RoomBookingGateway = new RoomBookingGateway();
				}
				return _RoomBookingGateway;
			}
		}

		public ScheduleGateway ScheduleGateway
		{
			get
			{
				if (_ScheduleGateway == null)
				{
					_ScheduleGateway = new ScheduleGateway();
				}
				return _ScheduleGateway;
			}
		}

		public StudentServicesGateway StudentServicesGateway
		{
			get
			{
				if (_StudentServicesGateway == null)
				{
					_StudentServicesGateway = new StudentServicesGateway();
				}
				return _StudentServicesGateway;
			}
		}

		public TALv2Gateway TALGateway
		{
			get
			{
				if (_TalGateway == null)
				{
					// The cached gateway is a TALv2Gateway created with the version string "v2".
					_TalGateway = new TALv2Gateway("v2");
				}
				return _TalGateway;
			}
		}
        #endregion
	}
}
