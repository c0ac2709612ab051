/*
 * Gathers one configuration object per feature area into a single object: TAL, app and auth
 * settings, period and settings pairs for NewStudent and Kalas, both Campusbuss versions, student
 * room booking and course evaluation. Nothing here fills or links them, so each property stays
 * null until assigned.
 */
using AlbeNor.Model.API.Campusbuss;
using AlbeNor.Model.API.CampusbussV2;
using AlbeNor.Model.API.Evaliuate;
using AlbeNor.Model.API.Kalas;
using AlbeNor.Model.API.NewStudent;
using AlbeNor.Model.API.StudentRoomBooking;
using AlbeNor.Model.API.TAL;

namespace AlbeNor.Model.API
{
    public class ConfigDTO
    {
        public TALConfigDTO TalConfig { get; set; }
        public AppConfigDTO AppConfig { get; set; }
        public AuthConfigDTO AuthConfig { get; set; }
        public NewStudentPeriodDTO NewStudentPeriod { get; set; }
        public NewStudentConfDTO NewStudentConfig { get; set; }
        public KalasPeriodDTO KalasPeriod { get; set; }
        public KalasConfigDTO KalasConfig { get; set; }
        public CampusbussConfigDTO CampusbussConfig { get; set; }
        public CampusbussV2ConfigDTO CampusbussV2Config { get; set; }
        public StudentRoomBookingConfigDTO StudentRoomBookingConfig { get; set; }
        public CourseEvaluationConfigDTO CourseEvaluationConfig { get; set; }
    }
}
