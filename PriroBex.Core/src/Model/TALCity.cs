/*
 * A DoubleNamedObj under its own type name, adding no members.
 */
using PriroBex.Core.Util;
namespace PriroBex.Core.Model
{
    public class TALCity : DoubleNamedObj
    {
        public TALCity ()
        {
        }

    }
}
