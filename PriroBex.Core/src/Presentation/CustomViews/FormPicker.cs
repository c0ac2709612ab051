/*
 * A Picker whose text is aligned to the end of the control.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class FormPicker : Picker
    {
        public FormPicker ()
        {
            HorizontalTextAlignment = TextAlignment.End;
        }
    }
}
