/*
 * Empty SchemaStudentGroup subclass that the load-more and loading-more group types derive from.
 */
namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupInternSpecial : SchemaStudentGroup
	{
		public SchemaStudentGroupInternSpecial () :base()
		{
		}
	}
}
