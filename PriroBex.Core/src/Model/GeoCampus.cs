
/*
 * Defines three fixed campus map locations as shared static instances. Each holds an enum name, a
 * localized label, a centre latitude and longitude, and a zoom level. Callers use the fields
 * directly, iterate AllCampus, or look one up by name.
 */
namespace PriroBex.Core.Model
{
	public class GeoCampus
	{
		public static GeoCampus Valla = new GeoCampus(GeoCampusName.Valla, PriroBexResources.Label_CampusValla, 58.3975487, 15.5774768, 14.9);
		public static GeoCampus US = new GeoCampus(GeoCampusName.US, PriroBexResources.Label_CampusUS, 58.402596, 15.622744, 15.9);
		public static GeoCampus Norrkoping = new GeoCampus(GeoCampusName.Norrkoping, PriroBexResources.Label_CampusNorrkoping, 58.589542, 16.178052, 16.1);

		public static GeoCampus[] AllCampus = { Valla, US, Norrkoping };

		/// <summary>
		/// Maps an enum value to its shared instance. Any value outside the three listed cases
		/// returns null, so callers must check the result.
		/// </summary>
		public static GeoCampus GeoCampusWithName (GeoCampusName name)
		{
			switch (name) 
			{
			case GeoCampusName.Valla:
				return Valla;
			case GeoCampusName.Norrkoping:
				return Norrkoping;
			case GeoCampusName.US:
				return US;
			default:
				return null;
			}

		}

		/// <summary>
		/// Protected, so instances come only from the static fields or from a subclass.
		/// </summary>
		protected GeoCampus (GeoCampusName name, string localizedName, double latitude, double longitude, double zoomLevel)
		{
			Name = name;
			LocalizedName = localizedName;
			Latitude = latitude;
			Longitude = longitude;
			ZoomLevel = zoomLevel;
		} 

		public GeoCampusName Name { get; private set; }

		public string LocalizedName { get; private set; }

		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		public double ZoomLevel { get; private set; }


	}
}
