/*
 * Pairs the result code of a computer booking with the TAL event it concerns.
 */
namespace PriroBex.Core.Model
{
    public class TALEventComputerBookingResult
    {
        public TALEvent TALEvent { get; set; }
        public TALEventComputerBookingResultCode ResultCode { get; set; }
    }
}
