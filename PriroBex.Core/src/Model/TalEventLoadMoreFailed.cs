/*
 * A TALEventLoadMore under its own type, adding no members.
 */
namespace PriroBex.Core.Model
{
    public class TALEventLoadMoreFailed : TALEventLoadMore
    {
        public TALEventLoadMoreFailed ()
        {
        }
    }
}
