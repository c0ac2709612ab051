/*
 * Member-less marker sibling of SchemaStudentGroupLoadMore, told apart only by its runtime type.
 */
namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupLoadingMore : SchemaStudentGroupInternSpecial
	{
		public SchemaStudentGroupLoadingMore ()
		{
		}
	}
}
