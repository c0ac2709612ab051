/*
 * A navigation page that applies the shared bar text and bar background colors in both
 * constructors, with or without a root page.
 */
using Xamarin.Forms;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public class EvdevanNavigationPage : NavigationPage
    {

        public EvdevanNavigationPage(Page root) : base(root)
        {
            //Setup some customization
            BarTextColor = EvdevanColors.NavigationBarTextColor();
            BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor();
        }


        /// <summary>
        /// With no root page the navigation stack starts empty.
        /// </summary>
        public EvdevanNavigationPage()
        {
            //Setup some customization
            BarTextColor = EvdevanColors.NavigationBarTextColor();
            BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor();
        }

    }
}
