/*
 * A map of LMPoint items with one layer that holds live bus and bus stop view models.
 */
using System.Collections.Generic;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using PriroBex.Maps.ViewModel;
using Evdevan.Maps.Model.Geom;
using Xamarin.Forms.Maps;
namespace PriroBex.Core.Presentation.Maps
{
    public class LiveBusMap : MapBase<LMPoint>
    {

        public const string MainLayerId = "MainLayerId";
        public const string MainLayerName = "MainLayer";

        public LiveBusMapLayer MainLayer { get; set; }

        public LiveBusMap (MapSpan region): base(region)
        {
            // Both constructors create the same layer, so MainLayer is never null after
            // construction.
            MainLayer = new LiveBusMapLayer(MainLayerId,MainLayerName);  
        }
        public LiveBusMap():base()
        {
            MainLayer = new LiveBusMapLayer (MainLayerId, MainLayerName);  
        }
    }
    /// <summary>
    /// A named layer whose Id and Name are fixed at construction; the two lists start empty and can
    /// be changed or replaced.
    /// </summary>
    public class LiveBusMapLayer {
        public readonly string Name;
        public readonly string Id;
        public List<LMLiveBusViewModel> Buses { get; set; }
        public List<LMPointViewModel> BusStops { get; set; }
        public LiveBusMapLayer(string id, string name){
            Id=id;
            Name=name;
            Buses = new List<LMLiveBusViewModel>();
            BusStops = new List<LMPointViewModel> ();
        }
    }
}
