using System;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupWithCourseEvents : SchemaStudentGroup
	{
		public const string CourseEventsProperty = "CourseEvents";

		public SchemaStudentGroupWithCourseEvents () : base ()
		{
		}

		public System.Collections.Generic.List<SchemaCourseEvent> CourseEvents { get; set; }

		public bool IsCourseEventSelectedOrImplicitelySelected (SchemaCourseEvent courseEvent)
		{
			if (courseEvent == null) {
				return false;
			} 

			// Check that the course is member of the list
			if (Selected 
				&& CourseEvents != null
				&& CourseEvents.Exists (ce => ce.ExtID.Equals (courseEvent.ExtID))) {

				// Check that the course is implicitely selected, ie all courses are not selected or this specific course is selected explicitely
				return (!CourseEvents.Exists (ce => ce.Selected) 
					|| CourseEvents.Exists (ce => ce.Selected && ce.ExtID.Equals (courseEvent.ExtID)));
			} else {
				return false;
			}
		}



	}
}
