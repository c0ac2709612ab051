/*
 * Read-only binding source for SchemaCourseInfoPage that turns one course event into display
 * strings and visibility flags. Each formatted text property is paired with a Show flag, and when
 * the flag is false the text is empty. Course-time and teaching-form codes are mapped to resource
 * labels, and codes that don't match are shown as they are. Values are computed on every read and
 * no change notifications are raised, so the page builds a new view model when the event changes.
 */
using System;

using Xamarin.Forms;

using PriroBex.Core.Model;
using PriroBex.Core.Util;
using PriroBex.Core.Http;
using PriroBex.Core.Service;

namespace PriroBex.Core.Presentation
{
	internal class SchemaCourseInfoViewModel
	{	
		SchemaCourseEvent _CourseEvent;
		bool _FromSearch;

		internal SchemaCourseInfoViewModel(SchemaCourseEvent courseEvent, bool fromSearch)
		{
			_CourseEvent = courseEvent;
			_FromSearch = fromSearch;
		}

		public string CourseLabel
		{
			get { return _CourseEvent.LocalizedCourseLabel; }
		}
		public string Comment
		{
			get { return _CourseEvent.LocalizedComment; }
		}

		public bool HasGroups
		{
			get { return _CourseEvent.HasGroups; }
		}

		/// <summary>
		/// The inverse of HasGroups, for bindings that need the opposite flag.
		/// </summary>
		public bool HasNoGroups
		{
			get { return !_CourseEvent.HasGroups; }
		}

		public bool HasNoBookings
		{
			get { return !_CourseEvent.HasBookings; }
		}

		public bool IsFromSearch
		{
			get { return _FromSearch; }
		}

		/// <summary>
		/// The inverse of IsFromSearch, for the same kind of binding.
		/// </summary>
		public bool IsNotFromSearch
		{
			get { return !_FromSearch; }
		}

		public string Period
		{
			// The period is inserted into a localized format string; unlike the optional fields,
			// it has no Show flag.
			get { return LocUtil.Format (SchemaResources.Label_CourseInformation_PeriodFormat, _CourseEvent.Period); }
		}

		public string Campus
		{
			get { return LocUtil.Format (SchemaResources.Label_CourseInformation_CampusFormat, _CourseEvent.Campus); }
		}

		public bool ShowCourseTime
		{
			// Hidden when CourseTime is empty or equals ING.
			get { return !String.IsNullOrEmpty (_CourseEvent.CourseTime) && !"ING".Equals (_CourseEvent.CourseTime); }
		}

		public string CourseTime
		{
			// A known code such as DAG is replaced by its resource label and inserted into the
			// format; a hidden value gives an empty string.
			get { return ShowCourseTime ? LocUtil.Format (SchemaResources.Label_CourseInformation_CourseTimeFormat, LocalizedCourseTime (_CourseEvent.CourseTime)) : ""; }
		}

		static string LocalizedCourseTime (string courseTime)
		{
			switch (courseTime) {
			case "DAG":
				return SchemaResources.Label_CourseInformation_CourseTime_DAG;
			case "KVÄ":
				return SchemaResources.Label_CourseInformation_CourseTime_KVA;
			case "BLA":
				return SchemaResources.Label_CourseInformation_CourseTime_BLA;
			case "EFT":
				return SchemaResources.Label_CourseInformation_CourseTime_EFT;
			case "VSL":
				return SchemaResources.Label_CourseInformation_CourseTime_VSL;
			default:
				// Codes that don't match a case are returned unchanged.
				return courseTime;
			}
		}

		public bool ShowStudyPace
		{
			get { return !String.IsNullOrEmpty (_CourseEvent.Pace); }
		}

		public string StudyPace
		{
			// Visibility depends on Pace, but the text shown is PaceLabel.
			get { return ShowStudyPace ? LocUtil.Format (SchemaResources.Label_CourseInformation_StudyPaceFormat, _CourseEvent.PaceLabel) : ""; }
		}

		public bool ShowTeachingForm
		{
			// Hidden when Form is empty or equals NML.
			get { return !String.IsNullOrEmpty (_CourseEvent.Form) && !"NML".Equals (_CourseEvent.Form); }
		}

		public string TeachingForm
		{
			get { return ShowTeachingForm ? LocUtil.Format (SchemaResources.Label_CourseInformation_TeachingFormFormat, LocalizedTeachingForm (_CourseEvent.Form)) : ""; }
		}

		/// <summary>
		/// Maps teaching-form codes to resource labels, and returns any other code unchanged.
		/// </summary>
		static string LocalizedTeachingForm (string teachingForm){
			switch (teachingForm) {
			case "NML":
				return SchemaResources.Label_CourseInformation_TeachingForm_NML;
			case "DST":
				return SchemaResources.Label_CourseInformation_TeachingForm_DST;
			case "ITD":
				return SchemaResources.Label_CourseInformation_TeachingForm_ITD;
			default:
				return teachingForm;
			}
		}

		public bool ShowSemesterOrder
		{
			get { return !String.IsNullOrEmpty (_CourseEvent.SemesterOrder); }
		}

		public string SemesterOrder
		{
			// Empty when there is no semester order, matching ShowSemesterOrder.
			get { return ShowSemesterOrder ? LocUtil.Format (SchemaResources.Label_CourseInformation_SemesterOrderFormat, _CourseEvent.SemesterOrder) : ""; }
		}

		public bool ShowTurnInfo
		{
			get { return _CourseEvent.ShowTurnInfo; }
		}

		public string Turn
		{
			get { return _CourseEvent.TurnLabel; }
		}
	}
}
