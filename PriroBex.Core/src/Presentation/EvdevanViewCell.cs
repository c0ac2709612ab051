/*
 * A view cell with a bindable ShowDisclosureItem flag, false by default and two-way bound.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class EvdevanViewCell : ViewCell
    {
        public static BindableProperty ShowDisclosureItemProperty = BindableProperty.Create("ShowDisclosureItem", typeof(bool), typeof(EvdevanViewCell), false, BindingMode.TwoWay, null);

        public EvdevanViewCell()
        {
        }

        public bool ShowDisclosureItem
        {
            set { SetValue(ShowDisclosureItemProperty, value); }
            get { return (bool)GetValue(ShowDisclosureItemProperty); }
        }
    }
}
