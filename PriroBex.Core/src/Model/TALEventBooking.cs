/*
 * An empty type with only a parameterless constructor.
 */
namespace PriroBex.Core.Model
{
    public class TALEventBooking
    {
        public TALEventBooking ()
        {
        }
    }
}
