/*
 * Base type for items with a Kod and two names, exposing whichever of NameSv or NameEn
 * LocUtil.LocaleString selects.
 */
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    public class DoubleNamedObj
    {
        /// <summary>
        /// Property name constants that match the properties below, so code can refer to them as
        /// strings.
        /// </summary>
        public const string KodProperty = "Kod";
        public const string NameSvProperty = "NameSv";
        public const string NameEnProperty = "NameEn";

        public DoubleNamedObj ()
        {
        }

        /// <summary>
        /// Returns the name of the property LocUtil.LocaleString selects, matching the value
        /// LocalizedName returns.
        /// </summary>
        public static string LocalizedNameProperty { get { return LocUtil.LocaleString (NameSvProperty, NameEnProperty); } }

        public string LocalizedName { get { return LocUtil.LocaleString (NameSv, NameEn); } }

        public string Kod { get; set; }
        public string NameSv { get; set; }
        public string NameEn { get; set; }
    }
}
