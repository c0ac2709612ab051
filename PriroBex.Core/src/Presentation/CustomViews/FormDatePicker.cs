/*
 * A DatePicker under its own type, adding no behaviour.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class FormDatePicker : DatePicker
    {
        public FormDatePicker ()
        {
        }
    }
}
