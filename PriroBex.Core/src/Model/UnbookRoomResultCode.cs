/*
 * Outcome codes for cancelling a room booking: Success is 0, and the explicit numbers keep each
 * code's value fixed if members move.
 */
namespace PriroBex.Core.Model
{
    public enum UnbookRoomResultCode
    {
        Success = 0,
        ErrorBookingNotFound = 1,
        ErrorNotAllowedBookingNotStudentBooking = 2,
        ErrorNotAllowedBookingDoesNotBelongToStudent = 3,
        ErrorTooLateToUnbook = 4,
        ErrorRoomNotFound = 5,
        ErrorTimeEditError = 6,
        ErrorUnknownError = 7,
        InternalError = 8
    }
}
