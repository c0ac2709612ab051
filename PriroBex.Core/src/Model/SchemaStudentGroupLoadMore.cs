/*
 * Marker subclass with no members of its own. SchemaStudentGroupLoadMoreFailed derives from it.
 */
namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupLoadMore : SchemaStudentGroupInternSpecial
	{
		public SchemaStudentGroupLoadMore ()
		{
		}
	}
}
