/*
 * Wraps map point data as a GeoJSON feature collection in an expiring server object.
 */
using PriroBex.Core.Util;

using Evdevan.Maps.Model.GeoJSON;

namespace PriroBex.Core.Model
{
	public class GeoData : ExpiringServerObject
	{
		/// <summary>
		/// 24 hours × 60 minutes × 60 seconds = 86400.
		/// </summary>
		public const long GeoDataTTL = 24L * 60L * 60L; // 1 day
		public Evdevan.Maps.Model.GeoJSON.GeoJFeatureCollection PointData { get; set; }

		public GeoData () : base()
		{
			_ttl = GeoDataTTL;
		}



	}
}
