/*
 * Wraps the result code returned when an exam booking is cancelled.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALUnbookingResult
    {
        public TALUnbookingResultCode UnbookingResultCode { get; set; }
    }
}
