/*
 * Pairs a criteria object with a nesting counter. Enter increments it and returns the same
 * context. Leave decrements it and returns true once the count is zero or below.
 */
namespace PriroBex.Core.Model
{
	public class SchemaMyCriteriaContext
	{
		private int _depth;

		public SchemaMyCriteria MyCriteria { get; set; }

		public SchemaMyCriteriaContext ()
		{
		}

		public SchemaMyCriteriaContext Enter()
		{
			_depth ++;

			return this;
		}

		public bool Leave()
		{
			_depth --;

			return _depth <= 0;
		}

	}
}
