/*
 * Member-less marker sibling of SchemaCourseEventLoadMore, told apart only by its runtime type.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventLoadingMore : SchemaCourseEventInternSpecial
	{
		public SchemaCourseEventLoadingMore ()
		{
		}
	}
}
