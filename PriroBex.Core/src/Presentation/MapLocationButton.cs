/*
 * A 44×44 round button built from three layers in one Grid cell: a gray disc shown only while
 * pressed, a disc painted from FillColor with a faint dark rim, and a centered icon. Starting a
 * touch fades the gray disc in within 35 ms, and ending or cancelling the touch fades it out over
 * 350 ms. Only an ended touch raises Clicked. The four Location* methods swap the icon to show the
 * locating state, and the caller decides which one to call.
 */
using System;
using System.Collections.Generic;

using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using Point = NGraphics.Point;
using Size = NGraphics.Size;

namespace PriroBex.Core.Presentation
{
	public class MapLocationButton : NControlView
	{
		readonly Image _image;
		/// <summary>
		/// The pressed-state disc, which starts at opacity 0.
		/// </summary>
		readonly NControlView _backgroundCircles;
		readonly NControlView _circles;

		/// <summary>
		/// The fast fade-in makes a press register at once, while the slower fade-out lets the
		/// highlight linger.
		/// </summary>
		const uint EaseInDuration = 35;
		const uint EaseOutDuration = 350;

		public event EventHandler Clicked;

		public MapLocationButton()
		{
			HeightRequest = WidthRequest = 44;
			// FillColor is set here before _circles exists, which is why its setter checks
			// _circles for null.
			FillColor = Color.White;

			_image = new Image
			{
				Source = "ic_location_searching.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};

			_backgroundCircles = new NControlView
			{
				DrawingFunction = (canvas, rect) =>
				{
					// Inflating by a negative size shrinks the rect by one unit on each side, so a
					// 44-wide rect becomes 42 wide.
					rect.Inflate(new Size(-1, -1));
					canvas.FillEllipse(rect, Colors.Gray);
				}
			};

			_circles = new NControlView
			{
				DrawingFunction = (canvas, rect) =>
				{
					// The Forms color is copied into an NGraphics color one channel at a time,
					// because the drawing canvas only accepts NGraphics colors.
					var fillColor = new NGraphics.Color(FillColor.R, FillColor.G, FillColor.B, FillColor.A);
					// The full rect is painted at 12% black and then the fill is drawn one unit
					// inside it, which leaves a one-unit dark ring.
					canvas.FillEllipse(rect, Colors.Black.WithAlpha(.12));
					rect.Inflate(new Size(-1, -1));
					canvas.FillEllipse(rect, fillColor);
				}
			};

			// Grid children added later draw on top, so the icon sits above both discs.
			var g = new Grid();
			g.Children.Add(_backgroundCircles);
			g.Children.Add(_circles);
			g.Children.Add(_image);

			Content = g;

			// At 0.7 opacity, the ring and fill let the map show through slightly.
			_circles.Opacity = 0.7;
			_backgroundCircles.Opacity = 0;
		}

		public void LocationDisabled()
		{
			if (_image != null)
			{
				_image.Source = "ic_location_disabled.png";
			}
		}

		public void LocationStopped()
		{
			if (_image != null)
			{
				_image.Source = "ic_location_searching.png";
			}
		}

		public void LocationSearching()
		{
			if (_image != null)
			{
				_image.Source = "ic_location_searching_on.png";
			}
		}

		public void LocationActive()
		{
			if (_image != null)
			{
				_image.Source = "ic_my_location_on.png";
			}
		}

		/// <summary>
		/// The default is Gray, but the constructor overrides it with White.
		/// </summary>
		public static BindableProperty FillColorProperty = BindableProperty.Create(
			nameof(FillColor), typeof(Color), typeof(MapLocationButton), Color.Gray, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((MapLocationButton)bindable).FillColor = (Color)newValue);

		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set
			{
				SetValue(FillColorProperty, value);

				if (_circles != null)
				{
					// Invalidating makes the drawing function run again and pick up the new color.
					_circles.Invalidate();
				}
			}
		}

		public override bool TouchesBegan(IEnumerable<Point> points)
		{
			base.TouchesBegan(points);

			// The fade is not awaited, so the touch is acknowledged immediately.
			_backgroundCircles.FadeTo(0.7, EaseInDuration, Easing.CubicInOut);

			return true;
		}

		public override bool TouchesCancelled(IEnumerable<Point> points)
		{
			base.TouchesCancelled(points);
			_backgroundCircles.FadeTo(0, EaseOutDuration, Easing.CubicIn);

			return true;
		}

		public override bool TouchesEnded(IEnumerable<Point> points)
		{
			base.TouchesEnded(points);

			_backgroundCircles.FadeTo(0, EaseOutDuration, Easing.CubicIn);

			Clicked?.Invoke(this, EventArgs.Empty);

			return true;
		}
	}
}
