/*
 * Outcome codes for cancelling an exam booking: 0 is success, and the explicit numbers keep each
 * code fixed.
 */
namespace PriroBex.Core.Model
{
    public enum TALEventUnbookingResultCode
    {
        DoneUnbookedStudent = 0,
        ErrorExaminationIsCancelled = 1,
        ErrorExaminationIsToLateforUnbooking = 2,
        ErrorContactAdministration = 3,   // May replace earlier code.
        InternalError = 4
    }
}
