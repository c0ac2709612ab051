/*
 * Room search filters that allow any time or day, or a specified one.
 */
namespace PriroBex.Core.Presentation.StudentBooking
{
    public enum RoomBookingFilterTime
    {
        Anytime = 0,
        Specified = 1
    }

    public enum RoomBookingFilterDay
    {
        Anyday = 0,
        Specified = 1
    }
}
