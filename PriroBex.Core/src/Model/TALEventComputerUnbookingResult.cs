/*
 * Result of cancelling a computer booking: a code (Ok, not allowed, or internal error) together
 * with the TAL event it concerns.
 */
namespace PriroBex.Core.Model
{
    public enum TALEventComputerUnbookingResultCode
    {
		Ok = 0,
		// Error codes
		ErrorBookedNotAllowed = 1,
		InternalError = 2
    }

    public class TALEventComputerUnbookingResult
    {
        public TALEvent TALEvent { get; set; }
        public TALEventComputerUnbookingResultCode ResultCode { get; set; }


    }
}
