/*
 * A list of course events plus a HasMore flag that marks further entries beyond this list.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventCollection
	{
		public SchemaCourseEventCollection ()
		{
		}

		public System.Collections.Generic.List<SchemaCourseEventWithGroups> CourseEvents { get; set; }

		public bool HasMore { get; set; }
	}
}
