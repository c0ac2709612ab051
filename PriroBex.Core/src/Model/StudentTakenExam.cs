using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    /// <summary>
    /// An "exam". No idea what StudentStudyResult is, but they "belongs together". Aditional data for
    /// StudyResultsDetailView. Belongs inside a StudentCourseModuleResult.
    /// </summary>
    public class StudentTakenExam
	{
		public string CourseCode { get; set; }

		public string ExamCode { get; set; }

		public string ExamNameSv { get; set; }

		public string ExamNameEn { get; set; }

		public string DateString { get; set; }

		public string ExamPoints { get; set; }

		public string ExamEctsPoints { get; set; }

		/// <summary>
		/// Betyg
		/// </summary>
		public string Grade { get; set; }

		public string GradeScaleCode { get; set; }

		public string Skrivningspoang { get; set; }

		public StudentExamResult ExamResult { get; set; }
	}
}
