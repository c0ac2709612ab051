/*
 * Navigation page that sets its bar text and background colors from EvdevanColors, the same way in
 * both the root-page and the parameterless constructors.
 */
using PriroBex;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class EvdevanNavPage : NavigationPage
    {
        public EvdevanNavPage(Page root) : base(root)
        {
            BarTextColor = EvdevanColors.NavigationBarTextColor();
            BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor();
        }

        public EvdevanNavPage() : base()
        {
            BarTextColor = EvdevanColors.NavigationBarTextColor();
            BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor();
        }       

    }
}
