/*
 * Outcome codes for a computer booking: Ok is 0 and the failures are numbered 1 to 4.
 */
namespace PriroBex.Core.Model
{
    public enum TALEventComputerBookingResultCode
    {
        Ok = 0,
        ErrorBookedNotAllowed = 1,
        ErrorNoComputerAvailable = 2,
        ErrorContactExaminationService = 3,
        InternalError = 4
    }
}
