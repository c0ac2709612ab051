/*
 * A Button under its own type, adding no behaviour.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class ClickableListButton : Button
    {
        public ClickableListButton ()
        {
        }
    }
}
