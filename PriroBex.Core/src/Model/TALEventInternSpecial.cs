/*
 * Subclass of TALEventMetadata with no members of its own, used as the base of the load-more
 * types.
 */
namespace PriroBex.Core.Model
{
    public class TALEventInternSpecial : TALEventMetadata
    {
        public TALEventInternSpecial ()
        {
        }
    }
}
