using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public class CourseEvaluationController
    {
        public static async Task<List<CourseEvaluationViewModel>> GetCourseEvaluationsAsync(bool reset = true)
        {
            var courseEvaluations = await ServiceFactory.Instance.CourseEvaluationService.GetCourseEvaluationsAsync(reset);

            // The null-conditional chain returns null, not an empty list, when the service result
            // or its Evaluations list is null.
            return (courseEvaluations?.Evaluations?.Select(ToViewModel))?.ToList();
        }

        /// <summary>
        /// Copies the fields one to one. Only the three date fields are converted, and each becomes
        /// null when parsing fails.
        /// </summary>
        private static CourseEvaluationViewModel ToViewModel(CourseEvaluation courseEvaluation)
        {
            return new CourseEvaluationViewModel
            {
                CourseCode = courseEvaluation.CourseCode,
                CourseTitle = courseEvaluation.CourseTitle,
                SyllabusLink = courseEvaluation.SyllabusLink,
                Vfu = courseEvaluation.Vfu,
                SurveyLink = courseEvaluation.SurveyLink,
                SurveyCloseDayDate = ParseCourseEvaluationDateTime(courseEvaluation.SurveyCloseDayDate),
                HoursLeftToAnswer = courseEvaluation.HoursLeftToAnswer,
                Answered = courseEvaluation.Answered,
                ReportCommentedCreated = ParseCourseEvaluationDateTime(courseEvaluation.ReportCommentedCreated),
                ReportCreated = ParseCourseEvaluationDateTime(courseEvaluation.ReportCreated),
                ReportLink = courseEvaluation.ReportLink
            };
        }

        /// <summary>
        /// Returns null for null or empty input and for any string that doesn't match the format. A
        /// parse failure is reported as a warning, not thrown.
        /// </summary>
        public static DateTime? ParseCourseEvaluationDateTime(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            try
            {
                // The K specifier accepts a trailing Z or an offset such as +02:00. The parsed
                // time is then converted to the device's local time zone.
                return DateTime.ParseExact(s, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture).ToLocalTime();
            }
            catch (Exception e)
            {
                ReportUtil.Report(e, Severity.Warning);
                return null;
            }
        }
    }
}
