/*
 * Ids of booked and suggested events, plus pre-bookings, that expire after 180 seconds.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    public class TALMyEventIds : ExpiringServerObject
    {
        public TALMyEventIds () : base()
        {
            // Replaces the 600-second default set by the base constructor.
            _ttl = (60 * 3);  // Three minutes TTL
            BookedEventIds = new List<int> ();
            SuggestedEventIds = new List<int> ();
        }

        public List<int> BookedEventIds { get; set; }
        public List<int> SuggestedEventIds { get; set; }
        /// <summary>
        /// Unlike the two id lists, this one is not initialised and stays null until assigned.
        /// </summary>
        public List<TALEventPreBooking> PreBookedTalEvents { get; set; }
    }
}
