/*
 * Result codes for a room booking: Success is 0, and codes 1 to 15 name the rule or lookup that
 * rejected the booking.
 */
namespace PriroBex.Core.Model
{
    /// <summary>
    /// Every member has an explicit number, so moving members does not change the numeric codes.
    /// </summary>
    public enum BookRoomResultCode
    {
        Success = 0,
        ErrorUserNotFound = 1,
        ErrorRoomNotFound = 2,
        ErrorNotBookableByStudents = 3,
        ErrorRoomNotBookableBefore7 = 4,
        ErrorRoomNotBookableAfter22 = 5,
        ErrorTooLateToBook = 6,
        ErrorTooLateToRebook = 7,
        ErrorTooEarlyToBook48H = 8,
        ErrorTooEarlyToBook14D = 9,
        ErrorReachedMax4Bookings = 10,
        ErrorReachedMax4HBooked = 11,
        ErrorBookingShouldBeMax4H = 12,
        ErrorGenericError = 13,
        ErrorTimeEditError = 14,
        ErrorUnknownError = 15,
        InternalError = 16
    }
}
