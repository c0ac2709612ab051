/*
 * Describes a map layer by id, display name and visibility. The constants name six layer ids, and
 * PointLayerIds groups the four point-layer ids so they can be iterated.
 */
namespace PriroBex.Core.Model
{
	public class Layer
	{
		public const string StreetsLayerId = "Streets";
		public const string SatelliteLayerId = "Satellite";
		public const string StudiesLayerId = "Studies";
		public const string AdministrativeLayerId = "Administrative";
		public const string FoodAndEntertainmentLayerId = "FoodAndEntertainment";
		public const string OtherLayerId = "Other";

		/// <summary>
		/// Lists only the point-layer ids. Streets and Satellite are left out.
		/// </summary>
		public static string[] PointLayerIds = {
			StudiesLayerId,
			AdministrativeLayerId,
			FoodAndEntertainmentLayerId,
			OtherLayerId
		};

		public Layer (string id, string name, bool visible)
		{
			Id = id;
			Name = name;
			IsVisible = visible;
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public bool IsVisible { get; private set; }
	}
}
