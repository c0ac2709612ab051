/*
 * A building name and the campus name it belongs to.
 */
namespace AlbeNor.Model.API.StudentRoomBooking
{
    public class BuildingDTO
    {
        public string Name { get; set; }
        public string CampusName { get; set; }
    }
}
