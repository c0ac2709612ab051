/*
 * Holds a list of student groups with course events and a HasMore flag.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupCollection
	{
		public List<SchemaStudentGroupWithCourseEvents> StudentGroups { get; set; }

		public bool HasMore { get; set; }
	}
}
