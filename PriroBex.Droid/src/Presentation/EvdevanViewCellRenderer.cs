/*
 * Adds nothing to ViewCellRenderer; cells render exactly as the base renderer draws them.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation
{
	public class EvdevanViewCellRenderer : ViewCellRenderer
	{
		public EvdevanViewCellRenderer ()
		{
		}
	}
}
