/*
 * Right-aligns the displayed date inside the native Android text field each time a Forms
 * DatePicker is attached and its control exists.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class FormDatePickerRenderer : DatePickerRenderer
	{
		public FormDatePickerRenderer (Context context) : base (context)
		{}

		protected override void OnElementChanged (ElementChangedEventArgs<DatePicker> args)
		{
			base.OnElementChanged (args);
			if ((Control != null) && (args.NewElement != null))
			{
				Control.Gravity = Android.Views.GravityFlags.Right;
			}

		}
	}
}
