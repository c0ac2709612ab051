using System.Collections.Generic;
using PriroBex.Core.Service;

namespace PriroBex.Core.Model
{
	public class CourseEvaluations : ExpiringServerObject
	{
		public List<CourseEvaluation> Evaluations { get; set; }
	}

	public class CourseEvaluation
	{
		public const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

		public string CourseCode { get; set; }

		public string CourseTitle { get; set; }

		/// <summary>
		/// Requires authenticated Web clients.
		/// </summary>
		public string SyllabusLink { get; set; }

		public bool Vfu { get; set; }

		public string SurveyLink { get; set; }

		/// <summary>
		/// Solely used to find out how much time user has left to answer the survey
		/// to offer user support to answer on time.
		/// </summary>
		public string SurveyCloseDayDate { get; set; }

		/// <summary>
		/// How many hours there are left until survey is closing. If empty, we should
		/// not render any time left.
		/// </summary>
		public double HoursLeftToAnswer { get; set; }

		/// <summary>
		/// Alerter: "Alert! This student has answer the survey"
		/// </summary>
		public bool Answered { get; set; }

		public string ReportCommentedCreated { get; set; }

		/// <summary>
		/// Alerter: "Alert! There are new Student report results"
		/// </summary>
		public string ReportCreated { get; set; }

		public string ReportLink { get; set; }
	}

	/// <summary>
	/// This is configuration for the Aktuell kurs view, so states what info and
	/// general disclaimer info we should show on the badge.
	/// </summary>
	public class CourseEvaluationConfig : ExpiringServerObject
	{
		public string GeneralDisclaimerSv { get; set; }

		public string GeneralDisclaimerEn { get; set; }

		public string ShortGeneralDisclaimerSv { get; set; }

		public string ShortGeneralDisclaimerEn { get; set; }

		// Don't display this iff user has read and accept the disclaimer.
		public string VfuDisclaimerSv { get; set; }

		public string VfuDisclaimerEn { get; set; }

		public string ReadMoreUrlSv { get; set; }

		public string ReadMoreUrlEn { get; set; }

		public int DismissWarningTimeoutDays { get; set; }

		public string EvaliuateContactEmail { get; set; }
	}

	/// <summary>
	/// Used to communicate DismissWarning still in effect.
	/// </summary>
	public class CourseEvaluationWarningDismiss
	{
		public const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

		public string SilenceUntil { get; set; }
	}
}
