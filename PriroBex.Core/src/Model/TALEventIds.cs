/*
 * A list of event ids that expires after the base default of 600 seconds; the list starts empty.
 */
using System.Collections.Generic;
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    public class TALEventIds : ExpiringServerObject
    {
        public TALEventIds ()
        {
            EventIds = new List<int> ();
        }
        public List<int> EventIds { get; set; }
    }
}
