/*
 * Renders a CustomMap on Google Maps by passing drawing, marker clicks, info windows,
 * visible-region changes and user-location events to a list of AndroidMapLayer objects.
 * OnElementChanged swaps the Forms element, rebuilds the layers from MainLayer and requests the
 * GoogleMap asynchronously. OnMapReady wires the map's events and only then notifies the Forms
 * map. Redraw clears the map, draws every layer and sets isDrawn. A layout change resets isDrawn,
 * which holds back visible-region updates until the next redraw.
 */
using Android.Content;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Maps.ViewModel;
using Android.Locations;
using Android.Views;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Maps;
using Xamarin.Forms;

namespace PriroBex.Droid.Presentation.Maps
{
	public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener
    {
	    private GoogleMap _GoogleMap;
		private CustomMap _FormsMap;
		/// <summary>
		/// Gates visible-region forwarding: true after a redraw, false again after any layout
		/// change.
		/// </summary>
		private bool isDrawn;
		private const string OnElementPropertyVisibleRegion = "VisibleRegion";

		/// <summary>
		/// Each element change resets this list to exactly one layer, built from the map's
		/// MainLayer.
		/// </summary>
		readonly List<AndroidMapLayer> MapLayers = new List<AndroidMapLayer>();

	    public CustomMapRenderer(Context context) : base(context)
		{
		}

	    protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
	    {
		    base.OnElementChanged(e);
            if (e.OldElement != null)
            {
				var oldMap = (CustomMap)e.OldElement;
                DisposeGoogleMap();
                DisposeFormsMap(oldMap);
                _FormsMap = null;
            }
            if (e.NewElement != null)
		    {
                // Unsubscribes a previously held map even when no OldElement was reported, so its
                // handler cannot fire twice.
                if (_FormsMap != null)
                {
                    DisposeFormsMap(_FormsMap);
                }
                var customMap = (CustomMap)e.NewElement;

			    MapLayers.Clear();
			    MapLayers.Add(new AndroidMapLayer(customMap.MainLayer));

			    // The map arrives later in OnMapReady; until then _GoogleMap stays null or still
			    // refers to the previous map.
			    Control.GetMapAsync(this);

				customMap.RedrawRequested += OnElementRedrawRequested;

			    _FormsMap = customMap;
		    }
	    }

	    protected override void OnMapReady(GoogleMap map)
	    {
		    base.OnMapReady(map);

            _GoogleMap = map;
            _GoogleMap.InfoWindowClick += OnInfoWindowClick;
            _GoogleMap.SetOnMarkerClickListener(this);
            _GoogleMap.SetInfoWindowAdapter(this);
            _GoogleMap.UiSettings.ZoomControlsEnabled = false;
            _GoogleMap.UiSettings.MapToolbarEnabled = false;
            _GoogleMap.MyLocationChange += OnMyLocationChange;

            // The Forms map is told the map is ready only after all listeners are attached.
            _FormsMap.OnMapReady();
	    }

		LMPointViewModel GetPoint(Marker marker)
	    {
		    foreach (var mapLayer in MapLayers)
            {
                // Each layer's ReadWriteLock is held during the lookup, and the first layer with a
                // match wins.
                lock (mapLayer.ReadWriteLock)
                {
                    var lmPoint = mapLayer.GetPoint(marker);
                    if (lmPoint != null)
                    {
                        return lmPoint;
                    }
                }
            }
            return null;
	    }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (OnElementPropertyVisibleRegion.Equals(e.PropertyName))
			{
				var visibleRegion = _FormsMap.VisibleRegion;
				var latitude = visibleRegion.Center.Latitude;
				var longitude = visibleRegion.Center.Longitude;
                var zoomLevel = _GoogleMap.CameraPosition.Zoom;
				// Region changes are forwarded only once layers have been drawn for the current
				// layout.
				if (isDrawn)
				{
					OnVisibleRegionChanged(latitude, longitude, zoomLevel);
				}
			}
		}

	    protected void Redraw()
	    {
		    if (_GoogleMap != null)
		    {
			    // Clear removes every marker and shape, so each layer must redraw all of its
			    // content.
			    _GoogleMap.Clear();
			    foreach (var mapLayer in MapLayers)
			    {
				    mapLayer.Draw(_GoogleMap);
			    }
				isDrawn = true;
			}
	    }

	    protected virtual void OnElementRedrawRequested(object sender, EventArgs e)
	    {
		    Redraw();
	    }

	    protected virtual void OnVisibleRegionChanged(double latitude, double longitude, double zoomLevel)
	    {
		    if (_FormsMap != null)
		    {
			    _FormsMap.OnVisibleRegionChanged(latitude, longitude, zoomLevel);
		    }
		    foreach (var mapLayer in MapLayers)
		    {
			    mapLayer.OnVisibleRegionChanged(_GoogleMap, latitude, longitude, zoomLevel);
		    }
	    }

	    protected override void Dispose(bool disposing)
	    {
            // Unsubscribes from both maps before the base disposal and drops the references.
            DisposeFormsMap();
            _FormsMap = null;
            DisposeGoogleMap();
            _GoogleMap = null;
			base.Dispose(disposing);
	    }

        /// <summary>
        /// Without an argument, acts on the currently held Forms map; OnElementChanged passes the
        /// old element explicitly.
        /// </summary>
        void DisposeFormsMap(CustomMap formsMap = null)
        {
            var owned = _FormsMap;
            if (formsMap != null) owned = formsMap;
            if (owned != null)
            {
		        owned.RedrawRequested -= OnElementRedrawRequested;
                owned.OnMapDispose();
			}
        }

        void DisposeGoogleMap(GoogleMap googleMap = null)
        {
            var owned = _GoogleMap;
            if (googleMap != null) owned = googleMap;
            if (owned != null)
            {
                owned.InfoWindowClick -= OnInfoWindowClick;
                owned.MyLocationChange -= OnMyLocationChange;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (changed)
            {
                // A changed layout marks the map as not drawn until Redraw runs again.
                isDrawn = false;
            }
        }

	    /// <summary>
	    /// The first layer that reports the click as handled wins. Returning false lets Google Maps
	    /// apply its default behavior for the marker.
	    /// </summary>
	    public bool OnMarkerClick(Marker marker)
	    {
		    foreach (var mapLayer in MapLayers)
		    {
			    var isHandled = false;
			    mapLayer.OnMarkerClick(marker, _FormsMap, out isHandled);
                if (isHandled)
                {
                    return true;
                }
		    }
            return false;
	    }

        public Android.Views.View GetInfoContents(Marker marker)
        {
            // The inflater is only checked for existence, since each layer builds its own view.
            // Null from every layer leaves Google Maps' default contents.
            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            if (inflater != null)
            {
                Android.Views.View view = null;
                foreach (var mapLayer in MapLayers)
                {
                    view = mapLayer.GetInfoContents(marker);
                    if (view != null)
                    {
                        return view;
                    }
                }
            }
            return null;
        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            foreach (var mapLayer in MapLayers)
            {
                bool isHandled;
                mapLayer.OnInfoWindowClick(sender, e, _FormsMap, out isHandled);
                if (isHandled)
                {
                    return;
                }
            }
        }

		private void OnMyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs eventArgs)
		{
			if (_FormsMap != null)
			{
				_FormsMap.OnUserLocationChanged(eventArgs.Location.Latitude, eventArgs.Location.Longitude);
			}
		}

        public Android.Views.View GetInfoWindow(Marker marker)
        {
            // Don't auto-render window style, allow custom GetInfoContents to draw extra content while keeping shape
            return null;
        }
    }
}
