using System;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class SchemaCourseEventWithGroups : SchemaCourseEvent
	{
		public const string StudentGroupsProperty = "StudentGroups";

		public SchemaCourseEventWithGroups () : base()
		{
		}

		public System.Collections.Generic.List<SchemaStudentGroup> StudentGroups { get; set; }

		public bool IsStudentGroupSelectedOrImplicitelySelected (SchemaStudentGroup studentGroup)
		{
			if (studentGroup == null) {
				return false;
			} 

			// Check that the group is member of the list
			if (Selected 
				&& StudentGroups != null
				&& StudentGroups.Exists (g => g.ExtID.Equals (studentGroup.ExtID))) {
				// Check that the group is implicitely selected, ie all groups are not selected or this specific groups is selected explicitely
				return (!StudentGroups.Exists (g => g.Selected) 
						|| StudentGroups.Exists (g => g.Selected && g.ExtID.Equals (studentGroup.ExtID)));
			} else {
				return false;
			}
		}
	}
}
