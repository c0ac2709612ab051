using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class GetDeparturesResult
	{
        public List<CampusbussDeparture> Departures { get; set; }

        /// <summary>
        /// True if the request for departures was invalid for some reason, but may be worth retrying AFTER
        /// we have got the correct/latest configuration from the app service.
        /// </summary>
        public bool ShouldTryAgainLater { get; set; }

        public GetDeparturesResult(List<CampusbussDeparture> departures, bool tryAgainLater)
		{
			Departures = departures;
            ShouldTryAgainLater = tryAgainLater;
		}
	}
}
