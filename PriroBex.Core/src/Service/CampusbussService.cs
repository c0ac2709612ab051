using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Gateway;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Campusbuss;
using PriroBex.Core.Util;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

namespace PriroBex.Core.Service
{
    public class CampusbussService
    {
        CampusbussConfig _CampusbussConfig;

        /// <summary>
        /// The last bus stop from location, which may or may not have been selected. Cached so that we don't ask user for
        /// location all the time.
        /// </summary>
        CampusbussStop _LastSelectedBusStop;
        DateTime _LastSelectedBusStopDT;

        /// <summary>
        /// The last bus stop provided with the help of location data, this may or may not have been selected.
        /// </summary>
        CampusbussStop _LastBusStopFromLocation;
        DateTime _LastBusStopFromLocationDT;

        public const double CampusbussCacheDelaySeconds = 30.0;

        int _LatestBusStopId = -1;
        DateTime? _LatestCampusbussFetch;
        List<CampusbussDeparture> _CachedDeparturesForHomePage;

        public void CleanOnLogout ()
        {
            _CampusbussConfig = null;
            _LastSelectedBusStop = null;
            _LastSelectedBusStopDT = new DateTime ();
            _LastBusStopFromLocation = null;
            _LastBusStopFromLocationDT = new DateTime ();
        }

        /// <summary>
        /// Gets the campusbuss config.
        /// This will return null if the config is outdated and could not be fetched from network.
        /// </summary>
        /// <returns>The campusbuss config.</returns>
        public CampusbussConfig GetCampusbussConfig ()
        {
            var config = ServiceFactory.Instance.ConfigService.GetCampusbussConfig ();
            _CampusbussConfig = config;
            return config;
        }

        /// <summary>
        /// Gets the departures for the specified <see cref="stop"/>.
        /// </summary>
        /// <returns>The departures async.</returns>
        /// <param name="stop">Stop.</param>
        /// <param name="more">If set to <c>true</c>, fetch more upcoming departures and not just the departures for the next few busses.</param>
        public async Task<List<CampusbussDeparture>> GetDeparturesAsync (CampusbussStop stop, bool more = false)
        {
            return await GetDeparturesInternalAsync (stop, -10.0, ((more) ? 10 : 3));
        }

        /// <summary>
        /// Gets the departures for the home page, using the last selected bus stop or a bus stop based on location.
        /// </summary>
        /// <returns>The departures and whether the location lookup should be retried later.</returns>
        /// <param name="isRetry">If set to <c>true</c>, a longer location timeout is used.</param>
        public async Task<GetDeparturesResult> GetDeparturesForHomePageAsync (bool isRetry = false)
        {
            var shouldRetryLater = false;
            CampusbussStop busStop = null;
            var config = _CampusbussConfig;
            if (config == null) {
                config = await ServiceFactory.Instance.ConfigService.GetCampusbussConfigAsync ();
                _CampusbussConfig = config;
            }

            var now = DateTime.Now;
            var selectedBusStop = LastSelectedBusStop;
            if (ServiceFactory.Instance.UserPreferencesService.CampusbussUseLocationInformation () && (selectedBusStop == null || !LastSelectedBusStopExists || (now - LastSelectedBusStopDT).TotalMinutes > 5.0)) {
                var result = await FindClosestBusStopBasedSelectedBusStopAndOnLocationAsync (selectedBusStop, isRetry);
                selectedBusStop = result.Item1;
                shouldRetryLater = !result.Item2;
            }

            // We use a cache in memory to reduce the numer of update from "Nu" to "26s" to "25s" when we regular update the HP.
            if (selectedBusStop != null) {

                int busStopId = selectedBusStop.BusStopId;
                busStop = config?.BusStopWithId (busStopId);

                if (_LatestCampusbussFetch.HasValue && busStopId == _LatestBusStopId) {
                    if ((now - _LatestCampusbussFetch.Value).TotalSeconds <= CampusbussService.CampusbussCacheDelaySeconds) {
                        return new GetDeparturesResult (_CachedDeparturesForHomePage, false);
                    }
                }
            }
            var departures = await GetDeparturesInternalAsync (busStop, -1.0, 3);
            if (selectedBusStop != null && departures != null && departures.Count > 0) {
                _LatestBusStopId = selectedBusStop.BusStopId;
                _CachedDeparturesForHomePage = departures;
                _LatestCampusbussFetch = DateTime.Now;
            }

            return new GetDeparturesResult (departures, shouldRetryLater);
        }

