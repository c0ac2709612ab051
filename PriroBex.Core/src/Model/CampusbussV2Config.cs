using System.Linq;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class TimeTable : ExpiringServerObject
	{
		public IEnumerable<TimeTableRoute> Routes { get; set; }
	}

	public class TimeTableRoute
	{
		public string Title { get; set; }

		public IEnumerable<TimeTableRouteInstance> Instances { get; set; }
	}

	public class TimeTableRouteInstance
	{
		public IEnumerable<TimeTableRouteInstanceStop> Stops { get; set; }
	}

	public class TimeTableRouteInstanceStop
	{
		public string StopName { get; set; }

		public string StopTime { get; set; }

		public bool StopTimeSeeClosest { get; set; }

		public int StopTimeHour { get; set; }

		public int StopTimeMinute { get; set; }
	}

	/// <summary>
	/// Configuration values for the Campusbuss page, like time tables, lists and HTML content.
	/// </summary>
	public class CampusbussV2Config : ExpiringServerObject
	{
		public List<CampusbussStop> BusStops { get; set; }

        public bool ShowNewCampusbussInfo { get; set; }

        public string NewCampusbussInfoSv { get; set; }
        public string NewCampusbussInfoEn { get; set; }

		public string WwwOstgoUrlSv { get; set; }
		public string WwwOstgoUrlEn { get; set; }

		public string WwwCampusbussReadMoreSv { get; set; }
		public string WwwCampusbussReadMoreEn { get; set; }

		// In the UI the user cycles through these headers to the get the context information right:
		public string[] CampusbussInfoMessagesSv { get; set; }
		public string[] CampusbussInfoMessagesEn { get; set; }

		// In the UI the user cycles through these headers to the get the context information right:
		public string[] TimeTableHeaderTextsSv { get; set; }
		public string[] TimeTableHeaderTextsEn { get; set; }

		public CampusbussStop BusStopWithId(int id)
		{
			return BusStops?.FirstOrDefault(b => b.BusStopId == id);
		}
	}
}
