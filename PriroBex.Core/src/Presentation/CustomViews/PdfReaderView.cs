/*
 * WebView that fills its parent and carries the PDF path as a bindable property. This class only
 * stores the path and does not read it itself.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.CustomViews
{
    public class PdfReaderView : WebView
    {
        /// <summary>
        /// Defaults to null and binds one way, from source to view.
        /// </summary>
        public static readonly BindableProperty PdfDocumentFilePathProperty = BindableProperty.Create (
                    propertyName: "PdfDocumentFilePath",
                    returnType: typeof (string),
                    declaringType: typeof (PdfReaderView),
                    defaultValue: null,
                    defaultBindingMode: BindingMode.OneWay);

        public string PdfDocumentFilePath {
            get { return (string)GetValue (PdfDocumentFilePathProperty); }
            set { SetValue (PdfDocumentFilePathProperty, value); }
        }

        /// <summary>
        /// The path given here sets the property, so it can still be changed through a binding
        /// later.
        /// </summary>
        public PdfReaderView(string pdfDocumentFilePath)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;

            PdfDocumentFilePath = pdfDocumentFilePath;
        }
    }
}
