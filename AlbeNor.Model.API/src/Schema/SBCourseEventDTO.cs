/*
 * One course event with campus, paired course names and comments, week and semester strings,
 * status and flags.
 */
namespace AlbeNor.Model.API.Schema
{
    public class SBCourseEventDTO
    {
        public SBCampus Campus { get; set; }
        public string CommentSv { get; set; }
        public string CommentEn { get; set; }
        public string CourseCode { get; set; }
        public string CourseNameSv { get; set; }
        public string CourseNameEn { get; set; }
        /// <summary>
        /// Time, week and semester values are strings, so ordering depends on the text.
        /// </summary>
        public string CourseTime { get; set; }
        public string ExtID { get; set; }
        public string Form { get; set; }
        public bool HasBookings { get; set; }
        public string Pace { get; set; }
        public string Semester { get; set; }
        public string SemesterOrder { get; set; }
        public string StartWeek { get; set; }
        public string EndWeek { get; set; }
        public string Turn { get; set; }
        public SBCourseEventStatus Status { get; set; }
        /// <summary>
        /// A plain bool, so it defaults to false when unset.
        /// </summary>
        public bool IsProposed { get; set; }
    }
}
