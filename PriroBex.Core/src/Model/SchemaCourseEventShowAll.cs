/*
 * Member-less subclass of SchemaCourseEventWithGroups, so it inherits the groups list and the
 * selection check.
 */
namespace PriroBex.Core.Model
{
	public class SchemaCourseEventShowAll : SchemaCourseEventWithGroups
	{
		public SchemaCourseEventShowAll () : base ()
		{
		}
	}
}
