using Evdevan.Ostgo.Model;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Evdevan.Ostgo.Client
{
    public interface IOstgoClient
    {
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
        List<OstgoJourneyOffering> OstgoFind(DateTime when, int fromPlaceId, int toPlaceId, bool direct = false, int? line = null);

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
        Task<List<OstgoJourneyOffering>> OstgoFindAsync(DateTime when, int fromPlaceId, int toPlaceId, bool direct = false, int? line = null);

        /// <summary>
        /// Returns all stations for a single transport route.
        /// </summary>
        /// <param name="routeLinkKey">RouteLinkKey from your OstgoJourneyOffering instance for your route stop request.</param>
        List<OstgoLineStop> OstgoGetLineStops(string routeLinkKey);

        Task<List<OstgoLineStop>> OstgoGetLineStopsAsync(string routeLinkKey);

        /// <summary>
        /// Returns the next departures from a place.
        /// </summary>
        /// <param name="placeId">PlaceID of the departure location.</param>
        /// <param name="lines">Optional filter for specific lines.</param>
        /// <param name="stopPlatformIds">Optional filter for specific stop platforms.</param>
        /// <param name="when">Optional time of the request.</param>
        /// <param name="limit">Maximum number of departures returned.</param>
        /// <returns>List of OstgoDeparture for your request.</returns>
        List<OstgoDeparture> OstgoGetDepartures(int placeId, int[] lines = null, string[] stopPlatformIds = null,
            DateTime? when = null, int limit = 10);

        Task<List<OstgoDeparture>> OstgoGetDeparturesAsync(int placeId, int[] lines = null,
            string[] stopPlatformIds = null, DateTime? when = null, int limit = 10);
    }
}
