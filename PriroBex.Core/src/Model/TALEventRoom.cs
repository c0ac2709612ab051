/*
 * A room name with a premises flag; the parameterless constructor leaves them null and false.
 */
namespace PriroBex.Core.Model
{
    public class TALEventRoom
    {
        public TALEventRoom() {

		}

        public TALEventRoom(string room, bool isPremises) {
            Room = room;
            IsPremises = isPremises;
        }
        public string Room { get; set; }
	    public bool IsPremises { get; set; }
    }
}
