/*
 * Mirrors GeoJSON for Json.NET: a collection of features, each with a type, a geometry and a
 * free-form property map. Coordinates stay a raw JToken because their nesting depends on the
 * geometry type.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Evdevan.Maps.Model.GeoJSON
{
    public class GeoJFeatureCollection
    {
        public string type { get; set; }

        public List<GeoJFeature> features { get; set; }
    }

    public class GeoJFeature
    {
        public string type { get; set; }

        public GeoJGeometry geometry { get; set; }

        public IDictionary<string, object> properties { get; set; }
    }

    public class GeoJGeometry
    {
        public string type { get; set; }

        /// <summary>[lon, lat] for a Point, rings of [lon, lat] for a Polygon.</summary>
        public JToken coordinates { get; set; }
    }
}
