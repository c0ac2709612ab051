/*
 * Numbered platform build codes that IsAndroidSdkOrLater takes when it checks the running version.
 */
namespace PriroBex.Core.Dependencies
{
    public enum BuildVersionCodes
    {
        Base = 1,
        Base11,
        Cupcake,
        CurDevelopment = 10000,
        /// <summary>
        /// Setting Donut to 4 restarts the count after CurDevelopment's 10000. Later members keep
        /// counting up from there, so Eclair is 5, Pie is 28 and V11 is 30. Inserting a member
        /// shifts every value after it.
        /// </summary>
        Donut = 4,
        Eclair,
        Eclair01,
        EclairMr1,
        Froyo,
        Gingerbread,
        GingerbreadMr1,
        Honeycomb,
        HoneycombMr1,
        HoneycombMr2,
        IceCreamSandwich,
        IceCreamSandwichMr1,
        JellyBean,
        JellyBeanMr1,
        JellyBeanMr2,
        Kitkat,
        KitkatWatch,
        Lollipop,
        LollipopMr1,
        Marshmallow,
        Nougat,
        NougatMr1,
        Oreo,
        OreoMr1,
        Pie,
        V10,
        V11
    }
}
