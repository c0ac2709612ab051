/*
 * Course event that keeps a back-reference to its parent student group. The reference is excluded
 * from JSON serialization.
 */
using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
	public class SchemaCourseEventLeaf : SchemaCourseEvent
	{
		public SchemaCourseEventLeaf () : base()
		{
		}

		[JsonIgnoreAttribute]
		public SchemaStudentGroup ParentStudentGroup { get; set; }
	}
}
