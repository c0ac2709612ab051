/*
 * Android clipboard access for the shared code. Each call fetches the system ClipboardManager from
 * the Forms context, then writes or reads plain text. On copy it can also show a short toast.
 */
using Android.Content;
using PriroBex.Core.Dependencies;
using Xamarin.Forms;

namespace PriroBex.Droid
{
    public class ClipboardService_Android : IClipboardService
    {
        public ClipboardService_Android()
        {
        }

        public void CopyToClipboard(string text, string copiedToastText = null)
        {
            var cm = (ClipboardManager)Forms.Context.GetSystemService(Context.ClipboardService);
            cm.Text = text;
            if(copiedToastText != null)
            {
                Android.Widget.Toast.MakeText(Forms.Context, copiedToastText, Android.Widget.ToastLength.Short).Show();
            }
        }

        public string GetStringFromClipboard()
        {
            var cm = (ClipboardManager)Forms.Context.GetSystemService(Context.ClipboardService);
            // Returns null, not an empty string, when the clipboard holds no text, so callers can
            // tell the two cases apart.
            return cm.HasText ? cm.Text : null;
        }
    }
}
