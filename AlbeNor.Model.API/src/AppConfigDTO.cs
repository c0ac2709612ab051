/*
 * Holds app-wide settings: feature switches for in-app feedback, study results, Campusbuss,
 * student room booking and course evaluation, plus a contact address and web links, several of
 * them as En and Sv pairs.
 */
using System;

namespace AlbeNor.Model.API
{
    public class AppConfigDTO
    {
        /// <summary>
        /// Each bool defaults to false, so a feature is off unless explicitly set.
        /// </summary>
        public bool IsInAppFeedbackEnabled { get; set; }
        public String InAppFeedbackContactEmail { get; set; }
        public String DriftInfoUrl { get; set; }
        public String GoogleCalendarAddCalendarUrl { get; set; }
        public String GoogleCalendarHelpAddCalendarUrlEn { get; set; }
        public String GoogleCalendarHelpAddCalendarUrlSv { get; set; }
        public String MapsMobileWebSiteUrlEn { get; set; }
        public String MapsMobileWebSiteUrlSv { get; set; }
        public String ExamMapsWebSiteUrlTemplate { get; set; }
        public String MapsDocumentsWebSiteUrlEn { get; set; }
        public String MapsDocumentsWebSiteUrlSv { get; set; }
        public bool IsStudyResultsEnabled { get; set; }
        public bool IsCampusbussEnabled { get; set; }
        public bool IsStudentRoomBookingEnabled { get; set; }
        public bool IsCourseEvaluationEnabled { get; set; }
    }
}
