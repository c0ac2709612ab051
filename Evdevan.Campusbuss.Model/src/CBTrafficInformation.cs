/*
 * Holds one traffic notice: a summary, fuller details and a list of time periods.
 */
using System.Collections.Generic;

namespace Evdevan.Campusbuss.Model
{
    public class CBTrafficInformation
    {
        public string Summary { get; set; }
        public string Details { get; set; }
        public List<CBTrafficInformationPeriod> Periods { get; set; }
    }
}
