namespace AlbeNor.Model.API.StudentServices
{
    /// <summary>
    /// One exam result with codes, paired names, date, points, grade and result status.
    /// </summary>
    public class StudentExamDTO
    {
        public string CourseCode { get; set; }
        public string ExamCode { get; set; }
        public string ExamNameEn { get; set; }
        public string ExamNameSv { get; set; }
        public string Date { get; set; }
        public string ExamPoints { get; set; }
        public string ExamEctsPoints { get; set; }
        public string Grade { get; set; }
        public string GradeScaleCode { get; set; }
        /// <summary>
        /// Another points value held as a string.
        /// </summary>
        public string Skrivningspoang { get; set; }
        public ExamResultStatus ExamResult { get; set; }
    }
}
