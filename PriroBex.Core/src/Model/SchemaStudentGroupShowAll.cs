/*
 * Member-less subclass of SchemaStudentGroupWithCourseEvents, so it inherits the course events
 * list and the selection check.
 */
namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupShowAll : SchemaStudentGroupWithCourseEvents
	{
		public SchemaStudentGroupShowAll () : base()
		{
		}
	}
}
