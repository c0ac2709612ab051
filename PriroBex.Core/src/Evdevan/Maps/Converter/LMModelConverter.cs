using System.Collections.Generic;
using Evdevan.Maps.Model.Geom;
using Evdevan.Maps.Model.GeoJSON;

namespace Evdevan.Maps.Converter
{
    /// <summary>
    /// Converts the Point features of a GeoJSON collection into map points; other geometry types are left out.
    /// </summary>
    public class LMModelConverter
    {
        public IEnumerable<object> ConvertObject(GeoJFeatureCollection collection)
        {
            var result = new List<object>();
            foreach (var feature in collection?.features ?? new List<GeoJFeature>())
            {
                if (feature.geometry?.type == "Point")
                {
                    result.Add(ConvertToPoint(feature.geometry.coordinates.ToObject<List<double>>(), feature));
                }
            }
            return result;
        }

        protected virtual LMPoint ConvertToPoint(List<double> coordinates, GeoJFeature feature)
        {
            return new LMPoint { Longitude = coordinates[0], Latitude = coordinates[1] };
        }
    }
}
