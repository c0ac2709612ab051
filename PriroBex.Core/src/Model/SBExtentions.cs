/*
 * Extension helpers over schedule criteria and calendar events. One group tests whether a
 * criterion DTO contains a course event or student group with a given external id; which tests can
 * succeed depends on IsGroupFirst. CountDiffWith counts differing entries between two
 * SchemaMyCriteria by turning each entry into a text key and taking the symmetric difference of
 * the key sets. The remaining helpers test for empty criteria and parse calendar event start and
 * end times.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Newtonsoft.Json;

using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	static class SBExtentions
	{
		#region Utils

		/// <summary>
		/// True only for a course-first criterion (IsGroupFirst false) whose CriterionCourseEvents
		/// holds an entry with this ExtId. A null id or a null list gives false.
		/// </summary>
		public static bool IsCriterionCourseEventWithExtId(this AlbeNor.Model.API.Schema.SBCriterionDTO criterionDto, string extId)
		{
			if (extId == null)
			{
				return false;
			}

			if (criterionDto.IsGroupFirst) 
			{
				return false;
			}

			// Courses - isSelected
			if (criterionDto.CriterionCourseEvents == null)
			{
				return false;
			}

			foreach (var courseEvent in criterionDto.CriterionCourseEvents)
			{
				if (extId.Equals(courseEvent.ExtId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Course-first test for a pair. It returns true when the course id appears in
		/// CriterionCourseEvents and the group id appears anywhere in the criterion's
		/// CriterionStudentGroups list. The group is not searched inside the matched course event.
		/// </summary>
		public static bool IsCriterionCourseEventStudentGroup(this AlbeNor.Model.API.Schema.SBCriterionDTO criterionDto, string courseExtId, string groupExtId)
		{
			if (courseExtId == null ||groupExtId == null)
			{
				return false;
			}

			if (criterionDto.IsGroupFirst) 
			{
				return false;
			}

			// Courses
			if (criterionDto.CriterionCourseEvents == null || criterionDto.CriterionStudentGroups == null)
			{
				return false;
			}

			foreach (var courseEvent in criterionDto.CriterionCourseEvents)
			{
				if (courseExtId.Equals(courseEvent.ExtId))
				{
					foreach (var studentGroup in criterionDto.CriterionStudentGroups)
					{
						if (groupExtId.Equals(studentGroup.ExtId))
						{
							return true;
						}
						
					}
				}
			}

			return false;

		}


		/// <summary>
		/// Group-first mirror of IsCriterionCourseEventWithExtId. True only when IsGroupFirst is
		/// set and CriterionStudentGroups holds this ExtId.
		/// </summary>
		public static bool IsCriterionStudentGroupWithExtId(this AlbeNor.Model.API.Schema.SBCriterionDTO criterionDto, string extId)
		{
			if (extId == null)
			{
				return false;
			}

			if (!criterionDto.IsGroupFirst) 
			{
				return false;
			}

			// groups - isSelected
			if (criterionDto.CriterionStudentGroups == null) 
			{
				return false;
			}

			foreach (var studentGroup in criterionDto.CriterionStudentGroups)
			{
				if (extId.Equals(studentGroup.ExtId))
				{
					return true;
				}
			}

			return false;

			}

		/// <summary>
		/// Group-first counterpart of IsCriterionCourseEventStudentGroup. It returns on the first
		/// matching pair and gives false if either id or either list is null.
		/// </summary>
		public static bool IsCriterionStudentGroupCourseEvent(this AlbeNor.Model.API.Schema.SBCriterionDTO criterionDto, string groupExtId, string courseExtId)
		{
			if (groupExtId == null || courseExtId == null)
			{
				return false;
			}

			if (!criterionDto.IsGroupFirst)
			{
				return false;
			}

			if (criterionDto.CriterionStudentGroups == null || criterionDto.CriterionCourseEvents == null)
			{
				return false;
			}

			foreach (var studentGroup in criterionDto.CriterionStudentGroups)
			{
				if (groupExtId.Equals(studentGroup.ExtId))
				{
					foreach (var courseEvent in criterionDto.CriterionCourseEvents)
					{
						if (courseExtId.Equals(courseEvent.ExtId))
						{
							return true;
						}
					}
				}
			}

			return false;
			}

			#endregion


		#region Course used for upload of criteria

		/// <summary>
		/// Returns how many entries differ between the local criteria and the stored copy. When
		/// exactly one side is null, every course event and student group on the other side counts
		/// as a difference. When both are null, the result is 0.
		/// </summary>
		public static int CountDiffWith(this SchemaMyCriteria me, SchemaMyCriteria myCriteriaFromDb) {
			if (me == null) 
			{
				if (myCriteriaFromDb == null) 
				{
					return 0;
				} else {

					return (myCriteriaFromDb.CourseEvents != null ? myCriteriaFromDb.CourseEvents.Count : 0) 
						+ (myCriteriaFromDb.StudentGroups != null ? myCriteriaFromDb.StudentGroups.Count : 0);
				}
			} 
			else 
			{
				if (myCriteriaFromDb == null) 
				{
					return (me.CourseEvents != null ? me.CourseEvents.Count : 0) 
						+ (me.StudentGroups != null ? me.StudentGroups.Count : 0);
				} 
				else 
				{
					// Example: local keys {A, B} and stored keys {B, C} give the symmetric
					// difference {A, C}, so 2 is returned. An entry whose Selected flag changed
					// yields a different key on each side and therefore counts twice.
					var me_keys = GetKeys(me);
					var db_keys = GetKeys(myCriteriaFromDb);

					// Get the symmetric difference between the 2 sets
					me_keys.SymmetricExceptWith(db_keys);

					// The result is the number of key in the set
					return me_keys.Count;
				}
			}

		}

		/// <summary>
		/// Builds one key per top-level course event and student group. Identical keys collapse
		/// into one set entry. Course-event keys and group keys never clash, because they start
		/// with different prefixes.
		/// </summary>
		private static HashSet<string> GetKeys(this SchemaMyCriteria me) {
			if (me == null) 
			{
				return null;	
			}

			var set = new HashSet<string> ();

			// Course events
			if (me.CourseEvents != null) 
			{
				foreach (var ce in me.CourseEvents) 
				{
					set.Add (ce.BuildKey ());
				}
			}

			// Student groups
			if (me.StudentGroups != null) 
			{
				foreach (var sg in me.StudentGroups) 
				{
					set.Add (sg.BuildKey ());
				}
			}

			return set;

		}

		/// <summary>
		/// The key is the course event's ExtID and Selected flag, then each nested group's ExtID
		/// and flag in list order, e.g. CE:x:True,SG:y:False, so reordering the nested groups
		/// changes the key. Nested groups are included only when HasGroups is true.
		/// </summary>
		private static string BuildKey(this SchemaCourseEventWithGroups courseEvent) 
		{
			var builder = new StringBuilder ();
			builder.Append ("CE:").Append (courseEvent.ExtID).Append (":").Append(courseEvent.Selected).Append (",");

			if (courseEvent.HasGroups && courseEvent.StudentGroups != null) 
			{
				foreach (var studentGroup in courseEvent.StudentGroups) 
				{
					builder.Append ("SG:").Append (studentGroup.ExtID).Append(":").Append (studentGroup.Selected).Append (",");
				}
			}

			return builder.ToString ();	
		}

		/// <summary>
		/// Same scheme for a student group and its nested course events. There is no
		/// HasGroups-style flag here, so any non-null CourseEvents list is included.
		/// </summary>
		private static string BuildKey(this SchemaStudentGroupWithCourseEvents studentGroup) 
		{
			var builder = new StringBuilder ();
			builder.Append ("SG:").Append (studentGroup.ExtID).Append (":").Append(studentGroup.Selected).Append (",");

			if (studentGroup.CourseEvents != null) 
			{
				foreach (var courseEvent in studentGroup.CourseEvents) 
				{
					builder.Append ("CE:").Append (courseEvent.ExtID).Append(":").Append (courseEvent.Selected).Append (",");
				}
			}

			return builder.ToString ();	
		}

		#endregion

		#region MyCriteria

		/// <summary>
		/// Null, or both lists null or empty, counts as empty.
		/// </summary>
		public static bool IsEmpty(this SchemaMyCriteria me)
		{
			if (me == null)  
			{
				return true;
			}

			return !((me.CourseEvents != null && me.CourseEvents.Count > 0) 
				|| (me.StudentGroups != null && me.StudentGroups.Count > 0));

		}

		#endregion


		#region Convenience methods for accessing schedule and ecample fields

		/// <summary>
		/// The K specifier accepts a Z or a numeric offset, and the result is returned in local
		/// time. On any parse failure, including a null Start, the exception is reported as a
		/// warning and null is returned.
		/// </summary>
		public static DateTime? StartDateTime(this AlbeNor.Model.API.Cal.CalEvent calEvent)
		{
			try {

				var utc = DateTime.ParseExact (calEvent.Start, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
				return utc.ToLocalTime();

			} catch (Exception ex) {
				// Should not occur
				ReportUtil.Report (ex, Severity.Warning);
				return null;
			}
		}

		/// <summary>
		/// Same as StartDateTime, but reads End.
		/// </summary>
		public static DateTime? EndDateTime(this AlbeNor.Model.API.Cal.CalEvent calEvent)
		{
			try {

				var utc = DateTime.ParseExact (calEvent.End, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
				return utc.ToLocalTime();

			} catch (Exception ex) {
				// Should not occur
				ReportUtil.Report (ex, Severity.Warning);
				return null;
			}
		}

		#endregion




	}
}
