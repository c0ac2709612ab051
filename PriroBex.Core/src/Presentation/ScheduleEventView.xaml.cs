/*
 * Shows one timetable event, bound to a view model built from the given calendar event.
 */
using PriroBex.Core.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public partial class ScheduleEventView : ContentView
	{
		public ScheduleEventView(SchemaCalEvent calEvent)
		{
			InitializeComponent();
			BindingContext = new ScheduleEventViewModel(calEvent);
		}
	}
}
