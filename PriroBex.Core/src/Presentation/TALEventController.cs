/*
 * Runs the booking and unbooking of an exam computer for an event on behalf of a page. It wraps
 * the TAL service call in a loading indicator and turns the result code or exception into an alert
 * shown on that page. Both methods pass any event the service returns to the caller's update
 * callback so the caller can refresh its state. Booking reports success as a bool, while unbooking
 * first asks the user to confirm and then drives the caller's optional reload callbacks.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TALEventController
    {
        /// <summary>
        /// Returns true only for a result code of Ok, and only after the user has dismissed the
        /// success alert; every other path, exceptions included, shows an error alert and returns
        /// false.
        /// </summary>
        public static async Task<bool> BookComputerAsync(Page src, TALEventLight talEvent, Action<TALEventLight> updateTalEvent)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("");
                TALEventComputerBookingResult talResult;
                try
                {
                    talResult = await ServiceFactory.Instance.TALService.BookComputerAsync(talEvent.EventId);
                }
                finally
                {
                    // Hiding in finally removes the spinner even when the service call throws,
                    // before the outer catch shows its alert.
                    UserDialogs.Instance.HideLoading();
                }

                var success = false;

                string errorMessage = null;
                // Two codes share the contact-administration text, a missing computer gets its own
                // text, and InternalError or any unlisted code falls to the unknown-error text.
                switch (talResult.ResultCode)
                {
                    case TALEventComputerBookingResultCode.Ok:
                        success = true;
                        break;
                    case TALEventComputerBookingResultCode.ErrorBookedNotAllowed:
                        errorMessage = PriroBexResources.Message_TalRequestComputerErrorContactAdministration;
                        break;
                    case TALEventComputerBookingResultCode.ErrorNoComputerAvailable:
                        errorMessage = PriroBexResources.Message_TalRequestComputerDidFailNoComputerAvailable;
                        break;
                    case TALEventComputerBookingResultCode.ErrorContactExaminationService:
                        errorMessage = PriroBexResources.Message_TalRequestComputerErrorContactAdministration;
                        break;
                    case TALEventComputerBookingResultCode.InternalError:
                    default:
                        // Ok, we have to indicate unknown error
                        errorMessage = PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                        break;
                }

                if (talResult.TALEvent != null)
                {
                    // Replacing the local copy makes the success text below use the returned
                    // event's course and test codes rather than those of the event that was sent.
                    talEvent = talResult.TALEvent;
                    updateTalEvent?.Invoke(talResult.TALEvent);
                }

                Task confirmationTask = null;

                if (success)
                {
                    confirmationTask = src.DisplayAlert("Ok", LocUtil.Format(PriroBexResources.Message_TalRequestComputerDidSucceedFormat, new object[] { talEvent.CourseCode, talEvent.TestCode }), PriroBexResources.Button_Ok);
                }
                else
                {
                    errorMessage = errorMessage ?? PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                    confirmationTask = src.DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);
                }

                if (confirmationTask != null)
                {
                    // Awaiting the alert holds back the return until the user closes it, so the
                    // caller reacts, for example by closing its page, only afterwards.
                    await confirmationTask;
                }

                return success;
            }
            catch (Exception e)
            {
                // Exceptions from the service call, from reading a null result or from the alerts
                // end here. HTTP client errors get their message from HttpUtil and all others get
                // the unknown-error text, and the exception is passed on at Warning severity
                // before the alert is shown.
                string alertMessage;
                var hce = e as HttpClientException;
                if (hce != null)
                {
                    HttpUtil.HandleAppProxyHttpClientException(hce, out alertMessage);
                }
                else
                {
                    alertMessage = PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                }
                HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
                await src.DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, alertMessage, PriroBexResources.Button_Ok);
            }

            return false;
        }

        public static async Task UnbookComputerAsync(Page src, TALEventLight talEvent, Action<TALEventLight> updateTalEvent, Action reloadButtons = null, Action reloadViewAction = null)
        {
            var confirmUnbookMessage = LocUtil.Format(PriroBexResources.Message_TalRequestComputerConfirmUnbookFormat, new object[] { talEvent.CourseCode, talEvent.TestCode });

            // DisplayAlert returns true for the Ok button; on cancel only reloadButtons runs and
            // no request is sent.
            if (!await src.DisplayAlert(PriroBexResources.Label_PleaseNote, confirmUnbookMessage, PriroBexResources.Button_Ok, PriroBexResources.Action_Cancel))
            {
                reloadButtons?.Invoke();
                return;
            }

            // The exception is kept and handled after the try block, so the error alert is raised
            // outside the catch.
            Exception faulted = null;

            try
            {
                UserDialogs.Instance.ShowLoading("");
                TALEventComputerUnbookingResult talResult;
                try
                {
                    talResult = await ServiceFactory.Instance.TALService.UnbookComputerAsync(talEvent.EventId);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }

                var success = false;
                // Set only for ErrorBookedNotAllowed, which asks the caller to reload its whole
                // view as well as its buttons; that code still shows the unknown-error text.
                var shouldReloadView = false;

                string errorMessage = null;
                switch (talResult.ResultCode)
                {
                    case TALEventComputerUnbookingResultCode.Ok:
                        success = true;
                        break;
                    case TALEventComputerUnbookingResultCode.ErrorBookedNotAllowed:
                        errorMessage = PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                        shouldReloadView = true;
                        break;
                    case TALEventComputerUnbookingResultCode.InternalError:
                    default:
                        errorMessage = PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                        break;
                }

                if (talResult.TALEvent != null)
                {
                    talEvent = talResult.TALEvent;
                    updateTalEvent?.Invoke(talResult.TALEvent);
                }

                Task confirmationTask = null;

                if (success)
                {
                    confirmationTask = src.DisplayAlert("Ok", LocUtil.Format(PriroBexResources.Message_TalRequestComputerUnbookDidSucceedFormat, new object[] { talEvent.CourseCode, talEvent.TestCode }), PriroBexResources.Button_Ok);
                    // reloadButtons runs after updateTalEvent, so the buttons can be rebuilt from
                    // the returned event, and it runs before the alert is awaited, so they change
                    // while the alert is still up.
                    reloadButtons?.Invoke();
                }
                else
                {
                    errorMessage = errorMessage ?? PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                    confirmationTask = src.DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok);
                    reloadButtons?.Invoke();
                }

                // reloadViewAction likewise runs before the alert is awaited.
                if (shouldReloadView)
                {
                    reloadViewAction?.Invoke();
                }

                if (confirmationTask != null)
                {
                    await confirmationTask;
                }
            }
            catch (Exception e)
            {
                faulted = e;
            }

            if (faulted != null)
            {
                string alertMessage;
                var hce = faulted as HttpClientException;
                if (hce != null)
                {
                    HttpUtil.HandleAppProxyHttpClientException(hce, out alertMessage);
                }
                else
                {
                    alertMessage = PriroBexResources.Message_TalRequestComputerErrorUnknownError;
                }
                HttpUtil.HandleExceptionAfterHttpRequest(faulted, Severity.Warning);
                // Buttons are reset on this path as well, before the error alert is shown.
                reloadButtons?.Invoke();
                await src.DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, alertMessage, PriroBexResources.Button_Ok);
            }
        }
    }
}
