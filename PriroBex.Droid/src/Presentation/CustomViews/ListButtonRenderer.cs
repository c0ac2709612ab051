/*
 * Styles a Forms button like the clickable variant, with the buttonBG background and no forced
 * capitals, but makes the native view non-clickable.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.Core.Content;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class ListButtonRenderer : ButtonRenderer
	{
		public ListButtonRenderer (Context context) : base (context)
		{}

		protected override void OnElementChanged (ElementChangedEventArgs<Button> args)
		{
			base.OnElementChanged (args);
			if ((Control != null) && (args.NewElement != null))
			{
				var btnCustom = Control;
				btnCustom.Background = ContextCompat.GetDrawable(base.Context, Resource.Drawable.buttonBG);
				// The native view no longer takes taps itself.
				btnCustom.Clickable = false;
				btnCustom.SetAllCaps(false);
			}

		}
	}
}
