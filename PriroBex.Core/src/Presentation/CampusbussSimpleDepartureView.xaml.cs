/*
 * Builds the departure view from its XAML and binds it to the given DepartureViewModel.
 */
using System.CodeDom.Compiler;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PriroBex.Core.Presentation.Campusbuss;

namespace PriroBex.Core.Presentation
{
    public partial class CampusbussSimpleDepartureView : ContentView
    {
        public CampusbussSimpleDepartureView(DepartureViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent so the controls it created take their values from this
            // departure.
            this.BindingContext = viewModel;
        }
    }
}
