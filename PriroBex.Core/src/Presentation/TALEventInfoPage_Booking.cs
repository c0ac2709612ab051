/*
 * Books and unbooks the page's exam through the TAL service and adds an exam reminder to the
 * device calendar. RegisterForEventAsync turns each booking result code into flags and a message,
 * then shows an alert or moves to a follow-up page. Those pages include prebooking text entry,
 * prebooking details, special needs and a list of suggested events. Prebook confirmations call
 * RegisterForEventAsync again with prebook flags, so one user action can make several service
 * calls. Errors from the service are caught and shown once at the end of each flow. The reminder
 * code parses the registration start date and checks calendar permission, adding the event
 * directly, after a permission request, or through a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Evdevan.Campusbuss.Model;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using PriroBex.Core.Presentation;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using AlbeNor.Model.API;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    #region Booking & Unbooking
    public partial class TALEventInfoPage
    {
        /// <summary>
        /// Exam already loaded! Avoid using loading on this call add param otherwise.
        /// </summary>
        /// <returns>The for event async.</returns>
        /// <param name="talEvent">Selected tal event.</param>
        private async Task RegisterForEventAsync(TALEvent talEvent, bool prebook = false, bool prebookNotRegistered = false, bool prebookMissingPrerequisites = false, string prebookMessage = "")
        {
            // Any exception from the whole flow is stored here and handled once after the try
            // blocks. HTTP client errors get their own message there.
            Exception faulted = null;
            try
            {
                // The loading indicator covers only the API call. The finally hides it even when
                // the call throws.
                UserDialogs.Instance.ShowLoading("");
                TALEventBookingResult bookingResult;
                try
                {
                    // The prebook flags and message go to the service unchanged. They are set only
                    // by the recursive calls further down.
                    bookingResult = await ServiceFactory.Instance.TALService.RegisterExamAsync(talEvent, prebook, prebookNotRegistered, prebookMissingPrerequisites, prebookMessage); // Registration api call
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }

                // 'Short' / 'shortand' all functions.
                Func<string, Task> doPrebookWithMessage = async (text) =>
                {
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        await RegisterForEventAsync(talEvent, false, true, false, text);
                    }
                };
                // Same as above, but it sets the missing-prerequisites flag instead.
                Func<string, Task> doPrebookMissingWithMessage = async (text) =>
                {
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        await RegisterForEventAsync(talEvent, false, false, true, text);
					}
                };

                // Config may be null. Every use below is null-conditional, so the resource strings
                // are used whenever config text is missing.
                var config = (await ServiceFactory.Instance.ConfigService.GetConfigAsync())?.TalConfig;

                bool isDone = false;
                bool isDonePrebook = false;
                bool isDonePrebookNotRegistered = false;
                bool isDonePrebookMissingPrerequisites = false;
                bool cantRegister = false;
                // Used only on plain success. False switches the alert to a "please note" text
                // that mentions only the course code.
                bool prebookRegistered = bookingResult.Registered;
                bool canPrebook = false;
                bool canPrebookNotRegistered = false;
                bool canPrebookMissingPrerequisites = false;
                bool showSuggestions = false;
                string message = null;

                // Catch all error cases.
                var resultCode = bookingResult.ResultCode;
                // Turns each result code into at most one action flag plus a message. For example,
                // ErrorBookedMaxPlats with at least one suggested event sets showSuggestions. With
                // no suggestions it sets canPrebook.
                switch (resultCode)
                {
                    case TALEventBookingResultCode.DoneBookedStudent:
                        isDone = true;
                        break;
                    case TALEventBookingResultCode.ErrorExaminationIsCancelled:
                        message = PriroBexResources.Message_TalBookingErrorExamIsCancelled;
                        cantRegister = true;
                        break;
                    // Only the cancelled, too-early and too-late cases set cantRegister. That flag
                    // triggers a full view rebuild below.
                    case TALEventBookingResultCode.ErrorExaminationIsToEarlyForBooking:
                        message = PriroBexResources.Message_TalBookingErrorTooEarlyForBooking;
                        cantRegister = true;
                        break;
                    case TALEventBookingResultCode.ErrorExaminationIsToLateforBooking:
                        // The switch formats messages from the event held before the service's
                        // updated event replaces it below.
                        message = LocUtil.Format(PriroBexResources.Message_TalBookingErrorTooLateForBooking, _TalEvent.CourseCode, _TalEvent.TestCode);
                        cantRegister = true;
                        break;
                    case TALEventBookingResultCode.ErrorAlreadyBookedWithOtherCodes:
                        message = PriroBexResources.Message_TalBookingErrorAlreadyBookedWithOtherCodes;
                        break;
                    case TALEventBookingResultCode.ErrorBookedLimited:
                        message = PriroBexResources.Message_TalBookingErrorOnlyOneAllowed;
                        // Only the first limiting event is named in the message, even if several
                        // are returned.
                        if ((bookingResult.LimitingTALEvents != null) && bookingResult.LimitingTALEvents.Count() > 0)
                        {
                            var limitingRegisteredEvent = bookingResult.LimitingTALEvents.First();
                            message = LocUtil.Format(PriroBexResources.Message_TalBookingErrorOnlyOneAllowedShowLimitingExams, talEvent.CourseCode, talEvent.TestCode, talEvent.FormatedDateString, talEvent.TimeFrom, talEvent.TimeTo, talEvent.Locality, limitingRegisteredEvent.CourseCode, limitingRegisteredEvent.TestCode, limitingRegisteredEvent.FormatedDateString, limitingRegisteredEvent.TimeFrom, limitingRegisteredEvent.TimeTo, limitingRegisteredEvent.Locality);
                        }
                        break;
                    case TALEventBookingResultCode.ErrorBookedMaxPlats:
                        if ((bookingResult.SuggestedTALEvents != null) && bookingResult.SuggestedTALEvents.Count() > 0)
                        {
                            showSuggestions = true;
                            message = PriroBexResources.Message_TalBookingErrorExamIsFullShowSuggestions;
						}
						else
						{
                            canPrebook = true;
                            message = PriroBexResources.Message_TalBookingErrorExamIsFullOfferPrebook;
                        }
                        break;
                    case TALEventBookingResultCode.ErrorNotRegisteredStudent:
                        var missingStudentText = PriroBexResources.Message_TalBookingErrorStudentNotRegistered;
                        // This override pattern repeats below. The config text replaces the
                        // resource string only when the localized config text is not blank.
                        if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentNotRegistered?.GetLocalizedString()))
                        {
                            missingStudentText = config.Messages.TalBookingErrorStudentNotRegistered.GetLocalizedString();
                        }
                        message = LocUtil.Format(missingStudentText, _TalEvent.CourseCode, _TalEvent.TestCode);
                        break;
                    case TALEventBookingResultCode.ErrorMissingPrerequisitesStudent:
                        var missingStudentPrequisiteText = PriroBexResources.Message_TalBookingErrorStudentMissingPrerequisites;
                        if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentMissingPrerequisites?.GetLocalizedString()))
                        {
                            missingStudentPrequisiteText = config.Messages.TalBookingErrorStudentMissingPrerequisites.GetLocalizedString();
                        }
                        message = LocUtil.Format(missingStudentPrequisiteText, _TalEvent.CourseCode, _TalEvent.TestCode);
                        break;
                    case TALEventBookingResultCode.DonePreBookedStudent:
                        isDonePrebook = true;
                        break;
                    case TALEventBookingResultCode.ConfirmPreBookedStudent:
                        canPrebook = true;
                        message = PriroBexResources.Message_TalBookingErrorExamIsFullOfferPrebook;
                        break;
                    case TALEventBookingResultCode.ConfirmPreBookNotRegisteredStudent:
                        canPrebookNotRegistered = true;
                        message = PriroBexResources.Message_TalBookingErrorStudentNotRegisteredOfferPrebook;
                        // The message ends up as the config text when it is not blank, otherwise
                        // the resource text.
                        var missingText = PriroBexResources.Message_TalBookingErrorStudentNotRegisteredOfferPrebook;
                        if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentNotRegisteredOfferPrebook?.GetLocalizedString()))
                        {
                            missingText = config.Messages.TalBookingErrorStudentNotRegisteredOfferPrebook.GetLocalizedString();
                        }
                        message = missingText;
                        break;
                    case TALEventBookingResultCode.DonePreBookedNotRegisteredStudent:
                        isDonePrebookNotRegistered = true;
                        break;
                    case TALEventBookingResultCode.ConfirmPreBookMissingPrerequisitesStudent:
                        canPrebookMissingPrerequisites = true;
                        message = PriroBexResources.Message_TalBookingErrorStudentMissingPrerequisitesOfferPrebook;
                        var missingPrerequisitesText = PriroBexResources.Message_TalBookingErrorStudentMissingPrerequisitesOfferPrebook;
                        if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentMissingPrerequisitesOfferPrebook?.GetLocalizedString()))
                        {
                            missingPrerequisitesText = config.Messages.TalBookingErrorStudentMissingPrerequisitesOfferPrebook.GetLocalizedString();
                        }
                        message = missingPrerequisitesText;
                        break;
                    case TALEventBookingResultCode.DonePreBookedMissingPrerequisitesStudent:
                        isDonePrebookMissingPrerequisites = true;
                        break;
                    case TALEventBookingResultCode.ErrorContactAdministration:
                        message = PriroBexResources.Message_TalBookingErrorContactAdministration;
                        break;
                    case TALEventBookingResultCode.ErrorTooOldVersionUpdatePrirobex:
                        message = PriroBexResources.Message_TalBookingErrorUpdatePrirobex;
                        break;
                    // InternalError and any code not listed share the generic unknown-error
                    // message.
                    case TALEventBookingResultCode.InternalError:
                    default:
                        message = PriroBexResources.Message_TalBookingErrorUnknownError;
                        break;
                }
                // Later alerts, ReloadButtons and the special-needs check all read _TalEvent, so
                // they use the service's updated event when one is returned.
                if (bookingResult.TALEvent != null)
                {
                    _TalEvent = bookingResult.TALEvent;
                }

                // Prepare resulting messages (or null if one wants to attach a prebook page instead).
                Task messageTask = null;
                // The if-else chain gives priority to done states, then prebook offers, then
                // suggestions, then the generic error alert. Only one branch runs.
                if (isDone)
                {
                    var title = PriroBexResources.Label_TalEventRegisterSuccessTitle;
                    var message2 = LocUtil.Format(PriroBexResources.Message_TalBookingBookingDidSucceedFormat, _TalEvent.CourseCode, _TalEvent.TestCode, _TalEvent.FormatedDateString, _TalEvent.Locality);
                    if (!prebookRegistered)
                    {
                        title = PriroBexResources.Label_PleaseNote;
                        message2 = LocUtil.Format(PriroBexResources.Message_TalBookingBookingDidSucceedNotRegisteredFormat, _TalEvent.CourseCode);
                    }
                    messageTask = DisplayAlert(title, message2, PriroBexResources.Button_Ok);
                    ReloadButtons();
                }
                else if (isDonePrebook)
                {
                    var message2 = LocUtil.Format(PriroBexResources.Message_TalBookingPreBookingDidSucceedFormat, _TalEvent.CourseCode, _TalEvent.TestCode);
                    messageTask = DisplayAlert(PriroBexResources.Label_InfoDialogTitle, message2, PriroBexResources.Button_Ok); // Wait for user to click
                    ReloadButtons();
                }
                else if (isDonePrebookNotRegistered)
                {
                    var successFormat = PriroBexResources.Message_TalBookingPreBookingNotRegisteredDidSucceedFormat;
                    if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingPreBookingNotRegisteredDidSucceedFormat?.GetLocalizedString()))
                    {
                        successFormat = config.Messages.TalBookingPreBookingNotRegisteredDidSucceedFormat.GetLocalizedString();
                    }
                    var message2 = LocUtil.Format(successFormat, _TalEvent.CourseCode, _TalEvent.TestCode);
                    messageTask = DisplayAlert(PriroBexResources.Label_InfoDialogTitle, message2, PriroBexResources.Button_Ok); // Wait for user to click
                    ReloadButtons();
                }
                else if (isDonePrebookMissingPrerequisites)
                {
                    var successFormat = PriroBexResources.Message_TalBookingPreBookingMissingPrerequisitesDidSucceedFormat;
                    if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingPreBookingMissingPrerequisitesDidSucceedFormat?.GetLocalizedString()))
                    {
                        successFormat = config.Messages.TalBookingPreBookingMissingPrerequisitesDidSucceedFormat.GetLocalizedString();
                    }
                    var message2 = LocUtil.Format(successFormat, _TalEvent.CourseCode, _TalEvent.TestCode);
                    messageTask = DisplayAlert(PriroBexResources.Label_InfoDialogTitle, message2, PriroBexResources.Button_Ok); // Wait for user to click
                    ReloadButtons();
                }
                else if (canPrebook)
                {
                    // The confirmation always uses the resource text, not the message chosen in
                    // the switch. Accepting calls this method again with prebook true and an empty
                    // message.
                    var doPrebook = await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalBookingErrorExamIsFullOfferPrebook, PriroBexResources.Action_SendToExaminationServiceOffice, PriroBexResources.Button_Cancel);
                    if (doPrebook)
                    {
                        await RegisterForEventAsync(talEvent, true); // Automatic prebook without prompting the user for text.
                    }
                }
                else if (canPrebookNotRegistered)
                {
                    var message2 = PriroBexResources.Message_TalBookingErrorStudentNotRegisteredOfferPrebook;
                    if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentNotRegisteredOfferPrebook?.GetLocalizedString()))
                    {
                        message2 = config.Messages.TalBookingErrorStudentNotRegisteredOfferPrebook.GetLocalizedString();
                    }
                    // The hint is null unless the config carries V2 messages. See GetMessageHint.
                    var hint = GetMessageHint(config);
                    // The page gets doPrebookWithMessage, which makes the follow-up booking call
                    // once the user submits text.
                    var prebookPage = new TALEventPrebookPage(talEvent, PriroBexResources.Label_ErrorDialogTitle, message2, hint, PriroBexResources.Action_SendToExaminationServiceOffice, PriroBexResources.Button_Cancel, 4000, Keyboard.Text, doPrebookWithMessage);
                    await Navigation.PushModalAsync(new EvdevanNavPage(prebookPage));
                }
                else if (canPrebookMissingPrerequisites)
                {
                    var message2 = PriroBexResources.Message_TalBookingErrorStudentMissingPrerequisitesOfferPrebook;
                    if (!string.IsNullOrWhiteSpace(config?.Messages?.TalBookingErrorStudentMissingPrerequisitesOfferPrebook?.GetLocalizedString()))
                    {
                        message2 = config.Messages.TalBookingErrorStudentMissingPrerequisitesOfferPrebook.GetLocalizedString();
                    }
                    var hint = GetMessageHint(config);
                    var prebookPage = new TALEventPrebookPage(talEvent, PriroBexResources.Label_ErrorDialogTitle, message2, hint, PriroBexResources.Action_SendToExaminationServiceOffice, PriroBexResources.Button_Cancel, 4000, Keyboard.Text, doPrebookMissingWithMessage);
                    await Navigation.PushModalAsync(new EvdevanNavPage(prebookPage));
                }
                else if (showSuggestions)
                {
                    var showSuggestion = await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalBookingErrorExamIsFullShowSuggestions, PriroBexResources.Button_Show, PriroBexResources.Button_Cancel);
                    if (showSuggestion)
                    {
                        // The suggestions are turned into a list here. The branch condition
                        // already ensured there is at least one.
                        var examListPage = new TALStaticEventListPage(bookingResult.SuggestedTALEvents.ToList());
                        await Navigation.PushAsync(examListPage, true);
                    }
                }
                else
                {
                    // Ensures the error alert never has a null body, whichever result code led
                    // here.
                    if (message == null)
                    {
                        message = PriroBexResources.Message_TalBookingErrorUnknownError;
                    }
                    messageTask = DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, message, PriroBexResources.Button_Ok); // Wait for user to click
                }

                if (cantRegister)
                {
                    // Runs while the alert is still open, because messageTask has not been awaited
                    // yet.
                    ReloadView();
                }

                if (messageTask != null)
                {
                    // Waiting for the user to close the alert keeps the navigation below from
                    // starting on top of it.
                    await messageTask;
                }

                // Continue after showing message to user (= on exit from page).
                if (isDone && _TalEvent.CanEditSpecialNeeds)
                {
                    EditSpecialNeedsAsync().Forget();
                    return;
                }

                var preBooking = bookingResult?.TALEventPreBooking;
                // Applies only to the three prebook done states, and only when the prebooking
                // offers a computer request or special needs.
                if ((isDonePrebook || isDonePrebookNotRegistered || isDonePrebookMissingPrerequisites) && (preBooking != null) && (preBooking.CanRequestComputer || preBooking.CanSeeSpecialNeeds))
                {
                    // Closes any existing prebook modal page if existing before adding new page
                    if (Navigation.ModalStack.Any() && (Navigation.ModalStack.Last() is EvdevanNavPage) && ((Navigation.ModalStack.Last() as EvdevanNavPage).RootPage is TALEventPrebookPage))
                    {
                        await Navigation.PopModalAsync();
                    }

                    PushPreBookingPage(preBooking, true).Forget();
                    return;
                }
                preBooking = null;
                bookingResult = null;
            }
            catch (HttpClientException ex)
            {
                faulted = ex;
            }
            catch (Exception ex)
            {
                faulted = ex;
            }
            // HTTP client errors get their message from HttpUtil through the out parameter. All
            // other exceptions use the generic unknown-error text. Both kinds are passed on with
            // Warning severity.
            if (faulted != null)
            {
                string errorMsg = null;
                if (faulted is HttpClientException)
                {
                    HttpUtil.HandleAppProxyHttpClientException(faulted as HttpClientException, out errorMsg);
                }
                else
                {
                    errorMsg = PriroBexResources.Message_TalBookingErrorUnknownError;
                }
                HttpUtil.HandleExceptionAfterHttpRequest(faulted, Severity.Warning);
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMsg, PriroBexResources.Button_Ok);
            }
        }


        /// <summary>
        /// Exam already loaded! Avoid using loading on this call add param otherwise.
        /// </summary>
        /// <returns>The for event async.</returns>
        /// <param name="talEvent">Selected tal event.</param>
        private async Task UnregisterForEventAsync(TALEvent talEvent, bool prebook = false)
        {
            // Has the same structure as RegisterForEventAsync but only a done-or-error outcome,
            // with no follow-up pages.
            Exception faulted = null;
            try
            {
                UserDialogs.Instance.ShowLoading("");
                TALEventUnbookingResult bookingResult;
                try
                {
                    bookingResult = await ServiceFactory.Instance.TALService.UnregisterExamAsync(talEvent); // Unregistration api call
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }

                bool isDone = false;
                bool cantRegister = false;
                string message = null;

                var resultCode = bookingResult.ResultCode;

                // Only cancelled and too-late set cantRegister, which rebuilds the view after the
                // alert is started.
                switch (resultCode)
                {
                    case TALEventUnbookingResultCode.DoneUnbookedStudent:
                        isDone = true;
                        break;
                    case TALEventUnbookingResultCode.ErrorExaminationIsCancelled:
                        message = PriroBexResources.Message_TalUnbookingErrorExamIsCancelled;
                        cantRegister = true;
                        break;
                    case TALEventUnbookingResultCode.ErrorExaminationIsToLateforUnbooking:
                        message = LocUtil.Format(PriroBexResources.Message_TalUnbookingErrorTooLateForUnbooking, _TalEvent.CourseCode, _TalEvent.TestCode, _TalEvent.FormatedDateString, _TalEvent.Locality);
                        cantRegister = true;
                        break;
                    case TALEventUnbookingResultCode.ErrorContactAdministration:
                        message = PriroBexResources.Message_TalUnbookingErrorContactAdministration;
                        break;
                    case TALEventUnbookingResultCode.InternalError:
                    default:
                        message = PriroBexResources.Message_TalUnbookingErrorUnknownError;
                        break;
                }
                // As with booking, the returned event replaces the cached one before the buttons
                // are reloaded.
                if (bookingResult.TALEvent != null)
                {
                    _TalEvent = bookingResult.TALEvent;
                }

                Task messageTask = null;
                if (isDone)
                {
                    // The success text takes no format arguments.
                    var message2 = LocUtil.Format(PriroBexResources.Message_TalUnbookingUnbookingDidSucceed);
                    messageTask = DisplayAlert(PriroBexResources.Label_InfoDialogTitle, message2, PriroBexResources.Button_Ok);
                    ReloadButtons();
                }
                else
                {
                    if (message == null)
                    {
                        message = PriroBexResources.Message_TalUnbookingErrorUnknownError;
                    }
                    messageTask = DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, message, PriroBexResources.Button_Ok); // Wait for user to click
                }
                if (cantRegister)
                {
                    ReloadView();
                }

                // Continue after showing message to user (= on exit from page).
                if (messageTask != null)
                {
                    await messageTask;
                }
            }
            catch (HttpClientException ex)
            {
                faulted = ex;
            }
            catch (Exception ex)
            {
                faulted = ex;
            }
            // Error handling mirrors the booking flow but uses the unbooking unknown-error text.
            if (faulted != null)
            {
                string errorMsg = null;
                if (faulted is HttpClientException)
                {
                    HttpUtil.HandleAppProxyHttpClientException(faulted as HttpClientException, out errorMsg);
                }
                else
                {
                    errorMsg = PriroBexResources.Message_TalUnbookingErrorUnknownError;
                }
                HttpUtil.HandleExceptionAfterHttpRequest(faulted, Severity.Warning);
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMsg, PriroBexResources.Button_Ok);
            }
        }


        /// <summary>
        /// Delegates to TALEventController with three callbacks: take an updated event, reload the
        /// buttons, and rebuild the view. A result that is not a TALEvent keeps the current event.
        /// </summary>
        private async Task UnbookComputerAsync()
        {
            await TALEventController.UnbookComputerAsync(this, _TalEvent, (e) =>
            {
                _TalEvent = e as TALEvent ?? _TalEvent;
            }, () =>
            {
                ReloadButtons();
			}, () =>
			{
				ReloadView();
			});
        }
    }
    #endregion // Booking & Unbooking

    #region Calendar booking call section
    public partial class TALEventInfoPage
    {
		/// <summary>
		/// Adds an all-day calendar reminder tied to the event's registration start. Every failure
		/// is logged or reported, and none reaches the caller.
		/// </summary>
		private async Task AddBookExamReminderAsync(TALEvent talEvent)
		{
			try
			{
				var title = string.Format(PriroBexResources.Message_TalAddEventTitleFormat, talEvent.CourseCode, talEvent.TestCode);
				var description = string.Format(PriroBexResources.Message_TalAddEventDescriptionFormat, talEvent.CourseCode, talEvent.TestCode);
				DateTime start;
				// RegistrationStartDate must be an eight-digit year-month-day string under the
				// invariant culture. Anything else shows an alert, reports a warning and adds
				// nothing.
				if (!DateTime.TryParseExact(talEvent.RegistrationStartDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out start))
				{
					await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalNoExamSuggestion, PriroBexResources.Button_Ok);
					ReportUtil.Report(new Exception("Failed to parse RegistrationStartDate='" + talEvent.RegistrationStartDate + "'"), Severity.Warning);
					return;
				}
				// The reminder is placed one day after the parsed registration start.
				start = start.AddDays(1); // To avoid the problem that start date equals today, then events occurs to the past, so add a dayv.

				// Lists calendars and lets the user pick one, then adds the event. This can run
				// from the permission callback, so its alerts are posted to the main thread.
				Func<Task> addCalendarEvent = async () =>
				{
					List<Calendar> calendars;
					ICompatibilityService compatibilityService = DependencyService.Get<ICompatibilityService>();
					Calendar calendar = null;
					try
					{
						calendars = compatibilityService.GetCalendars();

						// On android, only select between phone calendars?
						if (Device.RuntimePlatform == "Android")
						{
							// On Android the choice narrows to primary calendars only when at
							// least one exists. Otherwise every calendar stays in the list.
							if (calendars.Any(c => (c as AndroidCalendar)?.IsPrimary ?? false))
							{
								calendars = calendars.Where(c => (c as AndroidCalendar)?.IsPrimary ?? false).ToList();
							}
						}

						// Let user choose calendar.
						if (calendars.Count > 1)
						{
							// Ask user to choose a calendar
							string selectedAction, cancelAction = PriroBexResources.Action_Cancel;
							// The action sheet lists calendar names. Cancelling or dismissing
							// returns without adding anything.
							selectedAction = await DisplayActionSheet(PriroBexResources.Message_TalCalendarAddEventChooseCalendar, cancelAction, null, calendars.Select(c => c.CalendarName).ToArray());

							if (selectedAction == null || selectedAction == cancelAction)
							{
								return;
							}

							// User choosed one, find it.
							calendar = calendars.FirstOrDefault(c => c.CalendarName == selectedAction);
							// If the chosen name matches no calendar, the first calendar is used.
							if (calendar == null)
							{
								calendar = calendars.FirstOrDefault();
							}
						}
						else
						{
							// With one calendar it is used directly. With none, calendar stays
							// null.
							calendar = calendars.FirstOrDefault();
						}
						calendars = null;
					}
					catch (Exception ex)
					{
						// If listing fails, calendar stays null and the add below still runs with
						// it.
						ServiceFactory.Instance.LogService.WLog("Could not list calendars, " + ex.Message, ex, LogTag.GENERAL);
						ReportUtil.Report(ex, Severity.Warning, "AddBookExamReminderAsync.listCalendars");
					}

					try
					{
						AddCalendarEventResult addEventResult = compatibilityService.AddCalendarAllDayEvent(calendar, title, description, start);

						if (!addEventResult.Success)
						{
							ServiceFactory.Instance.LogService.WLog("Failed to add calendar event: " + addEventResult.Error, LogTag.GENERAL);
							var errorMessage = PriroBexResources.Message_TalCalendarAddEventErrorMessage + " " + (!string.IsNullOrWhiteSpace(addEventResult.Error) ? addEventResult.Error : PriroBexResources.Error_Unknown);
							Device.BeginInvokeOnMainThread(async () => await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok));
						}
						else
						{
							// The success text names the calendar when the result reports one,
							// otherwise it ends with a period.
							var successMessage = !string.IsNullOrWhiteSpace(addEventResult.CalendarName) ? PriroBexResources.Message_TalCalendarAddEventSuccessMessage + " '" + addEventResult.CalendarName + "'" : PriroBexResources.Message_TalCalendarAddEventSuccessMessage + ".";
							Device.BeginInvokeOnMainThread(async () => {
								await DisplayAlert("OK", successMessage, PriroBexResources.Button_Ok);
								// The calendar app opens only after the user closes the success
								// alert.
								compatibilityService.OpenCalendarAppAt(addEventResult);
							});
						}
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.WLog("Could not add calendar reminder, " + ex.Message, ex, LogTag.GENERAL);
						ReportUtil.Report(ex, Severity.Warning, "AddBookExamReminderAsync.addCalendarEvent");
						Device.BeginInvokeOnMainThread(async () => await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalCalendarAddEventErrorMessage + " " + PriroBexResources.Error_Unknown, PriroBexResources.Button_Ok));
					}

				};

				// Used only on platforms other than iOS, when calendar permission is not granted.
				Action fallbackAddCalendarEvent = () =>
				{
					try
					{
						ICompatibilityService compatibilityService = DependencyService.Get<ICompatibilityService>();
						compatibilityService.FallbackAddCalendarAllDayEvent(title, description, start);
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.WLog("Could not add calendar reminder (fallback), " + ex.Message, ex, LogTag.GENERAL);
						ReportUtil.Report(ex, Severity.Warning, "AddBookExamReminderAsync.fallbackAddCalendarEvent");
					}
				};

				IPermissionService permissionService = DependencyService.Get<IPermissionService>();
				// With permission already granted, the event is added directly and no request is
				// made.
				if (permissionService.IsCalendarPermissionEnabled()) // Ok, goto fast setup below.
				{
					await addCalendarEvent();
					return;
				}

				// Use default DependencyService version as iOS does not require permission.
				var alertDisplayed = false;
				// An already denied permission shows the alert here, but the request below is
				// still made. The flag keeps iOS from showing the same alert again in the
				// callback.
				if (permissionService.IsCalendarPermissionDenied())
				{
					alertDisplayed = true; // Do not display alert twice, this here or on timer.
					await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalCalendarDeniedPermissionErrorMessage, PriroBexResources.Button_Ok);
				}
				// The callback runs after this method has returned, so its work is posted to the
				// main thread.
				permissionService.RequestCalendarPermission(CheckCalendarMessages.Default, async (granted, error) =>
				{
					if (granted)
					{
						Device.BeginInvokeOnMainThread(async () => await addCalendarEvent());
					}
					else
					{
						if (Device.RuntimePlatform == "iOS")
						{
							if (!alertDisplayed)
							{
								Device.BeginInvokeOnMainThread(async () => await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, PriroBexResources.Message_TalCalendarDeniedPermissionErrorMessage, PriroBexResources.Button_Ok));
							}
						}
						else
						{
							fallbackAddCalendarEvent();
						}
					}
				});
			}
			catch (Exception ex)
			{
				// The outer catch only logs and reports. The user sees no alert for these
				// failures.
				ServiceFactory.Instance.LogService.WLog("Could not add calendar reminder or request permissions, " + ex.Message, ex, LogTag.GENERAL);
				ReportUtil.Report(ex, Severity.Warning, "AddBookExamReminderAsync.main");
			}
		}

		/// <summary>The placeholder of the pre-booking message, from the config's V2 messages when it has them.</summary>
		string GetMessageHint(AlbeNor.Model.API.TAL.TALConfigDTO config)
		{
			// Returns null when config or Messages is null, when Messages is not TalMessagesV2, or
			// when the hint is missing.
			return (config?.Messages as AlbeNor.Model.API.TAL.TalMessagesV2)?.TalBookingSendPrebookMessageHint?.GetLocalizedString();
		}
	}
	#endregion // Calendar booking call section
}
