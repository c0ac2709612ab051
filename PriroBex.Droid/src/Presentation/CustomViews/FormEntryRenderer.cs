/*
 * Right-aligns typed text and the cursor inside the native Android edit field each time a Forms
 * Entry is attached and its control exists.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class FormEntryRenderer : EntryRenderer
	{
		public FormEntryRenderer (Context context) : base (context)
		{}

		protected override void OnElementChanged (ElementChangedEventArgs<Entry> args)
		{
			base.OnElementChanged (args);
			if ((Control != null) && (args.NewElement != null))
			{
				Control.Gravity = Android.Views.GravityFlags.Right;
			}

		}
	}
}
