/*
 * Exposes PriroBexProdConf's settings under the PrirobexConfig name, adding no members.
 */
namespace PriroBex.Core
{
    using PriroBex.Core.Conf;

    public class PrirobexConfig : PriroBexProdConf
    {
    }
}
