using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class FormPicker : Picker
    {
        public FormPicker ()
        {
        }

        public TextAlignment HorizontalTextAlignment { get; set; } = TextAlignment.End;

        public static readonly BindableProperty HorizontalTextAlignmentProperty;
    }
}
