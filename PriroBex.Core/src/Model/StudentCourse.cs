using PriroBex.Core.Util;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    /// <summary>
    /// Aditional data for StudyResultsDetailView.
    /// Belongs inside a StudentCourseModuleResult.
    /// </summary>
    public class StudentCourse
	{
		/// <summary>
		/// Course/module code, "Kurskod".
		/// </summary>
		public string CourseCode { get; set; }

		/// <summary>
		/// Course/module title, "Kurstitel" in Swedish.
		/// </summary>
		public string CourseNameSv { get; set; }

		/// <summary>
		/// Course/module title, "Kursens engelska titel" or "Moment titel"
		/// or whatever the hell they call it this time, in English.
		/// </summary>
		public string CourseNameEn { get; set; }

		public string CoursePoints { get; set; }

		public string CourseEctsPoints { get; set; }

		/// <summary>
		/// Kursnivå
		/// </summary>
		public StudentCourseLevelInfo CourseLevel { get; set; }

		/// <summary>
		/// List of exams taken in this course, "Tentamen".
		/// </summary>
		public List<StudentTakenExam> Exams { get; set; }

		public StudentCourseResultStatus ResultStatus { get; set; }

		public string DateString { get; set; }

		/// <summary>
		/// Betyg
		/// </summary>
		public string Grade { get; set; }

		public string GradeScaleCode { get; set; }
	}
}
