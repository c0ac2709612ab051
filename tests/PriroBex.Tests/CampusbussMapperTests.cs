/*
 * Checks how Mapper turns departures and line stops, read from JSON, into the campus bus model. It
 * covers delays added to planned times, the choice of estimated, scheduled or unknown time, HTML
 * tags removed from time texts, and deviations and footnotes merged into traffic information.
 */
using System.Collections.Generic;
using Evdevan.Campusbuss.Client;
using Evdevan.Campusbuss.Model;
using Evdevan.Ostgo.Model;
using Newtonsoft.Json;
using Xunit;

namespace PriroBex.Tests
{
    public class CampusbussMapperTests
    {
        /// <summary>
        /// Three departures: one full with a 4-minute deviation, one with an empty real-time list,
        /// and one with no time text and mode "timetable".
        /// </summary>
        const string DeparturesJson = @"[
          { ""JourneyDateTime"": ""2026-12-18T10:05:00"", ""LineNrReal"": 12, ""LineName"": ""Campus 12"", ""Towards"": ""Valla"",
            ""RouteLinkKey"": ""r1"", ""StopPointAliasFormatted"": ""B"", ""IsTimingPoint"": true,
            ""OgtTimeUntilDepOrArr"": ""<b>3</b> min"",
            ""RealTime"": { ""RealTimeInfo"": [ { ""DepTimeDeviation"": 4 } ] },
            ""Deviations"": [ { ""Summary"": ""Detour"", ""ShortText"": """", ""Details"": ""Road works"",
              ""DeviationScopes"": [ { ""FromDateTime"": ""2026-12-01T00:00:00"", ""ToDateTime"": ""2026-12-31T23:59:00"" } ] } ],
            ""FootNotes"": [ { ""Text"": ""No service on holidays"" } ] },
          { ""JourneyDateTime"": ""2026-12-18T10:20:00"", ""OgtTimeUntilDepOrArr"": ""18 min"", ""RealTime"": { ""RealTimeInfo"": [] } },
          { ""JourneyDateTime"": ""2026-12-18T10:35:00"", ""OgtTimeUntilDepOrArr"": """", ""OgtRealtimeMode"": ""timetable"" }
        ]";

        [Fact]
        public void DeparturesCarryDelayRealTimeModeTimesAndTrafficInformation()
        {
            var departures = Mapper.Map(JsonConvert.DeserializeObject<List<OstgoDeparture>>(DeparturesJson));

            var first = departures[0];
            Assert.Equal(4, first.EstimatedDepartureDelay);
            Assert.Equal("2026-12-18T10:05:00", first.PlannedDateTime);
            // Planned 10:05 plus the 4-minute deviation gives an estimated 10:09.
            Assert.Equal("2026-12-18T10:09:00", first.EstimatedDateTime);
            Assert.Equal(CBTimeInfoType.Estimated, first.TimeInfoType);
            // "<b>3</b> min" loses its tags and becomes "3 min".
            Assert.Equal("3 min", first.TimeUntilDepOrArr);
            Assert.Equal(12, first.BusLineId);
            Assert.Equal("Valla", first.LastStopOrDirection);
            // The deviation's summary comes first, then the footnote's text as its own entry.
            Assert.Equal(new[] { "Detour", "No service on holidays" }, first.TrafficInformation.ConvertAll(t => t.Summary));
            Assert.Equal("2026-12-31T23:59:00", first.TrafficInformation[0].Periods[0].ToDateTime);

            Assert.Equal(CBTimeInfoType.Scheduled, departures[1].TimeInfoType);
            Assert.Equal(0, departures[1].EstimatedDepartureDelay);
            // With no real-time entries, the delay is 0 and the estimated time equals the planned
            // 10:20.
            Assert.Equal("2026-12-18T10:20:00", departures[1].EstimatedDateTime);
            Assert.Equal(CBTimeInfoType.Scheduled, departures[2].TimeInfoType);
        }

        [Fact]
        public void RouteStopsTakeTheirPlaceAndRealTimeMode()
        {
            // The middle stop has no Place; the last has an empty time text and no real-time data.
            var stops = JsonConvert.DeserializeObject<List<OstgoLineStop>>(@"[
              { ""Place"": { ""Id"": 7, ""PlaceName"": ""Universitetet"", ""Ll"": [58.4, 15.57] }, ""DepDateTime"": ""2026-12-18T10:05:00"",
                ""OgtTimeUntilDeparture"": ""<span>now</span>"", ""RealTime"": [ { ""DepTimeDeviation"": -1 } ] },
              { ""DepDateTime"": ""2026-12-18T10:12:00"" },
              { ""Place"": { ""Id"": 8, ""PlaceName"": ""Resecentrum"" }, ""DepDateTime"": ""2026-12-18T10:20:00"", ""OgtTimeUntilDeparture"": """" }
            ]");

            var route = Mapper.Map(stops);

            // The stop without a Place is left out, so BusStops[1] below is Resecentrum.
            Assert.Equal(new[] { 7, 8 }, route.BusStops.ConvertAll(s => s.BusStopId));
            Assert.Equal("Universitetet", route.BusStops[0].BusStopName);
            // 10:05 with a deviation of -1 gives 10:04.
            Assert.Equal("2026-12-18T10:04:00", route.BusStops[0].EstimatedDateTime);
            Assert.Equal(CBTimeInfoType.Estimated, route.BusStops[0].TimeInfoType);
            Assert.Equal("now", route.BusStops[0].TimeUntilDeparture);
            // Resecentrum has neither real-time data nor a time text, so its time type is Unknown.
            Assert.Equal(CBTimeInfoType.Unknown, route.BusStops[1].TimeInfoType);
        }

        [Theory]
        [InlineData("forecast-16", CBTimeInfoType.Estimated)]
        [InlineData("schedule", CBTimeInfoType.Scheduled)]
        [InlineData("cancelled", CBTimeInfoType.Unknown)]
        public void RealtimeModeNamesMapToTimeInfoTypes(string mode, CBTimeInfoType expected)
        {
            // Only these three mode names are checked here.
            Assert.Equal(expected, Mapper.MapRealtimeMode(mode));
        }
    }
}
