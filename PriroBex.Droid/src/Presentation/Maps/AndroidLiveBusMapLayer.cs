/*
 * Keeps Google Map markers in step with a LiveBusMapLayer's buses and bus stops, remembering in
 * _MarkerPointDictionary which marker shows which point. Redraw draws the stops only while no stop
 * marker exists and refreshes the buses on every call; RedrawLiveBuses matches markers to buses by
 * PointId, moving, removing and adding markers. The marker-to-point lookup then serves the info
 * window: GetInfoContents inflates a layout by point type, and OnInfoWindowClick hands the tapped
 * point to the forms map. GetPoint and the redraw methods lock ReadWriteLock around the
 * dictionary; AddPoint takes no lock and is called from inside those locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Evdevan.Maps.Model.Geom;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Maps.ViewModel;

namespace PriroBex.Droid.Presentation.Maps
{
    /// <summary>
    /// Base map layer class that holds a collection of points
    /// for a single layer on a map
    /// </summary>
    public class AndroidLiveBusMapLayer
    {
        /// <summary>
        /// Gets or sets the forms map layer.
        /// </summary>
        /// <value>The forms map layer.</value>
        public LiveBusMapLayer MapLayer { get; set; }

        /// <summary>
        /// A C# lock is re-entrant on the same thread, so GetPoint and OnVisibleRegionChanged can
        /// take it again while a redraw method already holds it.
        /// </summary>
        public readonly object ReadWriteLock = new object();

        /// <summary>
        /// Keys are the Marker objects returned by map.AddMarker; values are the LMLiveBusViewModel
        /// or LMPointViewModel each shows, and the value's type is what tells bus markers from stop
        /// markers.
        /// </summary>
        protected readonly Dictionary<Marker, LMPoint> _MarkerPointDictionary;

        public AndroidLiveBusMapLayer(LiveBusMapLayer mapLayer)
            : base()
        {
            MapLayer = mapLayer;
            _MarkerPointDictionary = new Dictionary<Marker, LMPoint>();
        }

        public string Name
        {
            get
            {
                if (MapLayer == null)
                    return null;
                return MapLayer.Name;
            }
        }

        /// <summary>
        /// Without a layer a new empty list comes back on each call, so a redraw then removes every
        /// bus marker rather than failing.
        /// </summary>
        public List<LMLiveBusViewModel> LiveBusPoints
        {
            get
            {
                if (MapLayer == null)
                    return new List<LMLiveBusViewModel>();
                return MapLayer.Buses;
            }
        }

        public List<LMPointViewModel> BusStopPoints
        {
            get
            {
                if (MapLayer == null)
                    return new List<LMPointViewModel>();
                return MapLayer.BusStops;
            }
        }

        public LMPoint GetPoint(Marker marker)
        {
            lock (ReadWriteLock)
            {
                // A linear scan using marker.Equals instead of a key lookup; null comes back for a
                // marker this layer did not add or has already removed.
                foreach (var pair in _MarkerPointDictionary)
                {
                    if (marker.Equals(pair.Key))
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        public Marker AddPoint(GoogleMap map, LMPoint point)
        {
            var options = new MarkerOptions();
            options.SetPosition(new LatLng(point.Latitude, point.Longitude));

            // A bus gets its Direction as title and ic_bus_pin while IsTimingOut,
            // ic_bus_pin_active otherwise, anchored at the icon's centre (0.5, 0.5); a stop gets
            // its Title and ic_bus anchored at bottom centre (0.5, 1), so the pin's tip marks the
            // position. Any other LMPoint gets only a position.
            if (point is LMLiveBusViewModel)
            {
                var p = point as LMLiveBusViewModel;
                options.SetTitle(p.Direction);
                if (p.IsTimingOut)
                    options.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_bus_pin));
                else
                    options.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_bus_pin_active));
                options.Anchor(0.5f, 0.5f);
            }
            else if (point is LMPointViewModel)
            {
                var p = point as LMPointViewModel;
                options.SetTitle(p.Title);
                options.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_bus));
                options.Anchor(0.5f, 1);
            }

            var marker = map.AddMarker(options);
            // Registers the marker so GetPoint can find its point; the redraw methods call this
            // while holding ReadWriteLock.
            _MarkerPointDictionary.Add(marker, point);

            return marker;
        }

        public virtual void Redraw(GoogleMap googleMap)
        {
            // draw the bus stops only when none are on the map yet
            if (!_MarkerPointDictionary.Any(kv => kv.Value is LMPointViewModel))
            {
                // While the layer has no stops this runs on every Redraw; once a stop marker
                // exists, a changed stop list shows only through a direct call to RedrawBusStops.
                RedrawBusStops(googleMap);
            }

            RedrawLiveBuses(googleMap);
        }

        public virtual void RedrawLiveBuses(GoogleMap googleMap)
        {
            // The camera is read before taking the lock; these values only go to
            // OnVisibleRegionChanged.
            var latitude = googleMap.CameraPosition.Target.Latitude;
            var longitude = googleMap.CameraPosition.Target.Longitude;
            var zoomLevel = googleMap.CameraPosition.Zoom;

            lock (ReadWriteLock)
            {
                // get bus markers currently on the map
                var currentBusMarkers = _MarkerPointDictionary.Where(kv => kv.Value is LMLiveBusViewModel)
                    .ToDictionary(kv => kv.Key, kv => kv.Value as LMLiveBusViewModel);

                // grab live buses
                var liveBuses = LiveBusPoints;

                // Iterating the copy in currentBusMarkers, not _MarkerPointDictionary itself, is
                // what lets the loop remove and replace entries of that dictionary as it goes.
                foreach (var kv in currentBusMarkers)
                {
                    var marker = kv.Key;
                    var point = kv.Value;

                    // A kept marker only moves and takes the new view model; its title and icon
                    // stay as AddPoint set them, so a change of Direction or IsTimingOut shows
                    // only on a marker created later.
                    var bus = liveBuses.FirstOrDefault(p => p.PointId == point.PointId);
                    if (bus == null)
                    {
                        marker.Remove();
                        _MarkerPointDictionary.Remove(marker);
                    }
                    else
                    {
                        _MarkerPointDictionary[marker] = bus;
                        marker.Position = new LatLng(bus.Latitude, bus.Longitude);
                    }
                }

                //capture points that are not drawn on the map
                var currentMarkerPointIds = currentBusMarkers.Values.Select(p => p.PointId).ToList();
                // Example: markers show PointIds 1 and 2 and the layer now has 2 and 3; the loop
                // above removed 1 and moved 2, and here only 3 is added.
                foreach (var point in liveBuses.Where(p => !currentMarkerPointIds.Contains(p.PointId)).ToList())
                {
                    AddPoint(googleMap, point);
                }

                // Hands the camera target and zoom read before the lock to the virtual hook that
                // subclasses can override.
                OnVisibleRegionChanged(googleMap, latitude, longitude, zoomLevel);
            }
        }

        public virtual void RedrawBusStops(GoogleMap googleMap)
        {
            var latitude = googleMap.CameraPosition.Target.Latitude;
            var longitude = googleMap.CameraPosition.Target.Longitude;
            var zoomLevel = googleMap.CameraPosition.Zoom;
            lock (ReadWriteLock)
            {
                //currently displayed bus stop points on the map 
                var currentMarkerDictionary = _MarkerPointDictionary.Where(kv => kv.Value is LMPointViewModel)
                    .Select(b => b.Key).ToDictionary(b => b);

                // grab bus stop markers
                var busStops = BusStopPoints;

                // Remove the current bus stop points from the map
                foreach (var kv in currentMarkerDictionary)
                {
                    // Every stop marker is removed and re-created, not matched, so Marker
                    // references held from before, such as one with an open info window, no longer
                    // lead to a point through GetPoint.
                    var marker = kv.Key;
                    marker.Remove();
                    _MarkerPointDictionary.Remove(marker);
                }

                //now add the new bus stop points to the map
                foreach (var point in busStops)
                {
                    AddPoint(googleMap, point);
                }

                OnVisibleRegionChanged(googleMap, latitude, longitude, zoomLevel);
            }
        }

        /// <summary>
        /// Called when the visible region of the map changes.
        /// </summary>
        /// <param name="googleMap">Google map.</param>
        /// <param name="latitude">Latitude.</param>
        /// <param name="longitude">Longitude.</param>
        /// <param name="zoomLevel">Zoom level.</param>
        public virtual void OnVisibleRegionChanged(GoogleMap googleMap, double latitude, double longitude, double zoomLevel)
        {
            lock (ReadWriteLock)
            {
                foreach (var pair in _MarkerPointDictionary)
                {
                    var marker = pair.Key;
                    GetPoint(marker);
                }
            }
        }

        public View GetInfoContents(Marker marker)
        {
            var inflater = Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            if (inflater != null)
            {
                View view = null;

                // Null is returned both when no inflater is available and when the marker belongs
                // to no point of this layer.
                var point = GetPoint(marker);
                if (point == null)
                    return null;

                // Getting view from the layout file
                if (point is LMLiveBusViewModel)
                    view = inflater.Inflate(Resource.Layout.layout_bus_marker, null);
                else
                    view = inflater.Inflate(Resource.Layout.layout_bus_bus_stop_marker, null);

                // The text is the marker's Title from AddPoint (Direction for a bus, Title for a
                // stop); a layout without a title view keeps its own text.
                var title = view.FindViewById<Android.Widget.TextView>(Resource.Id.title);
                if (title != null)
                    title.Text = marker.Title;

                return view;
            }
            return null;
        }

        public void OnMarkerClick(Marker m, LiveBusMap formsMap, out bool stop)
        {
            // Marker clicks are never consumed here: stop is always false and nothing else
            // happens.
            stop = false;
        }

        public void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e,
                                           LiveBusMap formsMap, out bool stop)
        {
            stop = false;
            var point = GetPoint(e.Marker);

            // stop becomes true only when the marker belongs to this layer and its point has been
            // passed to the forms map.
            if (point != null)
            {
                formsMap.OnPointInfoButtonTapped(point);
                stop = true;
            }
        }
    }
}
