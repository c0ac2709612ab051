/*
 * Wraps the base client's departure and line-stop lookups for one configured bus line, times every
 * remote call, and corrects the results against a list of known stops. Each public method has a
 * synchronous and an async form, and the two share one parsing step. Departures are requested only
 * for the configured line number, then mapped and stamped with the queried stop id and, when the
 * stop is known, its stored name. Route lookups map line stops and copy stored fields from the
 * known stop with the same id. The combined methods fetch departures first, then one route for
 * each departure, in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Evdevan.Campusbuss.Model;
using Evdevan.Ostgo.Client;
using Evdevan.Ostgo.Model;

namespace Evdevan.Campusbuss.Client
{
    public abstract class CampusbussClient : OstgoClient, ICampusbussClient
    {
        /// <summary>
        /// Optional; when null, timings are still measured but not reported.
        /// </summary>
        public ICampusbussClientRequestTracker RequestTracker { get; set; }  
        /// <summary>
        /// When set, every method here that takes a when argument replaces it with this value,
        /// whatever the caller passed.
        /// </summary>
        public DateTime? FakeDate;
        private int _CampusbussLineNumber;
        /// <summary>
        /// May be null or empty, and then no stop is known: departures keep their mapped names and
        /// every route stop gets Unknown locality and campus.
        /// </summary>
        private List<CBBusStop> _KnownBusStops;

        public CampusbussClient(string ostgoFindUrlFormat, string ostgoGetLineStopsUrlFormat, string ostgoDeparturesUrlFormat, int campusbussLineNumber, List<CBBusStop> knownBusStops)
            : base(ostgoFindUrlFormat, ostgoGetLineStopsUrlFormat, ostgoDeparturesUrlFormat)
        {
            _CampusbussLineNumber = campusbussLineNumber;
            _KnownBusStops = knownBusStops;
        }

        /// <summary>
        /// Returns the first stop with a matching id, or null when none matches or the list is
        /// null; later duplicates are ignored.
        /// </summary>
        private CBBusStop KnownBusStopWithId(int busStopId)
        {
            if (_KnownBusStops != null)
            {
                return _KnownBusStops.Where((bs => bs.BusStopId == busStopId)).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Times the call and reports its name and elapsed milliseconds in finally, so a call that
        /// throws is reported too, and the exception still propagates unchanged.
        /// </summary>
        private T Exec<T>(string name, Func<T> function) 
        {
            var sw = Stopwatch.StartNew();

            try
            {
                return function();
            }
            finally
            {
                sw.Stop();
                if (RequestTracker != null)
                {
                    RequestTracker.DidCompleteRequest(name, sw.ElapsedMilliseconds);
                }
            }            
        }

        /// <summary>
        /// Awaits inside try, so the timing covers the whole asynchronous operation and not just
        /// the creation of its task.
        /// </summary>
        private async Task<T> ExecAsync<T>(string name, Func<Task<T>> function)
        {
            var sw = Stopwatch.StartNew();

            try
            {
                return await function();
            }
            finally
            {
                sw.Stop();
                if (RequestTracker != null)
                {
                    RequestTracker.DidCompleteRequest(name, sw.ElapsedMilliseconds);
                }
            }
        }

        #region GET DEPARTURES

        /// <summary>
        /// Errors from the base fetch propagate as thrown; only failures after it, in
        /// ParseDepartures, become CampusbussContractException.
        /// </summary>
        public List<CBDeparture> GetDeparturesFrom(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10)
        {
            if (FakeDate.HasValue)
            {
                when = FakeDate.Value;
            }

            var ostgoDepartures = Exec("OstgoGetDepartures", () =>
            {
                return OstgoGetDepartures(busStopId, new[] { _CampusbussLineNumber }, stopPlatformIds, when, limit);
            });

            return ParseDepartures(ostgoDepartures, busStopId);
        }

        public async Task<List<CBDeparture>> GetDeparturesFromAsync(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10)
        {
            if (FakeDate.HasValue)
            {
                when = FakeDate.Value;
            }

            var ostgoDepartures = await ExecAsync("OstgoGetDepartures", async () =>
            {
                return await OstgoGetDeparturesAsync(busStopId, new[] { _CampusbussLineNumber }, stopPlatformIds, when, limit);
            });

            return ParseDepartures(ostgoDepartures, busStopId);
        }

        /// <summary>
        /// Any exception while mapping or stamping is rethrown as CampusbussContractException with
        /// the original as inner exception. This includes the NullReferenceException raised when
        /// foreach meets a null mapped list.
        /// </summary>
        private List<CBDeparture> ParseDepartures(List<OstgoDeparture> ostgoDepartures, int busStopId)
        {
            try
            {
                var campusbussDepartures = Mapper.Map(ostgoDepartures);

                // Try to fix BusStopName
                var busStop = KnownBusStopWithId(busStopId);

                foreach (var departure in campusbussDepartures)
                {
                    // Every departure gets the queried id, replacing whatever the mapper set.
                    departure.BusStopId = busStopId;
                    if (busStop != null)
                    {
                        // Only a known stop changes the name; otherwise the mapped name stays.
                        departure.BusStopName = busStop.BusStopName;
                    }                                       
                }

                return campusbussDepartures;
            }
            catch (Exception ex)
            {
                throw new CampusbussContractException("Error parsing departures, error: " + ex.Message, ex);
            }
        }

        #endregion

        #region GET ROUTE

        public CBRoute GetRouteInformation(string routeId)
        {
            var ostgoLineStops = Exec("OstgoGetLineStops", () =>
            {
                return OstgoGetLineStops(routeId);
            });

            return ParseRouteInformation(ostgoLineStops);
        }

        public async Task<CBRoute> GetRouteInformationAsync(string routeId)
        {
            var ostgoLineStops = await ExecAsync("OstgoGetLineStops", async () =>
            {
                return await OstgoGetLineStopsAsync(routeId);
            });

            return ParseRouteInformation(ostgoLineStops);
        }

        /// <summary>
        /// A null route, or a route with null BusStops, is returned as mapped without correction;
        /// exceptions are wrapped as in ParseDepartures.
        /// </summary>
        private CBRoute ParseRouteInformation(List<OstgoLineStop> ostgoLineStops)
        {
            try
            {
                var route = Mapper.Map(ostgoLineStops);

                if (route != null && route.BusStops != null)
                {
                    foreach (var busStop in route.BusStops)
                    {
                        // Try to fix campus
                        var knownBusStop = KnownBusStopWithId(busStop.BusStopId);
                        // Example: a route stop whose id matches a known stop takes that stop's
                        // locality, campus, name, three start flags and both platform aliases,
                        // while its id and any other fields stay as mapped.
                        if (knownBusStop != null)
                        {
                            busStop.BusStopLocalityName = knownBusStop.BusStopLocalityName;
                            busStop.BusStopCampus = knownBusStop.BusStopCampus;
                            busStop.BusStopName = knownBusStop.BusStopName;
                            busStop.IsNorrkopingStart = knownBusStop.IsNorrkopingStart;
                            busStop.IsUsStart = knownBusStop.IsUsStart;
                            busStop.IsVallaStart = knownBusStop.IsVallaStart;
                            busStop.BusStopDepPlatformAlias = knownBusStop.BusStopDepPlatformAlias;
                            busStop.BusStopArrPlatformAlias = knownBusStop.BusStopArrPlatformAlias;
                        }
                        else
                        {
                            // Unmatched stops keep their mapped name, flags and aliases but are
                            // marked Unknown for locality and campus.
                            busStop.BusStopLocalityName = "Unknown";
                            busStop.BusStopCampus = "Unknown";                            
                        }
                    }
                }

                return route;
            }
            catch (Exception ex)
            {
                throw new CampusbussContractException("Error parsing departures, error: " + ex.Message, ex);
            }
        }
        #endregion

        #region GET DEPS + ROUTE

        /// <summary>
        /// The default limit here is 4, against 10 for plain departures. With 4 departures this
        /// makes 1 + 4 remote calls, each reported to the tracker, and departures that share a
        /// RouteId fetch that route again.
        /// </summary>
        public List<CBRoute> GetRouteInformationForDeparturesFrom(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 4)
        {
            if (FakeDate.HasValue)
            {
                when = FakeDate.Value;
            }

            var departures = GetDeparturesFrom(busStopId, stopPlatformIds, when, limit);
            var routeInfoList = new List<CBRoute>();

            foreach (var departure in departures)
            {
                // Results keep departure order, and a failing route lookup ends the whole method
                // without a partial list.
                var routeInfo = GetRouteInformation(departure.RouteId);                
                routeInfoList.Add(routeInfo);
            }

            return routeInfoList;
        }

        public async Task<List<CBRoute>> GetRouteInformationForDeparturesFromAsync(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 4)
        {
            if (FakeDate.HasValue)
            {
                when = FakeDate.Value;
            }

            var departures = await GetDeparturesFromAsync(busStopId, stopPlatformIds, when, limit);            
            var routeInfoList = new List<CBRoute>();

            foreach (var departure in departures)
            {
                // Each route is awaited before the next starts, so the requests run one after
                // another.
                var routeInfo = await GetRouteInformationAsync(departure.RouteId);
                routeInfoList.Add(routeInfo);
            }

            return routeInfoList;
        }
        #endregion
    }

    /// <summary>
    /// Receives the operation name and elapsed milliseconds after each timed call, whether the call
    /// returned or threw.
    /// </summary>
    public interface ICampusbussClientRequestTracker
    {
        void DidCompleteRequest(string name, long timeElapsedMs);
    }

    /// <summary>
    /// Defaults declared here apply to calls made through the interface, and the class repeats the
    /// same values.
    /// </summary>
    public interface ICampusbussClient
    {
        List<CBDeparture> GetDeparturesFrom(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10);
        Task<List<CBDeparture>> GetDeparturesFromAsync(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10);
        CBRoute GetRouteInformation(string routeId);
        Task<CBRoute> GetRouteInformationAsync(string routeId);
        List<CBRoute> GetRouteInformationForDeparturesFrom(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 4);
        Task<List<CBRoute>> GetRouteInformationForDeparturesFromAsync(int busStopId, string[] stopPlatformIds = null, DateTime? when = null, int limit = 4);
    }
}
