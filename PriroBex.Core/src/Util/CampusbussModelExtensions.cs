/*
 * Converts campus bus DTOs from the API and Evdevan model namespaces into the app's Core model
 * types, and converts one stop type back again. Config conversion fans out to per-stop conversion,
 * departures fan out to traffic-information conversion, and routes fan out to per-route-stop
 * conversion. Every timestamp string passes through the private ToOstgoDateTime parser, which
 * turns empty or malformed input into null instead of throwing. Traffic information also reads the
 * current time from the service factory's settings service to choose which period it exposes.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using AlbeNor.Model.API.Campusbuss;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PriroBex.Core.Util
{
	public static class CampusbussModelExtensions
	{
		/// <summary>
		/// BusStops becomes an empty list when the DTO has none, so consumers can enumerate it
		/// without a null check; every other member is copied unchanged.
		/// </summary>
		public static CampusbussConfig ToCampusbussConfig(this CampusbussConfigDTO campusbussConfigDTO)
		{
			return new CampusbussConfig
			{
				BusLineId = campusbussConfigDTO.BusLineId,
				BusStops = campusbussConfigDTO.BusStops?.Select(x => x.ToCampusbussStop())?.ToList() ?? new List<CampusbussStop>(),
				OstgoDeparturesUrlFormat = campusbussConfigDTO.OstgoDeparturesUrlFormat,
				OstgoFindUrlFormat = campusbussConfigDTO.OstgoFindUrlFormat,
				OstgoGetLineStopsUrlFormat = campusbussConfigDTO.OstgoGetLineStopsUrlFormat,
				WwwOstgoLine73InfoSv = campusbussConfigDTO.WwwOstgoLine73InfoSv,
				WwwOstgoLine73InfoEn = campusbussConfigDTO.WwwOstgoLine73InfoEn,
				WwwOstgoBuyTicketsInfoSv = campusbussConfigDTO.WwwOstgoBuyTicketsInfoSv,
				WwwOstgoBuyTicketsInfoEn = campusbussConfigDTO.WwwOstgoBuyTicketsInfoEn,
				WwwCampusbussReadMoreSv = campusbussConfigDTO.WwwCampusbussReadMoreSv,
				WwwCampusbussReadMoreEn = campusbussConfigDTO.WwwCampusbussReadMoreEn
			};
		}

		/// <summary>
		/// The location list is split only when it holds exactly two values, first latitude then
		/// longitude: [1.5, 2.5] gives 1.5 and 2.5, while null, one value or three values give 0
		/// for both.
		/// </summary>
		public static CampusbussStop ToCampusbussStop(this Evdevan.Campusbuss.Model.CBBusStop busStopDto)
		{
			return new CampusbussStop
			{
				BusStopArrPlatformAlias = busStopDto.BusStopArrPlatformAlias,
				BusStopCampus = busStopDto.BusStopCampus,
				BusStopDepPlatformAlias = busStopDto.BusStopDepPlatformAlias,
				BusStopId = busStopDto.BusStopId,
				BusStopLocalityName = busStopDto.BusStopLocalityName,
				BusStopLocationLat = busStopDto.BusStopLocation != null && busStopDto.BusStopLocation.Count == 2 ? busStopDto.BusStopLocation.ElementAt(0) : 0,
				BusStopLocationLon = busStopDto.BusStopLocation != null && busStopDto.BusStopLocation.Count == 2 ? busStopDto.BusStopLocation.ElementAt(1) : 0,
				BusStopName = busStopDto.BusStopName,
				IsNorrkopingStart = busStopDto.IsNorrkopingStart,
				IsUsStart = busStopDto.IsUsStart,
				IsVallaStart = busStopDto.IsVallaStart
			};
		}

		/// <summary>
		/// Reverses ToCampusbussStop and always writes a two-element latitude/longitude list, so a
		/// stop that came in with no location goes back out as [0, 0] rather than null.
		/// </summary>
		public static Evdevan.Campusbuss.Model.CBBusStop ToCBBusStop(this CampusbussStop campusbussStop)
		{
			var busStopDto = new Evdevan.Campusbuss.Model.CBBusStop
			{
				BusStopArrPlatformAlias = campusbussStop.BusStopArrPlatformAlias,
				BusStopCampus = campusbussStop.BusStopCampus,
				BusStopDepPlatformAlias = campusbussStop.BusStopDepPlatformAlias,
				BusStopId = campusbussStop.BusStopId,
				BusStopLocalityName = campusbussStop.BusStopLocalityName,
				BusStopLocation = new List<double>
				{
					campusbussStop.BusStopLocationLat,
					campusbussStop.BusStopLocationLon
				},
				BusStopName = campusbussStop.BusStopName,
				IsNorrkopingStart = campusbussStop.IsNorrkopingStart,
				IsUsStart = campusbussStop.IsUsStart,
				IsVallaStart = campusbussStop.IsVallaStart
			};
			return busStopDto;
		}

		/// <summary>
		/// Both timestamps go through ToOstgoDateTime, so an unparseable time becomes null rather
		/// than an error. TrafficInformation stays null when the source has none, unlike the
		/// config's stop list.
		/// </summary>
		public static CampusbussDeparture ToCampusbussDeparture(this Evdevan.Campusbuss.Model.CBDeparture departure)
		{
			return new CampusbussDeparture
			{
				BusLineId = departure.BusLineId,
				BusLineName = departure.BusLineName,
				BusStopId = departure.BusStopId,
				BusStopName = departure.BusStopName,
				BusStopPlannedDateTimeIsExact = departure.BusStopPlannedDateTimeIsExact,
				BusStopTrack = departure.BusStopTrack,
				EstimatedDateTime = ToOstgoDateTime(departure.EstimatedDateTime),
				EstimatedDepartureDelay = departure.EstimatedDepartureDelay,
				HasGone = departure.HasGone,
				TimeUntilDepOrArr = departure.TimeUntilDepOrArr,
				LastStopOrDirection = departure.LastStopOrDirection,
				PlannedDateTime = ToOstgoDateTime(departure.PlannedDateTime),
				RouteId = departure.RouteId,
				TrafficInformation = departure.TrafficInformation?.Select(ti => ti.ToCampusbussTrafficInformation())?.ToList()
			};
		}

		/// <summary>
		/// Picks one period to expose as From/To: the first that contains now (both ends
		/// inclusive), otherwise the first that has started, otherwise the first in the list.
		/// Example: [future, started-and-running, ended] picks the second; [future, ended] picks
		/// the second; [future] keeps the first. With no periods, From and To stay unset.
		/// </summary>
		public static CampusbussTrafficInformation ToCampusbussTrafficInformation(this Evdevan.Campusbuss.Model.CBTrafficInformation trafficInformation)
		{
			// Now comes from the settings service rather than the system clock, so the chosen
			// period follows whatever time that service reports.
			DateTime now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
			var campusbussTrafficInformation = new CampusbussTrafficInformation
			{
				Summary = trafficInformation.Summary,
				Details = trafficInformation.Details
			};
			if (trafficInformation.Periods != null && trafficInformation.Periods.Count > 0)
			{
				Evdevan.Campusbuss.Model.CBTrafficInformationPeriod period = trafficInformation.Periods.First();
				// A period whose From or To fails to parse yields null, and a lifted comparison
				// with null is false, so such a period never matches here.
				if (trafficInformation.Periods.Exists(ti => ti.FromDateTime != null && ToOstgoDateTime(ti.FromDateTime) <= now && ti.ToDateTime != null && now <= ToOstgoDateTime(ti.ToDateTime)))
				{
					period = trafficInformation.Periods.First(ti => ti.FromDateTime != null && ToOstgoDateTime(ti.FromDateTime) <= now && ti.ToDateTime != null && now <= ToOstgoDateTime(ti.ToDateTime));
				}
				else if (trafficInformation.Periods.Exists(ti => ti.FromDateTime != null && ToOstgoDateTime(ti.FromDateTime) <= now))
				{
					period = trafficInformation.Periods.First(ti => ti.FromDateTime != null && ToOstgoDateTime(ti.FromDateTime) <= now);
				}
				campusbussTrafficInformation.From = ToOstgoDateTime(period.FromDateTime);
				campusbussTrafficInformation.To = ToOstgoDateTime(period.ToDateTime);
			}
			return campusbussTrafficInformation;
		}

		/// <summary>
		/// Parses with the shared format constant and the invariant culture. Null, empty or
		/// mismatched strings all return null, so callers get a missing time instead of an
		/// exception.
		/// </summary>
		private static DateTime? ToOstgoDateTime(this string dateTimeString)
		{
			if (!String.IsNullOrEmpty(dateTimeString))
			{
				try
				{
					return DateTime.ParseExact(dateTimeString, Evdevan.Ostgo.Model.OstgoConstants.DateTimeFormat, CultureInfo.InvariantCulture);

				}
				catch (FormatException) { /* Ignore exception. */ }
			}
			return null;
		}

		/// <summary>
		/// Uses the same location split and stop flags as ToCampusbussStop and adds the timing
		/// fields, whose two timestamps are parsed leniently.
		/// </summary>
		public static RouteCampusbussStop ToRouteCampusbussStop(this Evdevan.Campusbuss.Model.CBRouteBusStop routeBusStopDto)
		{
			return new RouteCampusbussStop
			{
				BusStopArrPlatformAlias = routeBusStopDto.BusStopArrPlatformAlias,
				BusStopCampus = routeBusStopDto.BusStopCampus,
				BusStopDepPlatformAlias = routeBusStopDto.BusStopDepPlatformAlias,
				BusStopId = routeBusStopDto.BusStopId,
				BusStopLocalityName = routeBusStopDto.BusStopLocalityName,
				BusStopLocationLat = routeBusStopDto.BusStopLocation != null && routeBusStopDto.BusStopLocation.Count == 2 ? routeBusStopDto.BusStopLocation.ElementAt(0) : 0,
				BusStopLocationLon = routeBusStopDto.BusStopLocation != null && routeBusStopDto.BusStopLocation.Count == 2 ? routeBusStopDto.BusStopLocation.ElementAt(1) : 0,
				BusStopName = routeBusStopDto.BusStopName,
				IsNorrkopingStart = routeBusStopDto.IsNorrkopingStart,
				IsUsStart = routeBusStopDto.IsUsStart,
				IsVallaStart = routeBusStopDto.IsVallaStart,
				BusStopPlannedDateTimeIsExact = routeBusStopDto.BusStopPlannedDateTimeIsExact,
				EstimatedDateTime = routeBusStopDto.EstimatedDateTime.ToOstgoDateTime(),
				EstimatedDepartureDelay = routeBusStopDto.EstimatedDepartureDelay,
				HasGone = routeBusStopDto.HasGone,
				TimeUntilDeparture = routeBusStopDto.TimeUntilDeparture,
				PlannedDateTime = routeBusStopDto.PlannedDateTime.ToOstgoDateTime()
			};
		}

		/// <summary>
		/// BusStops is null when the route has none; otherwise each stop is converted eagerly
		/// through ToList.
		/// </summary>
		public static RouteInformation ToRouteInformation(this Evdevan.Campusbuss.Model.CBRoute routeDto)
		{
			return new RouteInformation
			{
				BusStops = routeDto.BusStops?.Select(b => b.ToRouteCampusbussStop()).ToList()
			};
		}
	}
}
