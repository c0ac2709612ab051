namespace Evdevan.Maps.Model.Geom
{
    public class LMPolygon
    {
        public LMPolygon()
        {
        }

        /// <param name="coordinates">Longitude and latitude pairs, one after the other.</param>
        public LMPolygon(params double[] coordinates)
        {
            Coordinates = coordinates;
        }

        public double[] Coordinates { get; set; }
    }
}
