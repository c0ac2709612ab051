/*
 * Pairs an object with the relative path that SaveObjectsAsync writes it to.
 */
namespace PriroBex.Core.DataAccess
{
	public class ObjectPath
	{
		public object o { get; set; }
		public string path { get; set; }
	}
}
