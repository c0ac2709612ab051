/*
 * Wraps the real-time entries used by both departures and route links.
 */
using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoRealTime
    {
        public List<OstgoRealTimeInfo> RealTimeInfo { get; set; }
    }
}
