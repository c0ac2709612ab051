/*
 * Converts Ostgo transit API models into Campusbuss client models: departure lists, routes made of
 * bus stops, and traffic information built from deviations and footnotes. Each collection mapper
 * walks its input and hands every element to the matching single-item Map overload. Departures and
 * route stops both take a delay in minutes from the first real-time info entry. They use it to
 * compute an estimated time unless the source already supplies a deviated time string. Time
 * strings are parsed and written with one fixed invariant-culture pattern, so text that does not
 * match it throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Evdevan.Campusbuss.Model;
using Evdevan.Ostgo.Model;

namespace Evdevan.Campusbuss.Client
{
    public class Mapper
    {
        /// <summary>
        /// Literal separators make the format independent of culture: date, a literal T, then
        /// hours, minutes and seconds, with no fractional seconds or offset.
        /// </summary>
        private const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";

        #region DEPARTURES

        /// <summary>
        /// A null input gives an empty list rather than null; a null element becomes a null entry,
        /// because the single-departure overload returns null for it.
        /// </summary>
        public static List<CBDeparture> Map(List<OstgoDeparture> ostgoDepartures)
        {
            var campusbussDepartures = new List<CBDeparture>();
            if (ostgoDepartures != null)
            {
                foreach (var ostgoDeparture in ostgoDepartures)
                {
                    campusbussDepartures.Add(Map(ostgoDeparture));
                }
            }
            return campusbussDepartures;
        }

        public static CBDeparture Map(OstgoDeparture ostgoDeparture)
        {
            if (ostgoDeparture == null)
            {
                return null;
            }

            // Computed once up front because the same delay feeds both the estimated time and
            // EstimatedDepartureDelay.
            var estimatedDepartureDelay = MapDepartureDelay(ostgoDeparture.RealTime);

            // EstimatedDateTime copies a deviated time string as is; otherwise it is the planned
            // time plus the delay, so 14:05:00 with a delay of 3 gives 14:08:00. TimeInfoType
            // prefers the mode string and falls back to whether real-time info entries exist.
            // TrafficInformation is always a list, possibly empty.
            var campusbussDeparture = new CBDeparture()
            {
                RouteId = ostgoDeparture.RouteLinkKey,
                PlannedDateTime = ConvertOstgoDateTimeString(ostgoDeparture.JourneyDateTime),
                EstimatedDateTime = !string.IsNullOrEmpty(ostgoDeparture.OgtDeviatedJourneyDateTime) ? ostgoDeparture.OgtDeviatedJourneyDateTime : ConvertOstgoDateTimeStringAndAddMinutes(ostgoDeparture.JourneyDateTime, estimatedDepartureDelay),
                EstimatedDepartureDelay = estimatedDepartureDelay,
                HasGone = ostgoDeparture.OgtPassed,
                TimeInfoType = !string.IsNullOrEmpty(ostgoDeparture.OgtRealtimeMode) ? MapRealtimeMode(ostgoDeparture.OgtRealtimeMode) : MapRealtimeMode(ostgoDeparture.RealTime?.RealTimeInfo),
                TimeUntilDepOrArr = StripHtml(ostgoDeparture.OgtTimeUntilDepOrArr),

                BusStopTrack = ostgoDeparture.StopPointAliasFormatted,
                BusStopPlannedDateTimeIsExact = ostgoDeparture.IsTimingPoint,
                BusLineId = ostgoDeparture.LineNrReal,
                BusLineName = ostgoDeparture.LineName,
                LastStopOrDirection = ostgoDeparture.Towards,

                TrafficInformation = Map(ostgoDeparture.Deviations, ostgoDeparture.FootNotes)
            };

            return campusbussDeparture;
        }

        /// <summary>
        /// The non-greedy pattern removes each span from a &lt; to the nearest &gt;, keeping the
        /// text between tags, so "&lt;b&gt;5&lt;/b&gt; min" becomes "5 min". Null passes through as
        /// null.
        /// </summary>
        public static string StripHtml(string input)
        {
            return input == null ? null : Regex.Replace(input, "<.*?>", String.Empty);
        }

        #endregion

        #region ROUTE

        /// <summary>
        /// Stops that map to null, because they or their Place are missing, are dropped, so
        /// BusStops holds only mapped stops. A null input gives a null route.
        /// </summary>
        public static CBRoute Map(List<OstgoLineStop> ostgoLineStops)
        {
            if (ostgoLineStops == null)
            {
                return null;
            }

            var campusbussBusStops = new List<CBRouteBusStop>();
            foreach (var ostgoLineStop in ostgoLineStops)
            {
                var campusbussBusStop = Map(ostgoLineStop);
                if (campusbussBusStop != null)
                {
                    campusbussBusStops.Add(campusbussBusStop);
                }
            }

            return new CBRoute()
            {
                BusStops = campusbussBusStops
            };
        }

        /// <summary>
        /// Place is required because id, name and location all come from it. The estimated time
        /// follows the same rule as for departures, but it is based on the departure time,
        /// DepDateTime.
        /// </summary>
        public static CBRouteBusStop Map(OstgoLineStop ostgoLineStop)
        {
            if (ostgoLineStop == null || ostgoLineStop.Place == null)
            {
                return null;
            }

            var estimatedDepartureDelay = MapDepartureDelay(ostgoLineStop.RealTime);

            var campusbussLineStop = new CBRouteBusStop()
            {
                BusStopId = ostgoLineStop.Place.Id,
                BusStopName = ostgoLineStop.Place.PlaceName,
                BusStopLocation = ostgoLineStop.Place.Ll,
                BusStopPlannedDateTimeIsExact = ostgoLineStop.DepIsTimingPoint,
                PlannedDateTime = ConvertOstgoDateTimeString(ostgoLineStop.DepDateTime),
                EstimatedDateTime = !string.IsNullOrEmpty(ostgoLineStop.OgtDeviatedJourneyDateTime) ? ostgoLineStop.OgtDeviatedJourneyDateTime : ConvertOstgoDateTimeStringAndAddMinutes(ostgoLineStop.DepDateTime, estimatedDepartureDelay),
                EstimatedDepartureDelay = estimatedDepartureDelay,
                HasGone = ostgoLineStop.OgtDepartured,
                TimeInfoType = !string.IsNullOrEmpty(ostgoLineStop.OgtRealtimeMode) ? MapRealtimeMode(ostgoLineStop.OgtRealtimeMode) : MapRealtimeMode(ostgoLineStop.RealTime),
                TimeUntilDeparture = StripHtml(ostgoLineStop.OgtTimeUntilDeparture)
            };
            return campusbussLineStop;
        }

        #endregion

        #region DEPARTURE DELAY

        /// <summary>
        /// Null gives UNKNOWN, an empty list gives PLANNED, and any entry at all gives REALTIME.
        /// </summary>
        public static CBTimeInfoType MapRealtimeMode(List<OstgoRealTimeInfo> RealTimeInfo)
        {
            if (RealTimeInfo == null) return CBTimeInfoType.UNKNOWN;
            else if (RealTimeInfo.Any()) return CBTimeInfoType.REALTIME;
            else return CBTimeInfoType.PLANNED;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so null, unlisted values and differently cased
        /// values all fall to UNKNOWN.
        /// </summary>
        public static CBTimeInfoType MapRealtimeMode(string realtimeMode)
        {
            switch (realtimeMode)
            {
                case "realtime":
                case "forecast-16":
                case "forecast":
                    return CBTimeInfoType.REALTIME;
                case "schedule":
                case "timetable-16":
                case "timetable":
                    return CBTimeInfoType.PLANNED;
                default:
                    return CBTimeInfoType.UNKNOWN;
            }
        }

        /// <summary>
        /// A missing real-time object counts as no delay, so the estimated time falls back to the
        /// planned time.
        /// </summary>
        public static int MapDepartureDelay(OstgoRealTime realTime)
        {
            if (realTime != null)
            {
                return MapDepartureDelay(realTime.RealTimeInfo);
            }

            return 0;
        }

        /// <summary>
        /// Only the first entry's DepTimeDeviation counts and later entries are ignored. A null or
        /// empty list gives 0.
        /// </summary>
        public static int MapDepartureDelay(List<OstgoRealTimeInfo> realTimeInfo)
        {
            if (realTimeInfo != null && realTimeInfo.Count > 0)
            {
                return realTimeInfo.First().DepTimeDeviation;
            }

            return 0;
        }

        #endregion

        #region TRAFFIC INFORMATION


        /// <summary>
        /// Deviations come first, then footnotes, each kept in input order; a null list is skipped,
        /// so the result is empty when both are null.
        /// </summary>
        public static List<CBTrafficInformation> Map(List<OstgoDeviation> ostgoDeviations, List<OstgoNote> footnotes)
        {
            List<CBTrafficInformation> campusbussTrafficInformation = new List<CBTrafficInformation>();

            if (ostgoDeviations != null)
            {
                foreach (var ostgoDeviation in ostgoDeviations)
                {
                    campusbussTrafficInformation.Add(Map(ostgoDeviation));
                }
            }

            if (footnotes != null)
            {
                foreach (var footnote in footnotes)
                {
                    campusbussTrafficInformation.Add(Map(footnote));
                }
            }

            return campusbussTrafficInformation;
        }

        /// <summary>
        /// ShortText is preferred; Summary is used only when ShortText is null or empty.
        /// </summary>
        public static CBTrafficInformation Map(OstgoDeviation ostgoDeviation)
        {
            return new CBTrafficInformation()
            {
                Summary = !string.IsNullOrEmpty(ostgoDeviation.ShortText) ? ostgoDeviation.ShortText : ostgoDeviation.Summary,
                Details = ostgoDeviation.Details,
                Periods = Map(ostgoDeviation.DeviationScopes)
            };
        }

        /// <summary>
        /// A footnote carries a single text, so it fills both Summary and Details; Periods stays
        /// unset.
        /// </summary>
        public static CBTrafficInformation Map(OstgoNote ostgoNote)
        {
            return new CBTrafficInformation()
            {
                Summary = ostgoNote.Text,
                Details = ostgoNote.Text
            };
        }

        /// <summary>
        /// A null scope list yields an empty period list rather than null.
        /// </summary>
        public static List<CBTrafficInformationPeriod> Map(List<OstgoDeviationScope> ostgoDeviationScopes)
        {
            List<CBTrafficInformationPeriod> campusbussTrafficInformationPeriods = new List<CBTrafficInformationPeriod>();
            if (ostgoDeviationScopes != null)
            {
                foreach (var ostgoDeviationScope in ostgoDeviationScopes)
                {
                    campusbussTrafficInformationPeriods.Add(Map(ostgoDeviationScope));
                }
            }
            return campusbussTrafficInformationPeriods;
        }

        /// <summary>
        /// Each bound goes through the same conversion, so a null bound stays null and a malformed
        /// one throws.
        /// </summary>
        public static CBTrafficInformationPeriod Map(OstgoDeviationScope ostgoDeviationScope)
        {
            return new CBTrafficInformationPeriod()
            {
                FromDateTime = ConvertOstgoDateTimeString(ostgoDeviationScope.FromDateTime),
                ToDateTime = ConvertOstgoDateTimeString(ostgoDeviationScope.ToDateTime)
            };
        }

        #endregion

        /// <summary>
        /// Parsing and formatting use the same pattern, so any string that is accepted comes back
        /// unchanged. Text that does not match the pattern throws FormatException instead of
        /// passing through.
        /// </summary>
        private static string ConvertOstgoDateTimeString(string ostgoDateTimeString)
        {
            if (ostgoDateTimeString == null)
            {
                return null;
            }

            return DateTime.ParseExact(ostgoDateTimeString, DateTimeFormat, CultureInfo.InvariantCulture).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        private static string ConvertOstgoDateTimeStringAndAddMinutes(string ostgoDateTimeString, int minutesToAdd)
        {
            if (ostgoDateTimeString == null)
            {
                return null;
            }

            var date = DateTime.ParseExact(ostgoDateTimeString, DateTimeFormat, CultureInfo.InvariantCulture);
            // A negative delay moves the time earlier, and crossing midnight rolls the date, so
            // 23:58:00 plus 5 gives 00:03:00 on the next day.
            date = date.AddMinutes(minutesToAdd);

            return date.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
