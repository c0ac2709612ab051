/*
 * Code-behind for a loading view whose content is defined entirely in its XAML; the constructor
 * only runs InitializeComponent.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class CommonLoadingView : ContentView
    {
        public CommonLoadingView()
        {
            InitializeComponent();
        }
    }
}
