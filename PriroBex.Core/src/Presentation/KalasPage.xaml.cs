/*
 * Shows a PDF program fetched by KalasService and switches between a loading view, an error view
 * with a retry button, and a content view. LoadAsync gets the document path, stores it in
 * _DocumentPath and fills the content area. It uses an in-app PdfReaderView, or on Android older
 * than KitKat a disclaimer with a button that hands the file to an external app. That button and,
 * on KitKat or later, a toolbar item both call the parameterless OnOpenButtonClicked, which reads
 * _DocumentPath and turns failures into an alert through HandleExceptionAsync.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PriroBex.Core;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class KalasPage : DetailPageBase
    {
        /// <summary>
        /// Set by LoadAsync when the service call returns; a thrown exception leaves the previous
        /// value, and a null result clears it.
        /// </summary>
        private string _DocumentPath;

        public KalasPage()
            : base(addLoginToolbarItems: true)
        {
            InitializeComponent();

            var tryAgainButton = UiUtil.CreateMediumButton(PriroBexResources.Action_TryAgain);
            // Disabling the button during the reload stops repeated taps from starting overlapping
            // LoadAsync calls.
            tryAgainButton.Clicked += async (sender, e) =>
            {
                tryAgainButton.IsEnabled = false;
                await LoadAsync();
                tryAgainButton.IsEnabled = true;
            };

            _TryAgainButtonLayout.Children.Add(tryAgainButton);

            // The toolbar shortcut is added only on Android KitKat or later; older Android gets
            // the in-page button from ViewForOldAndroid instead.
            if (Device.OS == TargetPlatform.Android && ServiceFactory.Instance.CompatibilityService.IsAndroidSdkOrLater(BuildVersionCodes.Kitkat))
            {
                _OpenPdfToolbarItem = new ToolbarItem(PriroBexResources.Kalas_Label_OpenPdfProgram, "ic_launch_white.png", async () =>
                {
                    // The flag drops taps that arrive while an open is still running, and finally
                    // restores it even if opening throws.
                    if (_OpenPdfToolbarItemEnabled)
                    {
                        _OpenPdfToolbarItemEnabled = false;
                        try
                        {
                            await OnOpenButtonClicked();
                        }
                        finally
                        {
                            _OpenPdfToolbarItemEnabled = true;
                        }
                    }
                });
                ToolbarItems.Add(_OpenPdfToolbarItem);
            }

            // Not awaited, so the constructor returns while the page still shows the loading view.
            LoadAsync().Forget();
        }

        private ToolbarItem _OpenPdfToolbarItem;
        private bool _OpenPdfToolbarItemEnabled = true;
        /// <summary>
        /// Assigned only by ViewForOldAndroid, so it stays null wherever the PDF reader view is
        /// used.
        /// </summary>
        private Button _Button;

        private async Task LoadAsync()
        {
            // Resetting to the loading state first hides an earlier error while a retry is in
            // progress.
            _LoadingViewLayout.IsVisible = true;
            _ErrorViewLayout.IsVisible = false;
            _ContentLayout.IsVisible = false;

            string documentPath = null;

            try
            {
                // Any exception is swallowed below; documentPath then stays null and the error
                // view with the retry button is shown.
                documentPath = await ServiceFactory.Instance.KalasService.GetKalasPdfProgramIfNeededAsync();
                _DocumentPath = documentPath;
            }
            catch (Exception)
            {
            }

            _LoadingViewLayout.IsVisible = false;

            if (documentPath != null)
            {
                // Old content is removed before adding the viewer so that a reload does not stack
                // a second one.
                ServiceFactory.Instance.CompatibilityService.ClearWebViewCaches();
                _ContentLayout.IsVisible = true;
                _ContentLayout.Children.Clear();
                if (Device.OS == TargetPlatform.Android && !ServiceFactory.Instance.CompatibilityService.IsAndroidSdkOrLater(BuildVersionCodes.Kitkat))
                {
                    _ContentLayout.Children.Add(ViewForOldAndroid(documentPath));
                }
                else
                {
                    _ContentLayout.Children.Add(new PdfReaderView(documentPath));
                }
            }
            else
            {
                _ErrorViewLayout.IsVisible = true;
            }
        }

        private async void OnOpenButtonClicked(object sender, EventArgs eventArgs)
        {
            _Button.IsEnabled = false;

            try
            {
                await OnOpenButtonClicked();
            }
            finally
            {
                _Button.IsEnabled = true;
            }
        }


        private async Task OnOpenButtonClicked()
        {
            if (string.IsNullOrEmpty(_DocumentPath))
            {
                return;
            }

            Exception failure = null;
            try
            {
                // Failures arrive two ways: thrown from OpenPdfFile and handled by the catch
                // blocks below, or passed to errorAction, which ignores a null exception. Either
                // way the failure is logged, reported as a warning and shown in an alert.
                ServiceFactory.Instance.CompatibilityService.OpenPdfFile("kalas_program.pdf", _DocumentPath, PriroBexResources.Kalas_Message_ChooseAnApplicationToOpenPDF, errorAction: async exception =>
                {
                    if (exception != null)
                    {
                        ServiceFactory.Instance.LogService.WLog("Failed to open PDF file", exception, LogTag.GENERAL);
                        exception.Report(Severity.Warning);
                        await HandleExceptionAsync(exception);
                    }
                });
            }
            catch (OpenPdfFileException e)
            {
                failure = e;
                ServiceFactory.Instance.LogService.WLog(e.Message, e, LogTag.GENERAL);
                e.Report(Severity.Warning);
            }
            catch (Exception e)
            {
                failure = e;
                ServiceFactory.Instance.LogService.WLog("Failed to open PDF file", e, LogTag.GENERAL);
                e.Report(Severity.Warning);
            }

            if (failure != null)
            {
                await HandleExceptionAsync(failure);
            }
        }

        /// <summary>
        /// Fallback for Android below KitKat: two disclaimer labels and a centred large button
        /// wired to OnOpenButtonClicked, kept in _Button so the handler can disable it.
        /// </summary>
        private View ViewForOldAndroid(string documentPath)
        {
            var sl = new StackLayout()
            {
                Padding = new Thickness(32, 16)

            };
            sl.Children.Add(new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = PriroBexResources.Kalas_Message_PdfOldAndroidDisclaimer1,
            });

            sl.Children.Add(new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = PriroBexResources.Kalas_Message_PdfOldAndroidDisclaimer2
            });

            _Button = UiUtil.CreateLargeButton(PriroBexResources.Kalas_Label_OpenPdfProgram);
            _Button.HorizontalOptions = LayoutOptions.Center;
            _Button.Clicked += OnOpenButtonClicked;
            var buttonLayout = new StackLayout()
            {
                Padding = new Thickness(0,16),
                Children = {_Button}
            };
            sl.Children.Add(buttonLayout);

            return sl;
        }

        private async Task HandleExceptionAsync(Exception fault)
        {
            string message = PriroBexResources.Kalas_Error_FailedToOpenPdfProgram;

            // Starts from the generic message and refines it only for OpenPdfFileException
            // reasons. NoApplicationHandlesPdf selects the no-suitable-application text, while
            // another exception type or an unlisted reason keeps the generic one.
            if (fault is OpenPdfFileException)
            {
                switch ((fault as OpenPdfFileException).Reason)
                {
                    case OpenPdfFileExceptionReason.FailedToCopyToExternalStorage:
                        message = PriroBexResources.Kalas_Error_FailedToOpenPdfProgramFailedToCopyToExternalStorage;
                        break;
                    case OpenPdfFileExceptionReason.NoApplicationHandlesPdf:
                        message = PriroBexResources.Kalas_Error_FailedToOpenPdfProgramNoSuitableApplication;
                        break;
                    case OpenPdfFileExceptionReason.FailedToCopyToExternalStorageAccessDenied:
                        message = PriroBexResources.Kalas_Error_FailedToOpenPdfProgramAccessDeniedToExternalStorage;
                        break;
                    default:
                        break;
                }
            }

            await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, message, PriroBexResources.Button_Ok);
        }

        /// <summary>
        /// Returns a web view that loads the program through an online document viewer, with the
        /// document address URL-encoded as a query parameter.
        /// </summary>
        private View ViewForOldAndroidUsingGoogleDocs()
        {   
            var webView = new EvdevanWebView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = EvdevanColors.EVDEVAN_SECONDARY_PURPLE,
                Source = "https://docs.google.com/gview?embedded=true&url=" + WebUtility.UrlEncode("https://campus.example/Resources/kalas_program.pdf")
            };
            webView.Navigating += (sender, e) => {
                // StartsWith("http") matches both http and https links. These open in the device
                // browser, and the in-view navigation is cancelled even when opening fails and the
                // error is reported.
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    catch (Exception exception)
                    {
                        exception.Report(Severity.Error);
                    }
                    e.Cancel = true;
                }
            };
            return webView;
        }
    }
}
