/*
 * Builds the text and colours for one course row from plain settable properties. Every derived
 * property is worked out again on each read, so callers set the raw fields first and then read the
 * labels. Opened depends only on SurveyLink being non-empty, and Vfu together with Answered
 * decides whether an open row stays active. All dates are shown as yyyy-MM-dd in the invariant
 * culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class CourseEvaluationViewModel
		: INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string CourseCode { get; set; }
		public string CourseTitle { get; set; }
		public string SyllabusLink { get; set; }
		public bool Vfu { get; set; }
		public string SurveyLink { get; set; }
		public DateTime? SurveyCloseDayDate { get; set; }
		public double HoursLeftToAnswer { get; set; }
		public bool Answered { get; set; }
		public bool AnsweredAndNotVfu => Answered && !Vfu;
		public DateTime? ReportCommentedCreated { get; set; }
		public DateTime? ReportCreated { get; set; }
		public string ReportLink { get; set; }

		public string CourseLabel => CourseCode + " " + CourseTitle;
		public string CourseLabelVfu => CourseCode + " " + (Vfu ? "(" + CourseEvaluationResources.Label_VFU + ") " : "") + CourseTitle;

		public bool Opened => !string.IsNullOrEmpty(SurveyLink);
		public bool Closed => !Opened;

		public Xamarin.Forms.Color TextColor
		{
			get
			{
				// The row keeps the default colour while it is open and either unanswered or Vfu;
				// otherwise it is grayed.
				if (Opened && (!Answered || Vfu))
				{
					return EvdevanColors.DefaultTextColor;
				}
				else
				{
					return EvdevanColors.GrayedTextColor;
				}
			}
		}

		public bool CanShowMoreInfo
		{
			get { return true; }
			set { ; }
		}

		public Xamarin.Forms.Color DaysLeftToAnswerLabelColor
		{
			get
			{
				if (Opened)
				{
					if (Vfu || !Answered)
					{
						// The cast truncates to whole days. 23 hours gives 0 (error), 30 hours
						// gives 1 (warning), and 168 hours gives 7, which falls through to
						// TextColor. -5 hours also truncates to 0.
						var d = (int)(HoursLeftToAnswer / 24);
						if (d < 1)
						{
							return EvdevanColors.ErrorMessageColor;
						}
						else if (d < 7)
						{
							return EvdevanColors.WarningMessageColor;
						}
					}
				}
				// Closed rows, and answered non-Vfu rows, fall back to the row colour.
				return TextColor;
			}
		}

		public string DaysLeftToAnswerLabel
		{
			get
			{
				if (Opened)
				{
					if (!Vfu && Answered)
					{
						return CourseEvaluationResources.Message_AlreadyAnswered;
					}
					else
					{
						// This uses the same truncation as DaysLeftToAnswerLabelColor, so the
						// label and its colour agree. For example, 50 hours gives 2 days.
						var d = (int)(HoursLeftToAnswer / 24);
						if (d < 1)
						{
							return CourseEvaluationResources.Message_LastDayToAnswer;
						}
						else
						{
							return string.Format(CourseEvaluationResources.Message_DaysLeftToAnswerFormat, d);
						}
					}
				}
				return "";
			}
		}

		public string AnswerDeadlineLabel
		{
			get
			{
				if (Opened && SurveyCloseDayDate.HasValue)
				{
					return CourseEvaluationResources.Label_AnswerLatest + ": " + SurveyCloseDayDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// A report counts only when it has both a creation date and a link.
		/// </summary>
		public bool HasReport => ReportCreated.HasValue && ReportLink != null;

		public string ReportPublishedLabel
		{
			get
			{
				// Without a report, this shows the closing label, which is empty when there is no
				// close date.
				return HasReport
					? CourseEvaluationResources.Label_ReportPublished + ": " + ReportCreated.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
					: SurveyClosedLabel;
			}
		}

		public string ReportPublishedShortLabel
		{
			get
			{
				return HasReport
					? CourseEvaluationResources.Label_ReportPublishedShort + ": " + ReportCreated.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
					: SurveyClosedLabel;
			}
		}

		public bool ClosedAndNoReport => Closed && !HasReport;

		public string SurveyClosedLabel =>
			SurveyCloseDayDate.HasValue
			? CourseEvaluationResources.Label_Closed + ": " + SurveyCloseDayDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
			: "";
	}
}
