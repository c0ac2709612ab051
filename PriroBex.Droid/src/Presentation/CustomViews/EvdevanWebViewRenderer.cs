/*
 * Renders a Forms WebView natively, turning on JavaScript in the Android WebView once an element
 * is attached and its native control exists.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class EvdevanWebViewRenderer : WebViewRenderer
	{
		public EvdevanWebViewRenderer (Context context) : base (context)
		{}

		protected override void OnElementChanged (ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged (e);
			if ((Control != null) && (e.NewElement != null))
			{
				Control.Settings.JavaScriptEnabled = true;
			}

		}
	}
}
