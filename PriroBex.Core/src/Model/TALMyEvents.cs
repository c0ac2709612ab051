/*
 * The user's booked, suggested and pre-booked events, with a 180-second lifetime.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    public class TALMyEvents : ExpiringServerObject
    {

        /// <summary>
        /// None of the three lists is initialised; each is null until assigned.
        /// </summary>
        public List<TALEvent> BookedTalEvents { get; set; }
        public List<TALEvent> SuggestedTalEvents { get; set; }
        public List<TALEventPreBooking> PreBookedTalEvents { get; set; }
        public TALMyEvents()
        {
            _ttl = 180;  // Three minutes TTL
        }
    }
}
