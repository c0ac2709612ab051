/*
 * Connects a LiveBusMap Forms element to a native Google map and hands drawing, marker and
 * info-window clicks, and info-window contents to an AndroidLiveBusMapLayer. Attaching an element
 * builds the layer from the element's MainLayer, subscribes to its redraw requests and requests
 * the native map. OnMapReady then hooks the map events and notifies the element. Visible-region
 * changes reach the element and the layer only after a redraw. Detaching or disposing unhooks the
 * handlers and calls OnMapDispose.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Evdevan.Maps.Model.Geom;
using PriroBex.Core.Presentation.Maps;

namespace PriroBex.Droid.Presentation.Maps
{
    public class LiveBusMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMarkerClickListener
	{
        GoogleMap _GoogleMap;
        LiveBusMap _FormsMap;

        AndroidLiveBusMapLayer BusLayer;

        /// <summary>
        /// Redraw sets this and a layout change clears it; while it is false, visible-region
        /// changes are not forwarded.
        /// </summary>
        bool isDrawn;

        const string OnElementPropertyVisibleRegion = "VisibleRegion";

		#region Constructors

		public LiveBusMapRenderer(Context context) : base (context)
		{}

		#endregion

		#region Event Handlers

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
		{
			base.OnElementChanged (e);

            // The old element is released before the new one is taken up, so its handlers stop
            // firing into this renderer.
            if (e.OldElement != null)
            {
                var formsMap = (LiveBusMap)e.OldElement;
                DisposeGoogleMap();
                DisposeFormsMap(formsMap);
                _FormsMap = null;
            }

            if (e.NewElement != null) {
                if (_FormsMap != null)
                {
                    DisposeFormsMap(_FormsMap);
                }

                var formsMap = (LiveBusMap)e.NewElement;

                BusLayer = new AndroidLiveBusMapLayer(formsMap.MainLayer);

                // The native map arrives later through OnMapReady, which hooks the map events.
                Control.GetMapAsync(this);

                formsMap.RedrawRequested += OnElementRedrawRequested;

                _FormsMap = formsMap;

			}
		}

		/// <summary>
		/// Looks up the point behind a marker while holding the layer's ReadWriteLock, and returns
		/// null when the marker has none.
		/// </summary>
		LMPoint GetPoint(Marker marker)
		{
            lock (BusLayer.ReadWriteLock)
            {
                var point = BusLayer.GetPoint(marker);
                if (point != null)
                    return point;
            }
            return null;
        }

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			// Only VisibleRegion changes matter here: the new center comes from the Forms element
			// and the zoom from the native camera.
			if (OnElementPropertyVisibleRegion.Equals(e.PropertyName))
            {
                var latitude = _FormsMap.VisibleRegion.Center.Latitude;
                var longitude = _FormsMap.VisibleRegion.Center.Longitude;
                var zoomLevel = _GoogleMap.CameraPosition.Zoom;
                if (isDrawn)
                {
				    OnVisibleRegionChanged(latitude, longitude, zoomLevel);
                }
			}
		}

        /// <summary>
        /// Does nothing until the native map is ready; after that it marks the map as drawn.
        /// </summary>
        protected void Redraw()
        {
            if (_GoogleMap != null)
            {
                BusLayer.Redraw(_GoogleMap);
                isDrawn = true;
            }
        }

		protected virtual void OnElementRedrawRequested(object sender, EventArgs e)
		{
			Redraw();
		}

        /// <summary>
        /// The Forms element is told first, then the layer gets the same position together with the
        /// native map.
        /// </summary>
        protected virtual void OnVisibleRegionChanged(double latitude, double longitude, double zoomLevel)
        {
            if (_FormsMap != null)
            {
                _FormsMap.OnVisibleRegionChanged(latitude, longitude, zoomLevel);
            }
            BusLayer.OnVisibleRegionChanged(_GoogleMap, latitude, longitude, zoomLevel);
        }

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
		    DisposeFormsMap();
            _FormsMap = null;
            DisposeGoogleMap();
            _GoogleMap = null;

			base.Dispose(disposing);
		}

        /// <summary>
        /// Uses the passed map if one is given, otherwise the held element; unhooks the redraw
        /// handler and lets the element clean up through OnMapDispose.
        /// </summary>
        void DisposeFormsMap(LiveBusMap formsMap = null)
        {
            var oldMap = _FormsMap;
            if (formsMap != null)
                oldMap = formsMap;
            if (oldMap != null)
            {
                oldMap.RedrawRequested -= OnElementRedrawRequested;
                oldMap.OnMapDispose();
            }
        }

        void DisposeGoogleMap(GoogleMap googleMap = null)
        {
            var oldMap = _GoogleMap;
            if (googleMap != null)
                oldMap = googleMap;
            if (oldMap != null)
            {
                oldMap.InfoWindowClick -= OnInfoWindowClick;
                oldMap.MyLocationChange -= OnMyLocationChange;
            }
        }

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			// A size or position change clears isDrawn, so region changes are ignored until the
			// next redraw.
			if (changed)
			{
                isDrawn = false;
			}
		}

		#endregion

        #region IOnMarkerClickListener implementation

        /// <summary>
        /// Returning true tells Google Maps the click is consumed, which skips its default of
        /// centering on the marker and opening the info window.
        /// </summary>
        public bool OnMarkerClick (Marker marker)
        {
            var isHandled = false;
            BusLayer.OnMarkerClick(marker, _FormsMap, out isHandled);
            if (isHandled)
                return true;

            return false;
        }

        #endregion

        #region IInfoWindowAdapter implementation

        public global::Android.Views.View GetInfoContents(Marker marker)
        {
            // Getting LayoutInflater object to inflate the custom layout
            var inflater = Android.App.Application.Context
                               .GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            // Returns the layer's view for the marker, or null so that Google Maps uses its
            // default contents.
            if (inflater != null)
            {
                View view = BusLayer.GetInfoContents(marker);
                if (view != null)
                    return view;
            }
            return null;
        }

        #endregion


        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var isHandled = false;
            BusLayer.OnInfoWindowClick(sender, e, _FormsMap, out isHandled);
        }

        void OnMyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs eventArgs)
        {
            var callbackLocation = eventArgs.Location;
            if (_FormsMap != null)
            {
                _FormsMap.OnUserLocationChanged(callbackLocation.Latitude, callbackLocation.Longitude);
            }
        }

        #region IInfoWindowAdapter implementation

        /// <summary>
        /// Returning null makes Google Maps draw its default window frame and ask GetInfoContents
        /// for what goes inside it.
        /// </summary>
        public View GetInfoWindow(Marker marker)
        {
            return null;
        }

        #endregion

        #region IOnMapReadyCallback implementation

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            _GoogleMap = map;
            _GoogleMap.InfoWindowClick += OnInfoWindowClick;
            _GoogleMap.SetOnMarkerClickListener(this);
            _GoogleMap.SetInfoWindowAdapter(this);
            // Hides the built-in zoom buttons and the map toolbar.
            _GoogleMap.UiSettings.ZoomControlsEnabled = false;
            _GoogleMap.UiSettings.MapToolbarEnabled = false;
            _GoogleMap.MyLocationChange += OnMyLocationChange;

            // The Forms element is told last, after all handlers are in place.
            _FormsMap.OnMapReady();
        }

        #endregion
    }
}
