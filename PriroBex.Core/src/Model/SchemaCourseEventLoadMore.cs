/*
 * Marker subclass with no members of its own. SchemaCourseEventLoadMoreFailed derives from it.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventLoadMore : SchemaCourseEventInternSpecial
	{
		public SchemaCourseEventLoadMore ()
		{
		}
	}
}
