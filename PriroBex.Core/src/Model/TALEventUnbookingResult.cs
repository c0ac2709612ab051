/*
 * Outcome of an unbooking request: the event and a result code.
 */
namespace PriroBex.Core.Model
{
    public class TALEventUnbookingResult
    {
        public TALEvent TALEvent { get; set; }
        public TALEventUnbookingResultCode ResultCode { get; set; }
        public TALEventUnbookingResult ()
        {
        }
    }
}
