/*
 * A panel that lists one row per Layer, where each row has a checkmark whose opacity records
 * whether that layer is visible. Tapping a row flips the checkmark and raises
 * LayerVisiblityChanged, and SetLayerVisibility does the same from code, with the event optional.
 * Rows are kept in _LayersViews by layer Id so the checkmark can be found later. The menu and a
 * background view supplied by the caller start hidden and transparent. ShowAsync and HideAsync
 * fade both of them together, and the showing flag decides which of the two ToggleShowHideAsync
 * calls.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using System.Threading.Tasks;

using PriroBex.Core.Model;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using Page = Xamarin.Forms.Page;
using Size = NGraphics.Size;

namespace PriroBex.Core.Presentation
{
	public class MapLayerMenu : NControlView
	{
		readonly NControlView _layerMenu;

		/// <summary>
		/// Maps a layer Id to that row's horizontal StackLayout, not its padded wrapper. If two
		/// layers share an Id, the later row replaces the earlier one.
		/// </summary>
		readonly Dictionary<string, View> _LayersViews;
		readonly List<Layer> _Layers;

		readonly View _Background;

		const uint ShowHideDuration = 250;

		/// <summary>
		/// This is set at the start of ShowAsync and HideAsync, so a toggle made during an
		/// animation reverses the animation instead of repeating it.
		/// </summary>
		bool showing = false;

		Page ParentPage { get; }

		public MapLayerMenu(List<Layer> layers, View background, Page parentPage)
		{
			this.ParentPage = parentPage;

			FillColor = Color.White;

			// Starting at opacity 0 with IsVisible false means the first ShowAsync fades in from
			// fully transparent.
			Opacity = 0;

			_Layers = layers;
			_Background = background;

			_Background.IsVisible = false;
			IsVisible = false;

			_layerMenu = new NControlView
			{
				DrawingFunction = (canvas, rect) =>
				{
					var fillColor = new NGraphics.Color(FillColor.R, FillColor.G, FillColor.B, FillColor.A);

					canvas.FillRectangle(rect, Colors.Black.WithAlpha(.12));
					// For a rect with X=0 and W=100, the inflate gives X=0.5 and W=99, and the
					// shift gives X=1 with the right edge still at 100. Y ends at 0 with the
					// bottom edge at 99. The dark edge therefore shows one unit wide along the
					// left and bottom.
					rect.Inflate(new Size(-.5, -.5));
					rect.X += .5;
					rect.Y -= .5;
					canvas.FillRectangle(rect, fillColor);
				}
			};

			// The backing panel is kept at 0.8 opacity so the map stays partly visible behind it.
			_layerMenu.Opacity = 0.8;

			_LayersViews = new Dictionary<string, View>();

			var layersPanel = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Spacing = 6,
				Padding = new Thickness(0, 8),
			};

			foreach (var layer in _Layers)
			{
				layersPanel.Children.Add(CreateViewForLayer(layer));
			}

			layersPanel.GestureRecognizers.Add(new TapGestureRecognizer()); // block touches on LayerMenu

			layersPanel.InputTransparent = false;


			var layersGrid = new Grid();
			layersGrid.Children.Add(_layerMenu);
			layersGrid.Children.Add(layersPanel);

			Content = layersGrid;
		}



		protected View CreateViewForLayer(Layer layer)
		{
			var nameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = layer.Name,
			};

			// The checkmark's opacity is the menu's only record of the layer's visibility: 1 means
			// shown and 0 means hidden.
			Image imageview = new Image
			{
				Source = "ic_check_small.png",
				Opacity = layer.IsVisible ? 1 : 0,
			};

			var line = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Orientation = StackOrientation.Horizontal,
				Spacing = 16,
			};

			line.Children.Add(nameLabel);
			line.Children.Add(imageview);

			var row = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(16, 4),
			};

			row.Children.Add(line);

			var tap = new TapGestureRecognizer();
			tap.Tapped += async (sender, e) =>
			{
				// The row fades out over 90 ms, its opacity flips between 0 and 1, and the new
				// state is reported as visible when the opacity is above 0.5. The row then fades
				// back in over 600 ms, so the event fires halfway through the animation.
				await line.FadeTo(0, 90);
				imageview.Opacity = 1 - imageview.Opacity;
				DidChangeLayerVisibility(layer, imageview.Opacity > .5);
				await line.FadeTo(1, 600, Easing.CubicOut);
			};

			// The inner line is stored here because SetLayerVisibility reads the checkmark from
			// its children.
			_LayersViews[layer.Id] = line;

			row.GestureRecognizers.Add(tap);

			return row;
		}

		protected virtual void DidChangeLayerVisibility(Layer layer, bool visible)
		{
			if (LayerVisiblityChanged != null)
			{
				var ev = new LayerVisiblityChangedEventArgs
				{
					Layer = layer,
					IsVisible = visible,
				};

				LayerVisiblityChanged(this, ev);
			}
		}

		public void SetLayerVisibility(string layerId, bool visible, bool notify = true)
		{
			// This is a linear search by Id. layerId must not be null because Equals is called on
			// it, and an unknown Id does nothing.
			var q = from l in _Layers
					where layerId.Equals(l.Id)
					select l;

			if (q.Count() > 0)
			{
				var layer = q.First();
				if (_LayersViews.ContainsKey(layer.Id))
				{
					var line = (StackLayout)_LayersViews[layer.Id];
					// This depends on the checkmark being the second child that CreateViewForLayer
					// added to the line.
					var imageview = (Image)line.Children[1];

					// The checkmark changes at once, with no fade, unlike a tap on the row.
					imageview.Opacity = visible ? 1 : 0;

					if (notify)
					{
						DidChangeLayerVisibility(layer, visible);
					}
				}
			}
		}

		public event EventHandler<LayerVisiblityChangedEventArgs> LayerVisiblityChanged;

		public static BindableProperty FillColorProperty = BindableProperty.Create(
			nameof(FillColor), typeof(Color), typeof(MapLayerMenu), Color.Gray, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((MapLayerMenu)bindable).FillColor = (Color)newValue);

		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set
			{
				SetValue(FillColorProperty, value);

				if (_layerMenu != null)
				{
					_layerMenu.Invalidate();
				}
			}
		}

		public async Task ToggleShowHideAsync()
		{
			if (showing)
			{
				await HideAsync();
			}
			else
			{
				await ShowAsync();
			}
		}

		public async Task ShowAsync()
		{
			var safeAreaInsets = ParentPage.On<iOS>().SafeAreaInsets();

			//adjust safe area right
			if (safeAreaInsets.Right > 0)
			{
				this.Padding = new Thickness(0, 0, safeAreaInsets.Right, 0);
			}
			else if (Padding.Right > 0)
			{
				// incase is opened horizontal and rotated non horizontal, restore safe area
				this.Padding = new Thickness();
			}

			showing = true;

			// Turns touches back on, since HideAsync made the menu input-transparent.
			InputTransparent = false;

			_Background.IsVisible = true;
			IsVisible = true;

			if (Device.OS == TargetPlatform.iOS)
			{
				_layerMenu.Invalidate();
			}

			// Cancelling any running fades stops an unfinished hide from competing with this show.
			this.CancelAnimations();
			_Background.CancelAnimations();

			// Both fades start before either is awaited, so they run in parallel.
			var layersMenuTask = this.FadeTo(1, ShowHideDuration, Easing.CubicOut);
			var showingTaskBg = _Background.FadeTo(1, ShowHideDuration, Easing.CubicOut);

			await layersMenuTask;
			await showingTaskBg;
		}

		public async Task HideAsync()
		{
			showing = false;

			// The menu is made input-transparent straight away so it stops catching taps while it
			// fades out.
			InputTransparent = true;

			this.CancelAnimations();
			_Background.CancelAnimations();

			var layersMenuTask = this.FadeTo(0, ShowHideDuration, Easing.CubicOut);
			// The background fades out in 125 ms, half the menu's 250 ms.
			var hidingTaskBg = _Background.FadeTo(0, 125, Easing.CubicOut);

			await layersMenuTask;
			await hidingTaskBg;

			if (showing)
			{
				return;
			}

			// Visibility is turned off only after both fades have finished, so neither view
			// disappears in the middle of its animation.
			_Background.IsVisible = false;
			IsVisible = false;
		}
	}
}
