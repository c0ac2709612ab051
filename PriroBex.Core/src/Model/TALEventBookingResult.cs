/*
 * Outcome of a booking request: the event, any pre-booking, a result code, suggested and limiting
 * events, and whether registration happened. The collections are null unless assigned.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    public class TALEventBookingResult
    {
        public TALEvent TALEvent { get; set; }
        public TALEventPreBooking TALEventPreBooking { get; set; }
        public TALEventBookingResultCode ResultCode { get; set; }
        public IEnumerable<TALEvent> SuggestedTALEvents { get; set; }
        public IEnumerable<TALEvent> LimitingTALEvents { get; set; }
        public bool Registered { get; set; }
        
        public TALEventBookingResult ()
        {
        }
    }
}
