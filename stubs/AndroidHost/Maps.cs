// Stand-in for PriroBex.Droid's LiveBusMapRenderer and CustomMapRenderer with their layers: a map gets OnMapReady when first shown
// and OnMapDispose once its page has left the app; each Redraw takes the layer's points as markers (bus stops once,
// buses each time; on the campus map only those of a chosen layer within the zoom), listed with their info-window
// text; tapping a marker taps its info window.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evdevan.Maps.Model.Geom;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Maps.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace PriroBex.Droid
{
    public static class Maps
    {
        sealed class Drawn
        {
            public List<LMPoint> Markers = new List<LMPoint>();
            public EventHandler Redraw;
        }

        static readonly Dictionary<Map, Drawn> Ready = new Dictionary<Map, Drawn>();

        // Shows the map's markers; true when the map has just got ready (the app then has work to do).
        public static bool Show(Map map, List<string> o)
        {
            var ready = !Ready.TryGetValue(map, out var drawn);
            if (ready)
            {
                Ready[map] = drawn = new Drawn();
                if (map is LiveBusMap busMap)
                {
                    drawn.Redraw = (s, e) =>
                    {
                        if (!drawn.Markers.OfType<LMPointViewModel>().Any())
                            drawn.Markers.AddRange(busMap.MainLayer.BusStops);
                        drawn.Markers.RemoveAll(p => p is LMLiveBusViewModel);
                        drawn.Markers.AddRange(busMap.MainLayer.Buses);
                    };
                    busMap.RedrawRequested += drawn.Redraw;
                    busMap.OnMapReady();
                }
                else if (map is CustomMap customMap)
                {
                    drawn.Redraw = (s, e) => drawn.Markers = customMap.MainLayer.Points.ToList<LMPoint>();
                    customMap.RedrawRequested += drawn.Redraw;
                    customMap.OnMapReady();
                }
            }
            var zoom = map.VisibleRegion == null ? 0 : Math.Log(360 / map.VisibleRegion.LongitudeDegrees, 2);
            var layers = (map as CustomMap)?.MainLayer.PointsVisibilityConfiguration;
            foreach (var point in drawn.Markers)
            {
                var info = point as LMPointViewModel;
                var bus = point as LMLiveBusViewModel;
                if (map is CustomMap && (zoom < info.ZoomLevel || info.Layers != null && layers != null && !info.Layers.Intersect(layers).Any()))
                    continue;
                var icon = bus != null ? (bus.IsTimingOut ? "ic_bus_pin" : "ic_bus_pin_active") : map is LiveBusMap ? "ic_bus" : info.Icon.ToString();
                var text = string.Format(CultureInfo.InvariantCulture, "marker {0}: {1} ({2:F5}, {3:F5})", icon, bus?.Direction ?? info.Title, point.Latitude, point.Longitude);
                // A building's info window shows its subtitle, else its description; one with neither opens none.
                var window = info == null || !info.IsBuilding ? "" : string.IsNullOrWhiteSpace(info.Subtitle) ? info.DescriptionWithNewlines : info.Subtitle;
                if (info != null && info.IsBuilding && window == "")
                    o.Add(text);
                else
                    Screen.Block(o, new Usable { Item = (Action)(() => Tap(map, point)) }, inner => inner.AddRange(new[] { text, window }.Where(t => t != "")));
            }
            return ready;
        }

        static void Tap(Map map, LMPoint point)
        {
            (map as LiveBusMap)?.OnPointInfoButtonTapped(point);
            (map as CustomMap)?.OnPointInfoButtonTapped((LMPointViewModel)point);
        }

        // The renderer of a map whose page is no longer in the app is disposed.
        public static void DisposeLeft()
        {
            foreach (var entry in Ready.ToList())
            {
                Element root = entry.Key;
                while (root.Parent != null)
                    root = root.Parent;
                if (root == Host.App)
                    continue;
                Ready.Remove(entry.Key);
                if (entry.Key is LiveBusMap busMap)
                {
                    busMap.RedrawRequested -= entry.Value.Redraw;
                    busMap.OnMapDispose();
                }
                else if (entry.Key is CustomMap customMap)
                {
                    customMap.RedrawRequested -= entry.Value.Redraw;
                    customMap.OnMapDispose();
                }
            }
        }
    }
}
