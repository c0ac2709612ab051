/*
 * Shows a PdfReaderView's document in the pdf.js viewer page bundled in the app's assets, passing
 * the PDF's path to that page as a query parameter.
 */
using System.Net;
using Android.Content;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class PdfReaderRenderer : WebViewRenderer
    {
        public PdfReaderRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if ((Element != null) && (e.NewElement != null))
            {
                var formsWebView = Element as PdfReaderView;
                Control.Settings.AllowUniversalAccessFromFileURLs = true;
                // Encoding keeps the path a single query value; for example, a space becomes '+'
                // and '/' becomes '%2F'.
                Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html?file={WebUtility.UrlEncode(formsWebView.PdfDocumentFilePath)}");
            }
        }
    }
}
