/*
 * Turns the points of a CustomMapLayer into Google Maps markers and keeps a dictionary that maps
 * each marker back to its point view model. Draw empties that dictionary, adds a marker for each
 * point in Points, then runs OnVisibleRegionChanged so each marker's visibility matches the
 * current zoom and the layer selection. The info-window builder and the two tap handlers use
 * GetPoint to find the point behind a marker. ReadWriteLock guards the dictionary in GetPoint,
 * Draw and OnVisibleRegionChanged; AddPoint and ClearPoints take no lock of their own, and Draw
 * calls them while holding it. Building points get a marker image drawn at runtime from their
 * title by TextAsBitmap.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Evdevan.Maps.Model.Geom;

using PriroBex.Core.Presentation;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Maps.ViewModel;

using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace PriroBex.Droid.Presentation.Maps
{
	/// <summary>
	/// Android version of a map layer. Sets up pins, info window and handles map events.
	/// </summary>
	public class AndroidMapLayer
	{
		/// <summary>
		/// Supplies Points, Name and PointsVisibilityConfiguration; when it is null, Name is null
		/// and Points is an empty list, so Draw adds no markers.
		/// </summary>
		public CustomMapLayer MapLayer { get; set; }

		/// <summary>
		/// Public lock object held by GetPoint, Draw and OnVisibleRegionChanged while they read or
		/// rebuild _MarkerPointDictionary.
		/// </summary>
		public readonly object ReadWriteLock = new object();
		/// <summary>
		/// Keys are the marker objects returned by GoogleMap.AddMarker in AddPoint; entries are
		/// removed only by ClearPoints.
		/// </summary>
		protected readonly Dictionary<Android.Gms.Maps.Model.Marker, LMPointViewModel> _MarkerPointDictionary = new Dictionary<Android.Gms.Maps.Model.Marker, LMPointViewModel>();

		public AndroidMapLayer(CustomMapLayer mapLayer)
		{
			MapLayer = mapLayer;
		}

		public string Name => MapLayer?.Name;

		/// <summary>
		/// Decodes the info icon from resources on first use and caches it in _InfoIconBitmap, so
		/// later building bitmaps reuse the same Bitmap instance.
		/// </summary>
		private Bitmap InfoIconBitmap
		{
			get
			{
				if (_InfoIconBitmap == null)
				{
					Resources resources = Forms.Context.Resources;
					_InfoIconBitmap = BitmapFactory.DecodeResource(resources, Resource.Drawable.ic_info_outline_black_24dp);
				}
				return _InfoIconBitmap;
			}
		}

		private Bitmap _InfoIconBitmap;

		/// <summary>
		/// Builds a new empty list on each call when MapLayer is null, instead of returning a
		/// shared list.
		/// </summary>
		public List<LMPointViewModel> Points => MapLayer == null ? new List<LMPointViewModel>() : MapLayer.Points;

		/// <summary>
		/// Scans every entry and compares markers with Equals rather than using a dictionary
		/// lookup; returns null when the marker was never added or the dictionary has been cleared
		/// since.
		/// </summary>
		public LMPointViewModel GetPoint(Android.Gms.Maps.Model.Marker marker)
		{
			lock (ReadWriteLock)
			{
				foreach (KeyValuePair<Android.Gms.Maps.Model.Marker, LMPointViewModel> item in _MarkerPointDictionary)
				{
					if (marker.Equals(item.Key))
					{
						return item.Value;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Creates the marker options from the point's coordinates and title, picks an icon from
		/// point.Icon, adds the marker to the map and records the pairing. Dictionary.Add throws if
		/// the same marker object is already a key.
		/// </summary>
		public Android.Gms.Maps.Model.Marker AddPoint(Android.Gms.Maps.GoogleMap map, LMPointViewModel point)
		{
			Android.Gms.Maps.Model.MarkerOptions markerOptions = new Android.Gms.Maps.Model.MarkerOptions();
			markerOptions.SetPosition(new Android.Gms.Maps.Model.LatLng(point.Latitude, point.Longitude));
			markerOptions.SetTitle(point.Title);

			switch (point.Icon)
			{
				case LMPointIcon.Error:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_error));
					// For every named icon the anchor is (0.5, 0.5), so the centre of the image
					// sits on the coordinate instead of the map's default bottom-centre anchor.
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.SpeedIndicator:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_speedindicator));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.AED:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_aed));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Fire:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_fire));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Pass:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_pass));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Level:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_level));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Wheelchair:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_wheelchair));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Tree:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_tree));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Train:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_train));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Camera:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_camera));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Location:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.maps_marker_location));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Ping:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_ping));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.ZeroToFive:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_zero_to_five));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.SixToTwelve:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_six_to_twelve));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.TwelveToEighteen:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_twelve_to_eigteen));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.All:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_all));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Roadworks:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_baustelle));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Haltestelle:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_haltestelle));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Parkhaus:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_parkhaus));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Parkplatz:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_parkplatz));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Parksuche:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_parksuche));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Unwetter:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_unwetter));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.WasserPegel:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_wasser_pegel));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.MalZone1:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_mal_zone_1));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.MalZone2:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_mal_zone_2));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.MalZone3:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_mal_zone_3));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Pollen:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_pollen));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Gefahr:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_gefahr_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Sperrung:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_sperrung_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Umleitung:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_umleitung_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Info:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_info_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Wind:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_wetterstation_wind));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Temperatur:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_wetterstation_temperatur));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.AirIndex:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_airquality));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Festival:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_festival));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Hospital:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_aed));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Police:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.map_point_aed));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Opendata:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_info_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Eis:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_eis_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Regen:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_regen_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Schnee:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_schnee_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				case LMPointIcon.Wetter:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_wetter_bunt));
					markerOptions.Anchor(0.5f, 0.5f);
					break;

				// Building points have no fixed drawable; their title is drawn into a bitmap at
				// 18dp.
				case LMPointIcon.Building:

					string text = point.Title;
					int textSizeDP = 18;
					// Same condition as GetInfoContents and OnMarkerClick: a building with a
					// non-blank Subtitle counts as having extra info, so its label gets the info
					// icon.
					bool withInfoIcon = point.IsBuilding && !string.IsNullOrWhiteSpace(point.Subtitle);
					Bitmap bitmap = TextAsBitmap(text, textSizeDP, point.IsBuildingWithDescription || withInfoIcon);
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromBitmap(bitmap));
					markerOptions.Anchor(0.5f, 0.5f);
					break;
				// None and any value not listed above get the same generic drawable and keep the
				// map's default anchor, because Anchor is not set here.
				case LMPointIcon.None:
				default:
					markerOptions.SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(Resource.Drawable.opendata_icons_icon_einrichtungen_bunt));
					break;
			}

			Android.Gms.Maps.Model.Marker marker = map.AddMarker(markerOptions);
			// Registering the marker is what lets GetPoint, the info window and the click handlers
			// find this point later.
			_MarkerPointDictionary.Add(marker, point);

			return marker;
		}

		/// <summary>
		/// Clears all pins, then adds them again using the Points list, which should contain the updated data.
		/// </summary>
		public virtual void Draw(Android.Gms.Maps.GoogleMap googleMap)
		{
			// The camera position is read before rebuilding, so OnVisibleRegionChanged can apply
			// the zoom rule to the newly added markers. New Google Maps markers start visible.
			double latitude = googleMap.CameraPosition.Target.Latitude;
			double longitude = googleMap.CameraPosition.Target.Longitude;
			double zoomLevel = googleMap.CameraPosition.Zoom;

			lock (ReadWriteLock)
			{
				// Runs under the lock, so GetPoint and OnVisibleRegionChanged never see a
				// dictionary that is only partly rebuilt.
				ClearPoints();
				foreach (LMPointViewModel point in Points)
				{
					AddPoint(googleMap, point);
				}
				OnVisibleRegionChanged(googleMap, latitude, longitude, zoomLevel);
			}
		}

		/// <summary>
		/// Each map point has a ZoomLevel property. When the camera is moved, the visibility of the points changes accordingly.
		/// </summary>
		public virtual void OnVisibleRegionChanged(Android.Gms.Maps.GoogleMap googleMap, double latitude, double longitude, double zoomLevel)
		{
			lock (ReadWriteLock)
			{
				foreach (KeyValuePair<Android.Gms.Maps.Model.Marker, LMPointViewModel> item in _MarkerPointDictionary)
				{
					Android.Gms.Maps.Model.Marker marker = item.Key;
					LMPointViewModel point = item.Value;

					if (marker != null && point != null)
					{
						bool currentlyVisible = marker.Visible;
						// A marker is shown only when the camera zoom is at least the point's
						// ZoomLevel and the layer check passes. For example, with ZoomLevel 14, a
						// zoom of 13.5 hides the marker and a zoom of 15 shows it.
						bool visible = zoomLevel >= point.ZoomLevel && IsLayerVisibleForPoint(point);

						// Toggling the visibility causes the pin animation to run, so only change the visibility if it has actually changed.
						if (currentlyVisible != visible)
						{
							marker.Visible = visible;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true if no budge is selected in settings, or if one or more of the point's layers is selected in settings.
		/// </summary>
		private bool IsLayerVisibleForPoint(LMPointViewModel point)
		{
			// The point is visible when either list is null. Otherwise it needs at least one of
			// its layers in the configuration. For example, layers {"a","b"} with configuration
			// {"b"} gives true, and an empty Layers list gives false.
			if (point.Layers != null && MapLayer.PointsVisibilityConfiguration != null)
			{
				foreach (string layer in point.Layers)
				{
					if (MapLayer.PointsVisibilityConfiguration.Contains(layer))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the view shown inside a marker's info window. Returns null when no LayoutInflater
		/// is available or when the marker has no point in the dictionary.
		/// </summary>
		public View GetInfoContents(Android.Gms.Maps.Model.Marker marker)
		{
			if (Android.App.Application.Context.GetSystemService(Android.Content.Context.LayoutInflaterService) is Android.Views.LayoutInflater inflater)
			{
				View v = null;

				LMPointViewModel point = GetPoint(marker);
				if (point == null)
				{
					return null;
				}
				string descriptionWithNewlines = null;

				bool withInfoIcon = point != null && point.IsBuilding && !string.IsNullOrWhiteSpace(point.Subtitle);


				// building has a description
				if (point.IsBuildingWithDescription || withInfoIcon)
				{
					v = inflater.Inflate(Resource.Layout.custom_map_info_window_with_description, null);
					if (withInfoIcon)
					{
						descriptionWithNewlines = point.Subtitle;
					}
					else
					{
						descriptionWithNewlines = point.DescriptionWithNewlines;
					}
				}
				else if (point.ShouldOpenUrlInsteadOfShowingDescription)
				{
					// Points whose URL should be opened get a layout with an info button and no
					// description text; a tap on the window goes through OnInfoWindowClick.
					v = inflater.Inflate(Resource.Layout.custom_map_info_window_with_info_button, null);
				}
				else
				{
					v = inflater.Inflate(Resource.Layout.custom_map_info_window, null);
				}

				// Not every layout contains both views, so each lookup may return null and is
				// checked before use.
				TextView title = v.FindViewById<TextView>(Resource.Id.map_info_title);
				TextView description = v.FindViewById<TextView>(Resource.Id.map_info_description);

				if (title != null)
				{
					// The title comes from the marker, which AddPoint set from point.Title.
					title.Text = marker.Title;
				}

				// The description text is written only in the description-layout branch, the only
				// place descriptionWithNewlines is assigned.
				if (description != null && descriptionWithNewlines != null)
				{
					description.Text = descriptionWithNewlines;
				}

				return v;
			}

			return null;
		}

		/// <summary>
		/// Called when a pin is tapped.
		/// </summary>
		public void OnMarkerClick(Android.Gms.Maps.Model.Marker marker, CustomMap formsMap, out bool isHandled)
		{
			// Sets isHandled to true only for buildings without a description and without a
			// subtitle. Unknown markers and all other points leave it false.
			isHandled = false;

			LMPointViewModel point = GetPoint(marker);
			// if a building has a subtitle, the subtitle is shown in the info window.
			bool withInfoIcon = point != null && point.IsBuilding && !string.IsNullOrWhiteSpace(point.Subtitle);

			if (point != null && point.IsBuildingWithoutDescription && !withInfoIcon)
			{
				isHandled = true;
			}
		}

		/// <summary>
		/// Called when the info window of a pin is tapped.
		/// </summary>
		public void OnInfoWindowClick(object sender, Android.Gms.Maps.GoogleMap.InfoWindowClickEventArgs e, CustomMap formsMap, out bool isHandled)
		{
			isHandled = false;
			// Any marker with a known point is forwarded to the Forms map and marked handled.
			// Unknown markers leave isHandled false.
			LMPointViewModel point = GetPoint(e.Marker);
			if (point != null)
			{
				// signal to the map that the info button of the point has been tapped.
				formsMap.OnPointInfoButtonTapped(point);
				isHandled = true;
			}
		}

		public void ClearPoints()
		{
			// After this call GetPoint returns null for every earlier marker, and
			// OnVisibleRegionChanged no longer changes their visibility.
			_MarkerPointDictionary.Clear();
		}

		/// <summary>
		/// Converts text to a bitmap so it can be used in a map marker.
		/// </summary>
		private Bitmap TextAsBitmap(string text, int textSizeDp, bool withInfoIcon = false)
		{
			Resources resources = Forms.Context.Resources;

			// Converts dp to pixels for the current screen density. At density 2.0, 18dp text
			// becomes 36px, the 4dp padding 8px, the 24dp icon 48px and the 6dp gap 12px.
			float textSizeScalePx = TypedValue.ApplyDimension(
				ComplexUnitType.Dip, textSizeDp, resources.DisplayMetrics);

			// also add padding for the info icon and the space to it.
			float infoIconDimensionPx = withInfoIcon ? TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, resources.DisplayMetrics) : 0;

			// The icon's width and height use the same 24dp size, kept in separate variables for
			// the horizontal and vertical layout.
			float infoIconWidthDimensionPx = withInfoIcon ? TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, resources.DisplayMetrics) : 0;

			float infoIconToTextMarginPx = withInfoIcon ? TypedValue.ApplyDimension(ComplexUnitType.Dip, 6, resources.DisplayMetrics) : 0;


			Color textColor = Color.White;
			Color backgroundColor = EvdevanColors.MainTaintColor.ToAndroid();

			// Left and right padding use the full amount, while top and bottom each get half; at
			// density 2.0 that is 8px at the sides and 4px above and below.
			float paddingDp = 4;

			float textPaddingPx = TypedValue.ApplyDimension(
				ComplexUnitType.Dip, paddingDp, resources.DisplayMetrics);


			float leftRightPaddingPx = textPaddingPx;
			float topPaddingPx = textPaddingPx / 2;
			float bottomPaddingPx = textPaddingPx / 2;

			// Alpha 216 of 255 makes the background slightly see-through; the text below uses 232.
			Paint bgPaint = new Paint
			{
				Color = backgroundColor,
				AntiAlias = true,
				Alpha = 216
			};

			Paint textPaint = new Paint
			{
				TextSize = textSizeScalePx,
				Color = textColor,
				TextAlign = Android.Graphics.Paint.Align.Left,
				AntiAlias = true,
				Alpha = 232
			};

			// Paint.Ascent is negative, because it is measured upward from the baseline, so it is
			// negated to get the height above the baseline; adding Descent gives the full line
			// height.
			float textAscent = -textPaint.Ascent();
			float textWidth = textPaint.MeasureText(text);
			float textHeight = textAscent + textPaint.Descent();

			// Adding 0.5 before the int cast rounds to the nearest pixel. At density 2.0 with the
			// icon, width is 8 + textWidth + 12 + 48 + 8, and height is 4 + max(textHeight, 48) +
			// 4.
			int bgWidthInt = (int)(leftRightPaddingPx + textWidth + infoIconToTextMarginPx + infoIconWidthDimensionPx + leftRightPaddingPx + 0.5f);
			int bgHeightInt = (int)(topPaddingPx + System.Math.Max(textHeight, infoIconDimensionPx) + bottomPaddingPx + 0.5f);

			Bitmap image = Bitmap.CreateBitmap(bgWidthInt, bgHeightInt, Bitmap.Config.Argb8888);
			//use the Graphics canvas class to draw the text to the Bitmap
			var canvas = new Canvas(image);
			{
				// The corner radius equals the padding, so the rounded corners stay inside the
				// padded area.
				canvas.DrawRoundRect(new RectF(0, 0, bgWidthInt, bgHeightInt), textPaddingPx, textPaddingPx, bgPaint);
				// The baseline sits at ascent plus top padding. When the icon is taller than the
				// text, half of the difference is added to centre the text vertically; otherwise
				// that term is 0.
				canvas.DrawText(text, leftRightPaddingPx, (textAscent) + topPaddingPx + System.Math.Max(0, (infoIconDimensionPx - textHeight) / 2), textPaint);
				if (withInfoIcon)
				{
					Paint infoPaint = new Paint() { AntiAlias = true, Alpha = 232 };
					// A LightingColorFilter with multiply 0 and add white turns every pixel of the
					// icon white and keeps its alpha.
					infoPaint.SetColorFilter(new LightingColorFilter(0, Color.White.ToArgb()));
					// The icon is drawn after the text plus the gap. When the text is taller than
					// the icon, half of the difference is added to the top offset to centre the
					// icon.
					canvas.DrawBitmap(InfoIconBitmap, leftRightPaddingPx + textWidth + infoIconToTextMarginPx, topPaddingPx + System.Math.Max(0, (textHeight - infoIconDimensionPx) / 2), infoPaint);
				}
			}
			return image;
		}
	}
}
