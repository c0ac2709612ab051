/*
 * Wraps the result code returned for a computer booking request.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALComputerBookingResult
    {

        public TALComputerBookingResultCode ComputerBookingResultCode { get; set; }
    }
}