        async Task<List<CampusbussDeparture>> GetDeparturesInternalAsync (CampusbussStop stop, double delay, int limit)
        {
            if (stop == null || string.IsNullOrEmpty (stop.BusStopDepPlatformAlias)) {
                return null;
            }

            var departures = await GatewayFactory.Instance.CreateCampusbussGateway ().GetDeparturesAsync (stop.BusStopId, stop.BusStopDepPlatformAlias, ServiceFactory.Instance.SettingsService.CurrentDateTime.AddMinutes (delay), limit);
            if (departures == null) {
                return null;
            }

            return departures.Select (departure => departure.ToCampusbussDeparture ()).ToList ();
        }

        /// <summary>
        /// Gets the route geo information by fetching the network and refresh cache.
        /// </summary>
        /// <returns>The route geo information.</returns>
        /// <param name="routeId">Route identifier.</param>
        public async Task<RouteInformation> GetRouteInformationAsync (string routeId)
        {
            if (routeId == null || string.IsNullOrEmpty (routeId)) {
                return null;
            }

            var route = await GatewayFactory.Instance.CreateCampusbussGateway ().GetRouteInformationAsync (routeId);
            return route?.ToRouteInformation ();
        }

        /// <summary>
        /// Determines the campusbuss stop for the users position, based on all campusbuss stops.
        /// </summary>
        /// <returns>The campusbuss stop for position.</returns>
        /// <param name="position">Position.</param>
        public CampusbussStop CampusbussStopForPosition (Position position)
        {
            if (_CampusbussConfig == null) {
                _CampusbussConfig = ServiceFactory.Instance.ConfigService.GetCampusbussConfig ();
            }

            var config = _CampusbussConfig;
            CampusbussStop campusbussStop = null;

            var area = Area.AreaFromCoordinates (position.Latitude, position.Longitude, position.Accuracy);
            switch (area) {
            case CampusbussAreas.US:
                campusbussStop = config.BusStops.Where (bs => bs.IsUsStart).FirstOrDefault ();
                break;
            case CampusbussAreas.VTI:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("vti")).FirstOrDefault ();
                break;
            case CampusbussAreas.Vallfarten:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("vallfarten")).FirstOrDefault ();
                break;
            case CampusbussAreas.Universitet:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("universitet")).FirstOrDefault ();
                break;
            case CampusbussAreas.Mjardevi:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("mjärdevi")).FirstOrDefault ();
                break;
            case CampusbussAreas.Linkoping:
            case CampusbussAreas.Valla:
                campusbussStop = config.BusStops.Where (bs => bs.IsVallaStart).FirstOrDefault ();
                break;
            case CampusbussAreas.NorrkopingVasterTull:
                campusbussStop = config.BusStops.Where (bs => bs.IsNorrkopingStart).FirstOrDefault ();
                break;
            case CampusbussAreas.NorrkopingSoderTull:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("söder tull")).FirstOrDefault ();
                if (campusbussStop == null) {
                    campusbussStop = config.BusStops.Where (bs => bs.IsNorrkopingStart).FirstOrDefault ();
                }
                break;
            case CampusbussAreas.NorrkopingHultet:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("hultet")).FirstOrDefault ();
                if (campusbussStop == null) {
                    campusbussStop = config.BusStops.Where (bs => bs.IsNorrkopingStart).FirstOrDefault ();
                }
                break;
            case CampusbussAreas.NorrkopingSkalvsGard:
                campusbussStop = config.BusStops.Where (bs => bs.BusStopName.ToLowerInvariant ().Contains ("skälvs gård")).FirstOrDefault ();
                if (campusbussStop == null) {
                    campusbussStop = config.BusStops.Where (bs => bs.IsNorrkopingStart).FirstOrDefault ();
                }
                break;
            case CampusbussAreas.Unknown:
                break;
            }
            if (campusbussStop == null && area != CampusbussAreas.Unknown) {
                campusbussStop = config.BusStops.Where (bs => bs.IsVallaStart).FirstOrDefault ();
            }

            return campusbussStop;
        }

        // The offical bus stop alogrithm (not location based).

        public bool LastSelectedBusStopExists => _LastSelectedBusStop != null;

        public DateTime LastSelectedBusStopDT => _LastSelectedBusStopDT;

        /// <summary>
        /// Returns the last selected bus stop (based on user interaction). If no "last selected bus stop" is available it returns null.
        /// </summary>
        /// <value>The last selected bus stop.</value>
        public CampusbussStop LastSelectedBusStop {
            get {
                if (_LastSelectedBusStop != null) {
                    return _LastSelectedBusStop;
                }

                var selectedBusStopId = ServiceFactory.Instance.UserPreferencesService.CampusbussLastSelectedBusStopId ();
                if (selectedBusStopId != null) {
                    return _CampusbussConfig?.BusStopWithId (selectedBusStopId.Value);
                }

                return null;
            }
            set {
                _LastSelectedBusStop = value;
                _LastSelectedBusStopDT = DateTime.Now;
                if (value != null) {
                    ServiceFactory.Instance.UserPreferencesService.SetCampusbussLastSelectedBusStopId (value.BusStopId);
                    ServiceFactory.Instance.UserPreferencesService.CommitAsync ().Forget();
                }
            }
        }

        /// <summary>
        /// Returns an bus stop based on the users location (if setting is set).
        /// </summary>
        /// <returns>The bus stop based on location.</returns>
        /// <param name="timeout">Timeout</param>
        private async Task<CampusbussStop> GetBusStopBasedOnLocationAsync (int timeout = 4000)
        {
            if (_CampusbussConfig == null || _CampusbussConfig.BusStops == null) {
                return null;
            }

            var isPreciseLocationEnabled = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled ();
            var accuracy = isPreciseLocationEnabled ? 100 : 1000;
            var locator = Plugin.Geolocator.CrossGeolocator.Current;
            locator.DesiredAccuracy = accuracy;

            var sw = Stopwatch.StartNew ();
            Position position = null;
            try {
                position = await locator.GetPositionAsync (timeout);
                sw.Stop ();
                ReportUtil.ReportLocationUsage ("Campusbuss", true, sw.ElapsedMilliseconds, timeout);
            }
            catch (Exception ex) {
                ReportUtil.ReportLocationUsage ("Campusbuss", false, sw.ElapsedMilliseconds, timeout);
                throw ex;
            }

            ServiceFactory.Instance.LogService.DLog ($"Position lat/lon={0d.ToString (CultureInfo.InvariantCulture)},{0d.ToString (CultureInfo.InvariantCulture)} acc={position.Accuracy} took {sw.ElapsedMilliseconds}ms", LogTag.GENERAL);

            var closestBusStop = ServiceFactory.Instance.CampusbussService.CampusbussStopForPosition (position);
            if (closestBusStop != null) {
                ServiceFactory.Instance.LogService.DLog ($"Would select bus stop {closestBusStop?.BusStopName}", LogTag.GENERAL);
            }

            return closestBusStop;
        }

        /// <summary>
        /// Returns an bus stop based on the users location (if setting is set).
        /// This methos uses a cached bus stop from memory if it was retrived recently. This "pre" bus stop is then compared
        /// to the users known bus stop selections.
        /// </summary>
        /// <returns>The closest bus stop.</returns>
        public async Task<CampusbussStop> FindClosestBusStopBasedSelectedBusStopAndOnLocationAsync (IBusStopProviderViewModel busStopProviderVM, Action<CampusbussStop> didSelectBusStopFromLocation)
        {
            var selectedBusStop = busStopProviderVM.SelectedBusStop;
            var result = await FindClosestBusStopBasedSelectedBusStopAndOnLocationInternalAsync (() => busStopProviderVM.SelectedBusStop, () => LastSelectedBusStop, () => {
                return (selectedBusStop != null) ? Device.OnPlatform<int> (2500, 4000, 4000) : Device.OnPlatform<int> (5000, 8000, 8000);
            }, didSelectBusStopFromLocation, -1.0);
            return result.Item1;
        }

        /// <summary>
        /// Returns an bus stop based on the users location (if setting is set).
        /// This methos uses a cached bus stop from memory if it was retrived recently. This "pre" bus stop is then compared
        /// to the users known bus stop selections.
        /// </summary>
        /// <returns>The closest bus stop.</returns>
        public async Task<Tuple<CampusbussStop, bool>> FindClosestBusStopBasedSelectedBusStopAndOnLocationAsync (CampusbussStop lastSelectedBusStop, bool isRetry)
        {
            return await FindClosestBusStopBasedSelectedBusStopAndOnLocationInternalAsync (() => lastSelectedBusStop, () => lastSelectedBusStop, () => {
                var timeout = (lastSelectedBusStop != null) ? Device.OnPlatform<int> (2500, 4000, 4000) : Device.OnPlatform<int> (3500, 5000, 5000);
                if (isRetry) {
                    timeout = 3 * timeout;
                }
                return timeout;
            }, null, CampusbussCacheDelaySeconds);
        }

        public async Task<Tuple<CampusbussStop, bool>> FindClosestBusStopBasedSelectedBusStopAndOnLocationInternalAsync (Func<CampusbussStop> getSelectedBusStop, Func<CampusbussStop> getLastSelectedBusStop, Func<int> getTimeout, Action<CampusbussStop> didSelectBusStopFromLocation,
                                                                                                                         double cacheDelaySeconds)
        {
            var didSucceed = true;

            var selectedBusStop = getSelectedBusStop ();
            var isCrudeLocationEnabled = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled ();
            var isPreciseLocationEnabled = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled ();
            var now = DateTime.Now;
            CampusbussStop busStopFromLocation = null;
            if (isCrudeLocationEnabled || isPreciseLocationEnabled) {
                if (_LastBusStopFromLocation != null && (now - _LastBusStopFromLocationDT).TotalSeconds < cacheDelaySeconds) {
                    busStopFromLocation = _LastBusStopFromLocation;
                } else {
                    try {
                        var timeout = getTimeout ();
                        ServiceFactory.Instance.LogService.DLog ($"Trying to find closest bus stop, timeout={timeout}ms", LogTag.GENERAL);
                        busStopFromLocation = await GetBusStopBasedOnLocationAsync (timeout);
                        if (busStopFromLocation != null) {
                            _LastBusStopFromLocation = busStopFromLocation;
                            _LastBusStopFromLocationDT = DateTime.Now;
                        }
                    }
                    catch (TaskCanceledException) {
                        ServiceFactory.Instance.LogService.WLog ("Failed to find closest bus stop base on position: Timeout", LogTag.GENERAL);
                        didSucceed = false;
                    }
                    catch (Exception ex) {
                        ServiceFactory.Instance.LogService.WLog ("Failed to find closest bus stop base on position: " + ex.Message, ex, LogTag.GENERAL);
                        didSucceed = false;
                    }
                }
            }

            // We used a cached value if we don't have any new failed with the update.
            var totalMinutesNewBusStop = (_LastBusStopFromLocation == null) ? double.MaxValue : (now - _LastBusStopFromLocationDT).TotalMinutes;
            if (busStopFromLocation == null && _LastBusStopFromLocation != null && totalMinutesNewBusStop < 15.0) {
                busStopFromLocation = _LastBusStopFromLocation;
            }

            if (busStopFromLocation != null) {

                // We believe it's better to use cached bus stop from preferences, later when it's saved.
                var lastBusStop = getLastSelectedBusStop ();
                var totalMinutesLastSelectedBusStop = (_LastSelectedBusStop == null) ? double.MaxValue : (now - _LastSelectedBusStopDT).TotalMinutes;
                var isLastBusStopOutOfDate = _LastSelectedBusStop == null || (totalMinutesLastSelectedBusStop > 5.0 && totalMinutesLastSelectedBusStop > totalMinutesNewBusStop) || totalMinutesLastSelectedBusStop > 15.0;
                if (lastBusStop == null || !lastBusStop.BusStopCampus.Equals (busStopFromLocation.BusStopCampus) && isLastBusStopOutOfDate) {
                    selectedBusStop = busStopFromLocation;
                    didSelectBusStopFromLocation?.Invoke (busStopFromLocation);
                }
            }

            return Tuple.Create (selectedBusStop, didSucceed);
        }
    }
}
