/*
 * Describes one course evaluation: course code, title and syllabus link, a Vfu flag, survey link
 * and close date, hours left to answer, whether answered, and report dates and link.
 */
namespace AlbeNor.Model.API.Evaliuate
{
    public class CourseEvaluationDTO
    {
        public string CourseCode { get; set; }
        public string CourseTitle { get; set; }
        public string SyllabusLink { get; set; }
        public bool Vfu { get; set; }
        public string SurveyLink { get; set; }
        public string SurveyCloseDayDate { get; set; }
        public double HoursLeftToAnswer { get; set; }
        public bool Answered { get; set; }
        public string ReportCommentedCreated { get; set; }
        public string ReportCreated { get; set; }
        public string ReportLink { get; set; }
    }
}
