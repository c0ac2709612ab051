/*
 * A WebView under its own type, adding no behaviour.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class EvdevanWebView : WebView
    {
        public EvdevanWebView()
        {
        }
    }
}
