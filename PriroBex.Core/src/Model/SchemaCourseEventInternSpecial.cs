/*
 * Empty SchemaCourseEvent subclass that the load-more and loading-more course event types derive
 * from.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventInternSpecial : SchemaCourseEvent
	{
		public SchemaCourseEventInternSpecial ()
		{
		}
	}
}
