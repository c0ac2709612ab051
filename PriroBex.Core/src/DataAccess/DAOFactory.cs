/*
 * Holds one process-wide factory instance that hands out a single, lazily created object for each
 * data-access type it knows. Each property creates its object on first read and keeps returning
 * that same object afterwards, so all callers going through Instance share these objects and their
 * state. CleanOnLogoutAsync walks a fixed list of these objects and awaits each one's logout
 * cleanup in turn.
 */
using System;
using System.Threading.Tasks;

namespace PriroBex.Core.DataAccess
{
    public class DAOFactory
    {
        /// <summary>
        /// Shared entry point for callers; no constructor is declared, so the implicit public one
        /// still allows other instances, each of which would keep its own separate set of cached
        /// objects.
        /// </summary>
        public static readonly DAOFactory Instance = new DAOFactory();


        private ConfigDao _ConfigDao;
        public ConfigDao ConfigDao
        {
            get
            {
                // Created on first access and cached in the field, so later reads return the same
                // object; the other properties follow this same pattern.
                if (_ConfigDao == null)
                {
                    _ConfigDao = new ConfigDao();
                }
                return _ConfigDao;
            }
        }

        private CourseEvaluationDao _CourseEvaluationDao;
        public CourseEvaluationDao CourseEvaluationDao
        {
            get
            {
                // Same lazy caching as the other properties, written with the null-coalescing
                // form: the field is assigned on the first read and returned unchanged on every
                // later one.
                return _CourseEvaluationDao ?? (_CourseEvaluationDao = new CourseEvaluationDao());
            }
        }

        private KalasDao _KalasDao;
        public KalasDao KalasDao
        {
            get
            {
                if (_KalasDao == null)
                {
                    _KalasDao = new KalasDao();
                }
                return _KalasDao;
            }
        }

        private NewsDao _NewsDao;
        public NewsDao NewsDao
        {
            get
            {
                if (_NewsDao == null)
                {
                    _NewsDao = new NewsDao();
                }
                return _NewsDao;
            }
        }

        private NewStudentDao _NewStudentDao;
        public NewStudentDao NewStudentDao
        {
            get
            {
                if (_NewStudentDao == null)
                {
                    _NewStudentDao = new NewStudentDao();
                }
                return _NewStudentDao;
            }
        }

        private ReportDao _ReportDao;
        public ReportDao ReportDao
        {
            get
            {
                if (_ReportDao == null)
                {
                    _ReportDao = new ReportDao();
                }
                return _ReportDao;
            }
        }

        private RoomBookingDao _RoomBookingDao;
        public RoomBookingDao RoomBookingDao
        {
            get
            {
                if (_RoomBookingDao == null)
                {
                    _RoomBookingDao = new RoomBookingDao();
                }
                return _RoomBookingDao;
            }
        }

        private ScheduleDao _ScheduleDao;
        public ScheduleDao ScheduleDao
        {
            get
            {
                if (_ScheduleDao == null)
                {
                    _ScheduleDao = new ScheduleDao();
                }
                return _ScheduleDao;
            }
        }

        private StudentServicesDao _StudentServicesDao;
        public StudentServicesDao StudentServicesDao
        {
            get
            {
                if (_StudentServicesDao == null)
                {
                    _StudentServicesDao = new StudentServicesDao();
                }
                return _StudentServicesDao;
            }
        }

        private TALEventDao _TALEventDao;
        public TALEventDao TALEventDao
        {
            get
            {
                if (_TALEventDao == null)
                {
                    _TALEventDao = new TALEventDao();
                }
                return _TALEventDao;
            }
        }

        private TALSpecialNeedSemestersDao _TALSpecialNeedSemestersDao;
        public TALSpecialNeedSemestersDao TALSpecialNeedSemestersDao
        {
            get
            {
                if (_TALSpecialNeedSemestersDao == null)
                {
                    _TALSpecialNeedSemestersDao = new TALSpecialNeedSemestersDao();
                }
                return _TALSpecialNeedSemestersDao;
            }
        }

        /// <summary>
        /// Each call goes through its property, so a data-access object that was never used is
        /// created here just to be cleaned. The awaits run strictly one after another in the listed
        /// order, and if one throws, the cleanups after it are not reached.
        /// </summary>
        public async Task CleanOnLogoutAsync()
        {
            await ConfigDao.CleanOnLogoutAsync();
            await CourseEvaluationDao.CleanOnLogoutAsync();
            await NewsDao.CleanOnLogoutAsync();
            await NewStudentDao.CleanOnLogoutAsync();
            await RoomBookingDao.CleanOnLogoutAsync();
            await ScheduleDao.CleanOnLogoutAsync();
            await StudentServicesDao.CleanOnLogoutAsync();
            await TALEventDao.CleanOnLogoutAsync();
            await TALSpecialNeedSemestersDao.CleanOnLogoutAsync();
        }
    }
}
