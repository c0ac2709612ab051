/*
 * Holds one course event for schedule lists: stored course fields plus derived, non-serialized
 * labels that pick Sv or En text through LocUtil. Selected and HalfSelected raise PropertyChanged
 * only when the value actually changes. Each change also raises ListViewImageName so that a bound
 * star image refreshes.
 */
using System.ComponentModel;

using Newtonsoft.Json;

using PriroBex.Core.Presentation;
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	public class SchemaCourseEvent : INotifyPropertyChanged
	{
		/// <summary>
		/// Equals the name of the LocalizedCourseLabel property; the class itself raises no change
		/// event for it.
		/// </summary>
		public const string LocalizedCourseLabelProperty = "LocalizedCourseLabel";

		bool _Selected;
		bool _HalfSelected;

		public SchemaCourseEvent ()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string ExtID { get; set; }

		public bool Selected
		{
			get { return _Selected; }
			set {
				// Assigning the current value raises nothing, so repeated assignments cause no
				// redundant notifications.
				if (_Selected != value) {
					_Selected = value;
					OnSelectionChanged (nameof (Selected));
				}
			}
		}

		/// <summary>
		/// Selected through a chosen student group rather than on its own.
		/// </summary>
		public bool HalfSelected
		{
			get { return _HalfSelected; }
			set {
				if (_HalfSelected != value) {
					_HalfSelected = value;
					OnSelectionChanged (nameof (HalfSelected));
				}
			}
		}

		public string CourseCode { get; set; }
		public string CourseNameSV { get; set; }
		public string CourseNameEN { get; set; }
		public string CourseLabelSV { get; set; }
		public string CourseLabelEN { get; set; }
		public string Semester { get; set; }
		public string Campus { get; set; }
		public string CommentSV { get; set; }
		public string CommentEN { get; set; }
		public string StartWeek { get; set; }
		public string EndWeek { get; set; }
		public string CourseTime { get; set; }
		public string Form { get; set; }
		public string Pace { get; set; }
		public string SemesterOrder { get; set; }
		public string Turn { get; set; }

		public bool HasBookings { get; set; }
		public bool HasGroups { get; set; }
		public bool IsCourseFromRegistrations { get; set; }

		/// <summary>
		/// The JsonIgnore properties are computed from stored fields and are left out of serialized
		/// data.
		/// </summary>
		[JsonIgnoreAttribute]
		public string LocalizedCourseLabel
		{
			get {
				var label = LocUtil.LocaleString (CourseLabelSV, CourseLabelEN);
				// A null or empty localized label falls back to the localized course name, which
				// may itself be empty.
				return string.IsNullOrEmpty (label) ? LocUtil.LocaleString (CourseNameSV, CourseNameEN) : label;
			}
		}

		[JsonIgnoreAttribute]
		public string LocalizedComment
		{
			get { return LocUtil.LocaleString (CommentSV, CommentEN); }
		}

		/// <summary>
		/// For example "HT2019, week 35 | 44"; without a semester "Week 35 | 44".
		/// </summary>
		[JsonIgnoreAttribute]
		public string Period
		{
			get {
				// Without a semester the two-argument week format is used; otherwise the format
				// that also takes Semester is used.
				if (string.IsNullOrEmpty (Semester)) {
					return LocUtil.Format (SchemaResources.Format_SchemaWeekPeriodFormat, StartWeek, EndWeek);
				}
				return LocUtil.Format (SchemaResources.Format_SchemaWeekAndYearPeriodFormat, StartWeek, EndWeek, Semester);
			}
		}

		/// <summary>
		/// For example "50%".
		/// </summary>
		[JsonIgnoreAttribute]
		public string PaceLabel
		{
			// A null or empty Pace is returned as is, so no lone percent sign appears.
			get { return string.IsNullOrEmpty (Pace) ? Pace : Pace + "%"; }
		}

		[JsonIgnoreAttribute]
		public string TurnLabel
		{
			// Formats even when Turn is empty; ShowTurnInfo tells whether to show it.
			get { return LocUtil.Format (SchemaResources.Label_CourseInformation_TurnFormat, Turn); }
		}

		[JsonIgnoreAttribute]
		public bool ShowTurnInfo
		{
			get { return !string.IsNullOrEmpty (Turn); }
		}

		[JsonIgnoreAttribute]
		public string ListViewImageName
		{
			get {
				// Selected takes precedence, so when both flags are true the full star image is
				// still shown.
				if (Selected) {
					return ImageUtil.IcStarImageName;
				}
				return HalfSelected ? ImageUtil.IcStarHalfImageName : ImageUtil.IcStarBorderImageName;
			}
		}

		void OnSelectionChanged (string propertyName)
		{
			// Raises the changed property first, then ListViewImageName, since the image depends
			// on both flags.
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (ListViewImageName)));
		}
	}
}
