using Evdevan.Ostgo.Model;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
namespace Evdevan.Ostgo.Client
{
    public abstract class OstgoClient : IOstgoClient
    {
        private string OstgoFindUrlFormat;
        private string OstgoGetLineStopsUrlFormat;
        private string OstgoDeparturesUrlFormat;
        private const int LIMIT_FACTOR = 3;
        private const int LIMIT_ADDITIONS = 10;

        protected abstract T GetJsonData<T>(string url);

        protected abstract Task<T> GetJsonDataAsync<T>(string url);

        public OstgoClient(string ostgoFindUrlFormat, string ostgoGetLineStopsUrlFormat, string ostgoDeparturesUrlFormat)
        {
            OstgoFindUrlFormat = ostgoFindUrlFormat;
            OstgoGetLineStopsUrlFormat = ostgoGetLineStopsUrlFormat;
            OstgoDeparturesUrlFormat = ostgoDeparturesUrlFormat;
        }

        /// <summary>
        /// Finds journey offerings between two places at the given time.
        /// Optionally only direct journeys or journeys starting with a specific line are returned.
        /// </summary>
        /// <param name="when">DateTime for your request.</param>
        /// <param name="fromPlaceId">PlaceID from your start location.</param>
        /// <param name="toPlaceId">PlaceID from your destination location.</param>
        /// <param name="direct">Show only direct travelling.</param>
        /// <param name="line">Filter for a specific line.</param>
        /// <returns>List of OstgoJourneyOffering for your request.</returns>
        public List<OstgoJourneyOffering> OstgoFind(DateTime when, int fromPlaceId, int toPlaceId, bool direct = false, int? line = null)
        {
            var url = string.Format(OstgoFindUrlFormat, ToString(when, "yyyy'-'MM'-'dd"), ToString(when, "HH"), ToString(when, "mm"), fromPlaceId, toPlaceId);
            var result = GetJsonData<List<OstgoJourneyOffering>>(url);
            if (direct || line.HasValue)
            {
                result = result.Where(o => (!direct || o.Routelinks.Count == 1) && (!line.HasValue || o.Routelinks.First().Line.LineNrReal == line.Value)).ToList();
            }
            return result;
        }

        /// <summary>
        /// Finds journey offerings between two places at the given time.
        /// Optionally only direct journeys or journeys starting with a specific line are returned.
        /// </summary>
        /// <param name="when">DateTime for your request.</param>
        /// <param name="fromPlaceId">PlaceID from your start location.</param>
        /// <param name="toPlaceId">PlaceID from your destination location.</param>
        /// <param name="direct">Show only direct travelling.</param>
        /// <param name="line">Filter for a specific line.</param>
        /// <returns>List of OstgoJourneyOffering for your request.</returns>
        public async Task<List<OstgoJourneyOffering>> OstgoFindAsync(DateTime when, int fromPlaceId, int toPlaceId,
            bool direct = false, int? line = null)
        {
            var url = string.Format(OstgoFindUrlFormat, ToString(when, "yyyy'-'MM'-'dd"), ToString(when, "HH"), ToString(when, "mm"), fromPlaceId, toPlaceId);
            var data = await GetJsonDataAsync<List<OstgoJourneyOffering>>(url);
            if (direct || line.HasValue)
            {
                data = data.Where(o => (!direct || o.Routelinks.Count == 1) && (!line.HasValue || o.Routelinks.First().Line.LineNrReal == line.Value)).ToList();
            }
            return data;

        }

        public List<OstgoLineStop> OstgoGetLineStops(string routeLinkKey)
        {
            var url = string.Format(OstgoGetLineStopsUrlFormat, routeLinkKey);
            return GetJsonData<List<OstgoLineStop>>(url);
        }

        public async Task<List<OstgoLineStop>> OstgoGetLineStopsAsync(string routeLinkKey)
        {
            var url = string.Format(OstgoGetLineStopsUrlFormat, routeLinkKey);
            return await GetJsonDataAsync<List<OstgoLineStop>>(url);

        }

        public List<OstgoDeparture> OstgoGetDepartures(int placeId, int[] lines = null, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10)
        {
            //because OSTGO ignores our limit when selecting fewer lines, we (force) select more departures 
            //to have at least our wanted limit at the end
            var limitInput = limit * LIMIT_FACTOR;
            IEnumerable<OstgoDeparture> departures = null;
            do
            {
                limitInput += LIMIT_ADDITIONS;

                var url = string.Format(OstgoDeparturesUrlFormat, placeId.ToString(CultureInfo.InvariantCulture), when.HasValue ? ToString(when.Value, "yyyy'-'MM'-'dd'+'HH'%3A'mm") : "",
                    limitInput.ToString(CultureInfo.InvariantCulture), lines != null ? string.Join(",", lines) : "",
                    stopPlatformIds != null ? string.Join(",", stopPlatformIds) : "");
                var data = GetJsonData<OstgoDepartures>(url);
                if (data != null && data.groups.Count != 0)
                {
                    //filter out all departures without a line (because they would screw up our limit counting)
                    departures = data.groups.SelectMany(x => x.Where(y => y.Line != null)).Select(x => x.Line);
                }
                //in case of few departures attempt a request with a higher limit,
                //but stop once the requested limit would reach 100
            } while (limitInput + LIMIT_ADDITIONS < 100 && departures != null && departures.Count() > 0 && departures.Count() < limit);
            if (departures != null)
            {
                return departures.Take(limit).ToList();
            }
            return null;
        }

        public async Task<List<OstgoDeparture>> OstgoGetDeparturesAsync(int placeId, int[] lines = null, string[] stopPlatformIds = null, DateTime? when = null, int limit = 10)
        {
            //because OSTGO ignores our limit when selecting fewer lines, we (force) select more departures 
            //to have at least our wanted limit at the end
            var biggerLimit = limit * LIMIT_FACTOR;
            IEnumerable<OstgoDeparture> allDepartures = null;
            do
            {
                biggerLimit += LIMIT_ADDITIONS;
                var url = string.Format(OstgoDeparturesUrlFormat, placeId.ToString(CultureInfo.InvariantCulture), when.HasValue ? ToString(when.Value, "yyyy'-'MM'-'dd'+'HH'%3A'mm") : "",
                    biggerLimit.ToString(CultureInfo.InvariantCulture), lines != null ? string.Join(",", lines) : "",
                    stopPlatformIds != null ? string.Join(",", stopPlatformIds) : "");
                var data = await GetJsonDataAsync<OstgoDepartures>(url);
                if (data != null && data.groups.Count != 0)
                    allDepartures = data.groups.SelectMany(x => x.Where(y => y.Line != null)).Select(x => x.Line);
            } while (biggerLimit + LIMIT_ADDITIONS < 100 && allDepartures != null && allDepartures.Count() > 0 && allDepartures.Count() < limit);

            if (allDepartures != null)
            {
                return allDepartures.Take(limit).ToList();
            }
            return null;
        }

        private string ToString(DateTime dateTime, string format)
        {
            return dateTime.ToString(format, CultureInfo.InvariantCulture);
        }

    }
}
