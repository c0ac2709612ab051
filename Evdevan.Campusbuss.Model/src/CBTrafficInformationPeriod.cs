/*
 * A time span given as from and to strings, without parsing.
 */
namespace Evdevan.Campusbuss.Model
{
    public class CBTrafficInformationPeriod
    {
        public string FromDateTime { get; set; }
        public string ToDateTime { get; set; }
    }
}
