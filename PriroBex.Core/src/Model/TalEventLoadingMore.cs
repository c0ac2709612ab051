/*
 * A TALEventInternSpecial under its own type, separate from TALEventLoadMore.
 */
namespace PriroBex.Core.Model
{
    public class TALEventLoadingMore : TALEventInternSpecial
    {
        public TALEventLoadingMore ()
        {
        }
    }
}
