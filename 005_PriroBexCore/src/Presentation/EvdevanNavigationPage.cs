using Xamarin.Forms;
using PriroBex.Core.Presentation.Cells;
using PriroBex.Core.Presentation.DataTemplates;
using PriroBex.Core.Presentation.Pages;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Pages.MasterPages;
using PriroBex.Core.Util;
using PriroBex.Core.Presentation.Toolbar;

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


        public EvdevanNavigationPage()
        {
            //Setup some customization
            BarTextColor = EvdevanColors.NavigationBarTextColor();
            BarBackgroundColor = EvdevanColors.NavigationBarBackgroundColor();
        }

    }
}
