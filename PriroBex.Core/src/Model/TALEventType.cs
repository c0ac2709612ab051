/*
 * Separates a booked event (0) from a pre-booked one (1).
 */
using Newtonsoft.Json;
using PriroBex.Core.Service;

namespace PriroBex.Core.Model
{
    public enum TALEventType
    {
        Booking = 0,
        PreBooking = 1
    }
}
