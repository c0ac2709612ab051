/*
 * Wraps a single room-search result code.
 */
namespace AlbeNor.Model.API.StudentRoomBooking
{
    public class FindRoomsResult
    {
        public FindRoomsResultCode FindRoomsResultCode { get; set; }
    }
}
