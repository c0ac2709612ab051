using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class FormPicker : Picker
    {
        public FormPicker ()
        {
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(FormPicker), TextAlignment.End);
    }
}
