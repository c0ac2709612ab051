/*
 * Member-less marker type, told apart from its base only by its runtime type.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventLoadMoreFailed : SchemaCourseEventLoadMore
	{
		public SchemaCourseEventLoadMoreFailed ()
		{
		}
	}
}
