/*
 * Holds a campus name.
 */
namespace AlbeNor.Model.API.StudentRoomBooking
{
    public class CampusDTO
    {
        public string Name { get; set; }
    }
}
