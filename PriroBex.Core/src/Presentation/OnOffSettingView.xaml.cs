/*
 * Displays an on/off setting for any IOnOffSettingViewModel. The caller supplies the model, which
 * becomes the binding context after the XAML loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    public partial class OnOffSettingView : ContentView
    {
        public OnOffSettingView(IOnOffSettingViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }

}
