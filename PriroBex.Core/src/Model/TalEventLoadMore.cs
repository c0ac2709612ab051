/*
 * A TALEventInternSpecial under its own type, adding no members.
 */
namespace PriroBex.Core.Model
{
    public class TALEventLoadMore : TALEventInternSpecial
    {
        public TALEventLoadMore ()
        {
        }
    }
}
