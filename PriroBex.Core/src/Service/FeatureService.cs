/*
 * Works out which app features to show from the loaded configuration, with fixed defaults when no
 * configuration is available. The first constructor fills in a missing new-student period from the
 * separate new-student config before reading the period flags and the four toggles. The second
 * constructor reads only the two periods and study results. The two "ShouldShow" properties are
 * evaluated on each read, so they reflect login and stored-data state at that moment.
 */
using PriroBex.Core.DataAccess;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using AlbeNor.Model.API;

namespace PriroBex.Core.Service
{
    public class FeatureService
    {
        /// <summary>
        /// These four default to true and keep that value whenever the constructor returns early or
        /// never assigns them.
        /// </summary>
        public bool IsStudyResultsEnabled { get; set; } = true;
        public bool IsCampusbussEnabled { get; set; } = true;
        public bool IsRoomBookingEnabled { get; set; } = true;
        public bool IsCourseEvaluationEnabled { get; set; } = true;

        public FeatureService(ConfigService configService)
        {
            var config = configService.GetConfig();
            // The period checks below need NewStudentPeriod set, so when the main config lacks it,
            // the start and end dates are copied from the new-student config.
            if (config != null && config.NewStudentPeriod == null)
            {
                var newStudentConfig = configService.GetNewStudentConfig();
                config.NewStudentPeriod = new AlbeNor.Model.API.NewStudent.NewStudentPeriodDTO()
                {
                    NewStudentStartDate = newStudentConfig.NewStudentStartDate,
                    NewStudentEndDate = newStudentConfig.NewStudentEndDate
                };
            }
            // With no config, both period flags stay false and every toggle stays true.
            if (config == null)
                return;
            IsNewStudentPeriod = config.IsNewStudentPeriod();
            IsKalasPeriod = config.IsKalasPeriod();

            IsStudyResultsEnabled = config.AppConfig.IsStudyResultsEnabled;
            IsCampusbussEnabled = config.AppConfig.IsCampusbussEnabled;
            IsRoomBookingEnabled = config.AppConfig.IsStudentRoomBookingEnabled;
            IsCourseEvaluationEnabled = config.AppConfig.IsCourseEvaluationEnabled;
        }

        /// <summary>
        /// This overload sets only the periods and study results, so campus bus, room booking and
        /// course evaluation keep their true defaults.
        /// </summary>
        public FeatureService(ConfigDTO config)
        {
            IsNewStudentPeriod = config.IsNewStudentPeriod();
            IsKalasPeriod = config.IsKalasPeriod();
            IsStudyResultsEnabled = config.AppConfig.IsStudyResultsEnabled;
        }

        public bool IsMyExamsEnabled
        {
            get
            {
                // Both inputs are hard-coded to true, so this is currently always true.
                return IsTALEnabled && IsLadokEnabled;
            }
        }
        public bool IsTodaysExamsEnabled
        {
            get
            {
                return IsTALEnabled;
            }
        }
        public bool IsSearchExamsEnabled
        {
            get
            {
                return IsTALEnabled;
            }
        }
        public bool IsScheduleEnabled
        {
            get
            {
                return true;
            }
        }

        private bool IsTALEnabled
        {
            get
            {
                return true;
            }
        }
        private bool IsLadokEnabled
        {
            get
            {
                return true;
            }
        }

        public bool IsNewStudentPeriod { get; set; }
        public bool ShouldShowNewStudentFeature
        {
            get
            {
                var isRegularUser = ServiceFactory.Instance.AuthenticationService.IsLoggedIn();
                // True when new-student data is already stored on the device, or when nobody is
                // logged in and the new-student period is active; a logged-in user without stored
                // data never sees it.
                return (ServiceFactory.Instance.NewStudentService.HasNewStudentUserData() || (!isRegularUser && IsNewStudentPeriod));
            }
        }

        public bool IsKalasPeriod { get; set; }
        public bool ShouldShowKalasFeature
        {
            get
            {
                return IsKalasPeriod;
            }
        }

        /// <summary>
        /// Not read or written anywhere in these files.
        /// </summary>
        public bool HasBuiltSchema { get; set; }
    }
}
