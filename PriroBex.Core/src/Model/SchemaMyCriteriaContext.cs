namespace PriroBex.Core.Model
{
	public class SchemaMyCriteriaContext
	{
		private int _cpt;

		public SchemaMyCriteria MyCriteria { get; set; }

		public SchemaMyCriteriaContext ()
		{
		}

		public SchemaMyCriteriaContext Enter()
		{
			_cpt ++;

			return this;
		}

		public bool Leave()
		{
			_cpt --;

			return _cpt <= 0;
		}

	}
}
