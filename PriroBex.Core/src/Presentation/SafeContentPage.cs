/*
 * Base page for the app's content pages: it turns on the iOS safe-area setting when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PriroBex.Core.Presentation
{
	public class SafeContentPage : ContentPage
	{
       public SafeContentPage()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true); 
        }
	}
}
