/*
 * Wraps the result code returned when a computer booking is cancelled.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALComputerUnbookingResult
    {
        public TALComputerUnbookingResultCode ComputerUnbookingResultCode { get; set; }
    }
}
