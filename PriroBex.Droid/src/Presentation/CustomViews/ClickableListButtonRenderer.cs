/*
 * Renders a Forms button natively with the buttonBG drawable as its background and mixed-case text
 * instead of Android's default all caps.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.Core.Content;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class ClickableListButtonRenderer : ButtonRenderer
    {

        public ClickableListButtonRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // Runs only when a native view exists and an element is being attached, not detached.
            if ((Control != null) && (e.NewElement != null))
            {
                var btnCustom = Control;
                btnCustom.Background = ContextCompat.GetDrawable(base.Context, Resource.Drawable.buttonBG);
                btnCustom.SetAllCaps(false);
            }
        }
    }
}
