/*
 * Fills the control's whole rectangle with a vertical fade of GradientColor, using three stops
 * with alpha 0, 0.33 and 1 from top to bottom. The drawing view sits alone in a grid, and that
 * grid becomes the content.
 */
using Xamarin.Forms;
using NControl.Abstractions;
using NGraphics;

namespace PriroBex.Core.Presentation
{
	public class AlphaGradientLayout : NControlView
	{

		public Xamarin.Forms.Color GradientColor { get; set; }

		readonly NControlView _gradient;

		public AlphaGradientLayout()
		{
			GradientColor = Xamarin.Forms.Color.White;
			_gradient = new NControlView
			{
				DrawingFunction = (canvas, rect) =>
				{
					// GradientColor is read each time the drawing function runs, not captured once
					// in the constructor.
					NGraphics.LinearGradientBrush lgb = new NGraphics.LinearGradientBrush(NGraphics.Point.Zero,
																	  NGraphics.Point.OneY,
																	  new NGraphics.Color(GradientColor.R, GradientColor.G, GradientColor.B, 0.0),
																	  new NGraphics.Color(GradientColor.R, GradientColor.G, GradientColor.B, 0.33),
																	  new NGraphics.Color(GradientColor.R, GradientColor.G, GradientColor.B, 1.0)
																		);
					canvas.FillRectangle(new NGraphics.Rect(0, 0, rect.Width, rect.Height), lgb);

				}
			};
			_gradient.HorizontalOptions = LayoutOptions.Fill;

			Grid grid = new Grid();
			grid.Children.Add(_gradient);
			Content = grid;
		}
	}
}
