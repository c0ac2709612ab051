/*
 * A tappable tile that shows an image above a centered caption and dims itself to 0.3 opacity
 * while it is pressed. Releasing the touch restores full opacity and raises Clicked, but only if
 * the tile is enabled. Changes to IsEnabled go through the PropertyChanged handler to the same
 * fade helpers, so a disabled tile stays dimmed.
 */
using System;
using System.Collections.Generic;

using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Point = NGraphics.Point;

namespace PriroBex.Core.Presentation
{
	public class HomeButton : NControlView
	{
		public event EventHandler Clicked;

		public HomeButton(string imageSource, string labelText, NamedSize namedFontSize = NamedSize.Medium, LineBreakMode lineBreakMode = LineBreakMode.NoWrap)
		{
			// Turns the named size into the numeric font size the platform uses for a Label.
			var fsize = Device.GetNamedSize(namedFontSize, typeof(Label));
			var main = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 8,
			};

			main.Children.Add(new Xamarin.Forms.Image
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Source = imageSource,
			});

			main.Children.Add(new Label
			{
				Text = labelText,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = lineBreakMode,

				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = fsize,
				TextColor = EvdevanColors.BlackTextColor,
			});

			Content = main;

			this.PropertyChanged += HomeButton_PropertyChanged;
		}

		/// <summary>
		/// Because this is async void, callers start the 250 ms fade and return at once without
		/// waiting for it to finish.
		/// </summary>
		async void FadeIn()
		{
			await this.FadeTo(1, 250, Easing.CubicInOut);
		}

		async void FadeOut()
		{
			// The short 50 ms dim gives instant press feedback, and the same 0.3 opacity marks the
			// disabled state.
			await this.FadeTo(.3, 50, Easing.CubicInOut);
		}

		public override bool TouchesBegan(IEnumerable<Point> points)
		{
			base.TouchesBegan(points);

			if (IsEnabled)
			{
				FadeOut();
			}

			// Returning true reports the touch to NControl as handled.
			return true;
		}

		public override bool TouchesCancelled(IEnumerable<Point> points)
		{
			base.TouchesCancelled(points);

			if (IsEnabled)
			{
				FadeIn();
			}

			return true;
		}

		public override bool TouchesEnded(IEnumerable<Point> points)
		{
			base.TouchesEnded(points);

			if (IsEnabled)
			{
				FadeIn();

				// Clicked is raised while the fade-in is still running, because FadeIn is not
				// awaited.
				Clicked?.Invoke(this, EventArgs.Empty);
			}

			return true;
		}

		void HomeButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// This compares against the property-name string, so every other property change is
			// ignored.
			if (nameof(IsEnabled).Equals(e.PropertyName))
			{
				if (IsEnabled)
				{
					FadeIn();
				}
				else
				{
					FadeOut();
				}
			}
		}
	}
}
