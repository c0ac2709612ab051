/*
 * Converts second-version campus bus API DTOs (live bus positions, timetables, config and stops)
 * into Core model types. Live buses nest a location conversion, and timetables nest route,
 * instance and stop conversions. The config conversion reuses this file's per-stop conversion.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using AlbeNor.Model.API.CampusbussV2;
using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.Util
{
	public static class CampusbussV2ModelExtensions
	{
		/// <summary>
		/// Location is converted without a null check, so the DTO must carry one. The DTO's Id
		/// becomes BusId, and every other member keeps its name.
		/// </summary>
		public static LiveBus ToLiveBus(this LiveBusDTO liveBusDto)
		{
			return new LiveBus
			{
				BusId = liveBusDto.Id,
				GoingTo = liveBusDto.GoingTo,
				LastSeen = liveBusDto.LastSeen,
				LastSeenDiff = liveBusDto.LastSeenDiff,
				IsTimingOut = liveBusDto.IsTimingOut,
				IsTimedOut = liveBusDto.IsTimedOut,
				Location = liveBusDto.Location.ToLiveBusLocation(),
				StartIn = liveBusDto.StartIn,
				StartTime = liveBusDto.StartTime
			};
		}

		public static LiveBusLocation ToLiveBusLocation(this LocationDTO locationDto)
		{
			return new LiveBusLocation
			{
				Accuracy = locationDto.Accuracy,
				Bearing = locationDto.Bearing,
				Latitude = locationDto.Latitude,
				Longitude = locationDto.Longitude,
				Speed = locationDto.Speed
			};
		}

		/// <summary>
		/// Routes is left as a deferred LINQ query rather than a list: each enumeration re-runs the
		/// conversion and creates new TimeTableRoute objects, and a null source gives null.
		/// </summary>
		public static TimeTable ToTimeTable(this TimeTableDTO timeTableDto)
		{
			var timeTable = new TimeTable();
			timeTable.Routes = timeTableDto.Routes?.Select(r => r.ToTimeTableRoute());
			return timeTable;
		}

		/// <summary>
		/// Instances is deferred in the same way as Routes in ToTimeTable, so conversion further
		/// down the tree happens only when a consumer enumerates it.
		/// </summary>
		public static TimeTableRoute ToTimeTableRoute(this TimeTableRouteDTO routeDto)
		{
			var route = new TimeTableRoute();
			route.Title = routeDto.Title;
			route.Instances = routeDto.Instances?.Select(i => i.ToTimeTableRouteInstance());
			return route;
		}

		/// <summary>
		/// Stops is also deferred, and it is null when the source has none.
		/// </summary>
		public static TimeTableRouteInstance ToTimeTableRouteInstance(this TimeTableRouteInstanceDTO routeInstanceDto)
		{
			var instance = new TimeTableRouteInstance();
			instance.Stops = routeInstanceDto.Stops?.Select(s => s.ToTimeTableRouteInstanceStop());
			return instance;
		}

		public static TimeTableRouteInstanceStop ToTimeTableRouteInstanceStop(this TimeTableRouteInstanceStopDTO stopDto)
		{
			return new TimeTableRouteInstanceStop
			{
				StopName = stopDto.StopName,
				StopTime = stopDto.StopTime,
				StopTimeSeeClosest = stopDto.StopTimeSeeClosest,
				StopTimeHour = stopDto.StopTimeHour,
				StopTimeMinute = stopDto.StopTimeMinute
			};
		}

		/// <summary>
		/// BusStops becomes an empty list when absent, matching the first config conversion; the
		/// text and URL members are copied unchanged.
		/// </summary>
		public static CampusbussV2Config ToCampusbussV2Config(this CampusbussV2ConfigDTO campusbussV2ConfigDTO)
		{
			return new CampusbussV2Config
			{
				BusStops = campusbussV2ConfigDTO.BusStops?.Select(x => x.ToCampusbussStop())?.ToList() ?? new List<CampusbussStop>(),
				ShowNewCampusbussInfo = campusbussV2ConfigDTO.ShowNewCampusbussInfo,
				NewCampusbussInfoSv = campusbussV2ConfigDTO.NewCampusbussInfoSv,
				NewCampusbussInfoEn = campusbussV2ConfigDTO.NewCampusbussInfoEn,
				WwwOstgoUrlSv = campusbussV2ConfigDTO.WwwOstgoUrlSv,
				WwwOstgoUrlEn = campusbussV2ConfigDTO.WwwOstgoUrlEn,
				WwwCampusbussReadMoreSv = campusbussV2ConfigDTO.WwwCampusbussReadMoreSv,
				WwwCampusbussReadMoreEn = campusbussV2ConfigDTO.WwwCampusbussReadMoreEn,
				CampusbussInfoMessagesSv = campusbussV2ConfigDTO.CampusbussInfoMessagesSv,
				CampusbussInfoMessagesEn = campusbussV2ConfigDTO.CampusbussInfoMessagesEn,
				TimeTableHeaderTextsSv = campusbussV2ConfigDTO.TimeTableHeaderTextsSv,
				TimeTableHeaderTextsEn = campusbussV2ConfigDTO.TimeTableHeaderTextsEn
			};
		}

		/// <summary>
		/// Follows the same mapping as the other ToCampusbussStop overload: the location list is
		/// split into latitude and longitude only when it has exactly two entries, and otherwise
		/// both are 0.
		/// </summary>
		public static CampusbussStop ToCampusbussStop(this BusStopDTO busStopDto)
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
	}
}
