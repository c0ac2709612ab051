/*
 * Student group with a back-reference to its parent course event, kept out of JSON serialization.
 */
using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
	public class SchemaStudentGroupLeaf : SchemaStudentGroup
	{
		public SchemaStudentGroupLeaf () : base()
		{
		}

		[JsonIgnoreAttribute]
		public SchemaCourseEvent ParentCourseEvent { get; set; }
	}
}
