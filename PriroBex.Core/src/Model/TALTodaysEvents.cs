/*
 * Today's events with the base lifetime of 600 seconds; Events is null until assigned.
 */
using System.Collections.Generic;
using PriroBex.Core.Util;
namespace PriroBex.Core.Model
{
    public class TALTodaysEvents : ExpiringServerObject
    {
        public TALTodaysEvents()
        {

		}
        public List<TALEvent> Events { get; set; }
    }
}
