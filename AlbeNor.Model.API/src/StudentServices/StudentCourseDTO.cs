using System.Collections.Generic;

namespace AlbeNor.Model.API.StudentServices
{
    /// <summary>
    /// One course, with its code, paired names, points, level, exams and overall result.
    /// </summary>
    public class StudentCourseDTO
    {
        public string CourseCode { get; set; }
        public string CourseNameSv { get; set; }
        public string CourseNameEn { get; set; }
        /// <summary>
        /// Points are strings, so no numeric format is imposed here.
        /// </summary>
        public string CoursePoints { get; set; }
        public string CourseEctsPoints { get; set; }
        public CourseLevelInfoDTO CourseLevel { get; set; }
        /// <summary>
        /// Each exam also repeats the course code.
        /// </summary>
        public List<StudentExamDTO> Exams { get; set; }
        public StudentCourseResultStatus ResultStatus { get; set; }
        public string Date { get; set; }
        public string Grade { get; set; }
        public string GradeScaleCode { get; set; }
    }
}
