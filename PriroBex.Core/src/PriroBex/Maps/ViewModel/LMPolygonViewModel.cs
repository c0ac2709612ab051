/*
 * A polygon map shape with an id, title, link and stroke and fill styling; the params constructor
 * passes flat coordinate values to LMPolygon.
 */
using Evdevan.Maps.Model.Geom;
using Xamarin.Forms;

namespace PriroBex.Maps.ViewModel
{
    public class LMPolygonViewModel : LMPolygon
    {
		public LMPolygonViewModel()
        {
        }

		public LMPolygonViewModel(params double[] coordinates) : base(coordinates)
        {
        }

		public string Id { get; set; }

		public string Title { get; set; }

		public string Url { get; set; }

		public Color StrokeColor { get; set; }

		public double StrokeWidth { get; set; }

		public Color FillColor { get; set; }
    }
}
