/*
 * Shows the details of one exam event and hosts the actions a student can take on it, with its
 * booking and layout code kept in the other parts of this partial class. The page is built either
 * from a full TALEvent or from TALEventMetadata alone. Each time it appears, it fetches the event
 * again by id and then builds the GUI. If nothing could be loaded, it shows an empty layout.
 * Button handlers are synchronous wrappers that start the async booking flows without awaiting
 * them.
 */
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public partial class TALEventInfoPage : DetailPageBase
	{
		/// <summary>
		/// Current event the page renders and books against. The booking code replaces it with the
		/// event returned by the service after each call.
		/// </summary>
		private TALEvent _TalEvent;
		/// <summary>
		/// Id source for the reload in DelayedLoadViewAsync. The TALEvent constructor sets it too,
		/// since a TALEvent is assignable here.
		/// </summary>
		private TALEventMetadata _TalEventMetadata;
		/// <summary>
		/// The two button rows and every button layout below are created once and then updated in
		/// place by CreateOrReloadActionButtons. That lets ReloadButtons refresh them without
		/// rebuilding the page.
		/// </summary>
		private StackLayout _ActionButtonsLayout;
		private StackLayout _ActionButtonsLayout2;
		private StackLayout _RegisterButtonLayout;
		private Button _RegisterButton;
		private StackLayout _UnregisterButtonLayout;
		private Button _UnregisterButton;
		private StackLayout _SpecialNeedsButtonLayout;
		private Button _SpecialNeedsButton;
		private StackLayout _BookComputerButtonLayout;
		private Button _BookComputerButton;
		private StackLayout _UnbookComputerButtonLayout;
		private Switch _UnbookComputerButton;
		private StackLayout _AddBookExamReminderLayout;
		private Button _AddBookExamReminderButton;
		private EvenInfoLabel _RegistrationPeriodLabel;
		private StackLayout _RegistrationPeriodLabelButtonLayout;

		public TALEventInfoPage(TALEvent talEvent) : base(true)
		{
			_TalEvent = talEvent;
			_TalEventMetadata = talEvent;
		}

		public TALEventInfoPage(TALEventMetadata talEventMetadata) : base(true)
		{
			_TalEventMetadata = talEventMetadata;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Not awaited, so OnAppearing returns before the service call completes. The reload
			// runs again every time the page reappears.
			DelayedLoadViewAsync().Forget();
		}

		private async Task DelayedLoadViewAsync()
		{
			if (_TalEventMetadata != null)
			{
				var loadedEvent = await ServiceFactory.Instance.TALService.GetTALEventWithIdAsync(_TalEventMetadata.EventId);
				// A null result keeps whatever event was already held, from the constructor or an
				// earlier appearance.
				if (loadedEvent != null)
				{
					_TalEvent = loadedEvent;
				}
			}
			if (_TalEvent != null)
			{
				DelayedLoadView();
			}
			else
			{
				// Reached only when the page was built from metadata and the lookup returned null.
				Content = new StackLayout();
			}
		}

		private void DelayedLoadView()
		{
			BuildGUI();
		}

		/// <summary>
		/// Rebuilds the whole page. ReloadButtons is the lighter option and only refreshes the
		/// action buttons.
		/// </summary>
		private void ReloadView()
		{
			DelayedLoadView();
		}

		private void PerformRegister()
		{
			RegisterForEventAsync(_TalEvent).Forget();
		}

		private void PerformUnregister()
		{
			PerformUnregisterAsync().Forget();
		}

		private async Task PerformUnregisterAsync()
		{
			// IsBookable is false once registration has closed. In that case the question leaves
			// out the registration end date, which the still-open wording includes.
			var isAfterLastDay = !_TalEvent.IsBookable;
			string question = null;
			if (isAfterLastDay)
			{
				question = LocUtil.Format(PriroBexResources.Message_TalUnbookingAreYouSureAfterLastDay, _TalEvent.CourseCode, _TalEvent.TestCode, _TalEvent.FormatedDateString);
			}
			else
			{
				question = LocUtil.Format(PriroBexResources.Message_TalUnbookingAreYouSureBeforeLastDay, _TalEvent.CourseCode, _TalEvent.TestCode, _TalEvent.FormatedDateString, _TalEvent.FormatedRegistrationEndDate);
			}
			// The service is called only when the user picks the unregister option. Cancelling
			// leaves everything unchanged.
			if (await DisplayAlert(PriroBexResources.Label_InfoDialogTitle, question, PriroBexResources.Action_Unregister, PriroBexResources.Action_Cancel))
			{
				await UnregisterForEventAsync(_TalEvent);
			}
		}

		private async Task EditSpecialNeedsAsync()
		{
			var specialNeedsPage = new TALEventSpecialNeedsPage(_TalEvent);
			await Navigation.PushModalAsync(new EvdevanNavPage(specialNeedsPage));
		}

		private async Task PushPreBookingPage(TALEventPreBooking preBooking, bool showSpecialNeedsIfNeeded)
		{
			var preBookingPage = new TALEventInfoPreBookingPage(preBooking, showSpecialNeedsIfNeeded);
			await Navigation.PushAsync(preBookingPage);
		}

		private async Task BookComputerAsync()
		{
			var bookComputerPage = new TALEventBookComputerPage(_TalEvent, PriroBexResources.Action_BorrowComputer, PriroBexResources.Message_RequestComputerDisclaimer, PriroBexResources.Action_SendToExaminationServiceOffice, PriroBexResources.Button_Cancel);
			await Navigation.PushModalAsync(new EvdevanNavPage(bookComputerPage));
		}

		private void ReloadButtons()
		{
			CreateOrReloadActionButtons(_ActionButtonsLayout, _ActionButtonsLayout2);
		}
	}
}
