/*
 * Shows one course schedule event. The constructor wraps the given event in a
 * ScheduleEventViewModel and makes that model the view's binding context.
 */
using PriroBex.Core.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    public partial class ScheduleSimpleEventView : ContentView
    {
        public ScheduleSimpleEventView(SchemaCalEvent calEvent)
        {
            InitializeComponent();
            BindingContext = new ScheduleEventViewModel(calEvent);
        }
    }
}
