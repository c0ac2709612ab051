/*
 * Publishes map points as lists of LMPointViewModel, converted from the point data in the config
 * service's geo data. Callers can read the current list with GetPointsAsync. Callers can also
 * subscribe to PointsDataUpdated, which the constructor links to ConfigService.GeoDataUpdated, so
 * that each update is converted and passed on.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Evdevan.Maps.Model.Geom;
using Evdevan.Maps.Model.GeoJSON;
using PriroBex.Maps.ViewModel;
using PriroBex.Core.Util;
using PriroBex.Core.Model;

namespace PriroBex.Core.Service
{
    public class SimpleMapService
    {
        public event EventHandler<EventData<List<LMPointViewModel>>> PointsDataUpdated;

        public SimpleMapService()
        {
            // Subscribes once per instance, so every SimpleMapService created re-publishes geo
            // data updates to its own listeners.
            ServiceFactory.Instance.ConfigService.GeoDataUpdated += OnGeoDataUpdated;             
        }

        public async Task<List<LMPointViewModel>> GetPointsAsync()
        {
			var geoJData = ServiceFactory.Instance.ConfigService.GetGeoData().PointData;
			var viewModel = new LMViewModelConverter().ConvertObject(geoJData);
            // Keeps only elements that are LMPointViewModel and drops any other view model kinds
            // the converter returns.
            return viewModel.Where(geom => geom is LMPointViewModel).Select(geom => geom as LMPointViewModel).ToList();
        }

        private void OnGeoDataUpdated(object sender, EventData<GeoData> eventArgs)
        {
			var geoJData = eventArgs.Data.PointData;
			var viewModel = new LMViewModelConverter().ConvertObject(geoJData);
            var points = viewModel.Where(geom => geom is LMPointViewModel).Select(geom => geom as LMPointViewModel).ToList();
            // Raises the event only when a handler is attached; otherwise the converted points are
            // simply discarded.
            if (PointsDataUpdated != null)
            {
                PointsDataUpdated(this, new EventData<List<LMPointViewModel>>(points));
            }
        }
    }
}
