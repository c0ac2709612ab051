/*
 * Shows a pre-booked exam event through a view model bound to the XAML, and adds three controls in
 * code: a special-needs button, a borrow-computer button and a switch that withdraws a computer
 * request. On the first appearance the page builds these controls once and may open the
 * special-needs editor straight away. On every later appearance it fetches the pre-booking again
 * by event id and copies the changed fields onto the existing view model, so the bindings made
 * earlier keep pointing at the same object. The editors open as modal pages wrapped in an
 * EvdevanNavPage.
 */
using System;
using Xamarin.Forms;


using PriroBex.Core.Util;

using PriroBex.Core.Dependencies;

using PriroBex.Core.Model;
using PriroBex.Core.Service;
using System.Threading.Tasks;

namespace PriroBex.Core.Presentation
{
	public partial class TALEventInfoPreBookingPage : DetailPageBase
	{
		/// <summary>
		/// Used at most once: it is cleared on the first load, so the special-needs editor opens by
		/// itself no more than once for each page instance.
		/// </summary>
		private bool ShowSpecialNeedsIfNeeded { get; set; }

		private TalEventLightViewModel _ViewModel;
		private TALEventPreBooking _TalEvent;

		/// <summary>
		/// Separates the first OnAppearing, which builds the buttons, from later ones, which only
		/// reload data.
		/// </summary>
		private bool _Initialized = false;

		public TALEventInfoPreBookingPage(TALEventPreBooking talEvent, bool showSpecialNeedsIfNeeded = false) : base(true)
		{
			InitializeComponent();

			_TalEvent = talEvent;
			ShowSpecialNeedsIfNeeded = showSpecialNeedsIfNeeded;

			_ViewModel = new TalEventLightViewModel(talEvent);
			BindingContext = _ViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			LoadView();
		}


		private void LoadView()
		{
			if(!_Initialized) {
				CreateActionButtons();
				_Initialized = true;

				if(ShowSpecialNeedsIfNeeded) {
					ShowSpecialNeedsIfNeeded = false;
					// If the event does not allow editing, the request is dropped without any
					// message.
					if(_TalEvent.CanEditSpecialNeeds) {
						EditSpecialNeedsAsync().Forget();
					}
				}
			} else {
				ReloadAsync().Forget();
			}
		}

		private async Task ReloadAsync()
		{
			var preBookedEvent = await ServiceFactory.Instance.TALService.GetTALEventPreBookingWithIdAsync(_TalEvent.EventId);
			// A null result leaves both the old event and the view model unchanged.
			if(preBookedEvent != null) {
				_TalEvent = preBookedEvent;
				var updatedVM = new TalEventLightViewModel(preBookedEvent);
				// Copies values onto the existing _ViewModel instead of replacing BindingContext,
				// because the buttons and the switch were bound to this instance in
				// CreateActionButtons; a new object would leave them reading stale values. Only
				// these five properties are refreshed.
				_ViewModel.ShowRequestComputer = updatedVM.ShowRequestComputer;
				_ViewModel.CanRequestComputer = updatedVM.CanRequestComputer;
				_ViewModel.IsPnrRequestingComputer = updatedVM.IsPnrRequestingComputer;
				_ViewModel.PossibleSpecialNeedStudentIds = updatedVM.PossibleSpecialNeedStudentIds;
				_ViewModel.SavedSpecialNeedStudentIds = updatedVM.SavedSpecialNeedStudentIds;
			}
		}


		private void CreateActionButtons()
		{
			Button specialNeedsButton = UiUtil.CreateLargeButton(PriroBexResources.Label_SpecialNeedsShort);
			specialNeedsButton.HorizontalOptions = LayoutOptions.Center;
			specialNeedsButton.VerticalOptions = LayoutOptions.Start;
			// On Android only, the font is Micro when UserPrefScaleHelper.HasPositiveScale is true
			// and Medium otherwise.
			if(Device.RuntimePlatform.Equals(Device.Android)) {
				var scale = UserPrefScaleHelper.HasPositiveScale ? NamedSize.Micro : NamedSize.Medium;
				specialNeedsButton.FontSize = Device.GetNamedSize(scale, typeof(Button));
			}
			specialNeedsButton.Clicked += async (object sender, EventArgs e) => {
				// Disabled while the modal push is awaited, so a second tap cannot open a second
				// editor.
				specialNeedsButton.IsEnabled = false;

				await EditSpecialNeedsAsync();

				specialNeedsButton.IsEnabled = true;
			};

			_SpecialNeedsButtonHolderLayout.Children.Add(specialNeedsButton);

			Button bookComputerButton = UiUtil.CreateLargeButton(PriroBexResources.Action_BorrowComputer);
			bookComputerButton.HorizontalOptions = LayoutOptions.Center;
			bookComputerButton.VerticalOptions = LayoutOptions.Start;
			if(Device.RuntimePlatform.Equals(Device.Android)) {
				var scale = UserPrefScaleHelper.HasPositiveScale ? NamedSize.Micro : NamedSize.Medium;
				bookComputerButton.FontSize = Device.GetNamedSize(scale, typeof(Button));
			}
			bookComputerButton.Clicked += async (object sender, EventArgs e) => {
				bookComputerButton.IsEnabled = false;

				await BookComputerAsync();

				// Assigning IsEnabled directly replaced the one-way binding, so it is bound again
				// here to give control of the enabled state back to BookComputerButtonEnabled.
				bookComputerButton.SetBinding(Button.IsEnabledProperty, "BookComputerButtonEnabled", BindingMode.OneWay);
			};
			_BookComputerButtonHolderLayout.Children.Add(bookComputerButton);
			bookComputerButton.BindingContext = _ViewModel;
			bookComputerButton.SetBinding(Button.IsEnabledProperty, "BookComputerButtonEnabled", BindingMode.OneWay);


			Switch unbookComputerButton = new Switch {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				OnColor = EvdevanColors.EVDEVAN_PRIMARY_BLUE
			};
			// Toggled also fires when the binding changes IsToggled, but only a change to off
			// calls the unbook flow; in both directions the enabled state is bound again
			// afterwards.
			unbookComputerButton.Toggled += async (object sender, ToggledEventArgs e) => {
				unbookComputerButton.IsEnabled = false;

				if(e.Value == false) {
					await UnbookComputerAsync();
				}
				
				unbookComputerButton.SetBinding(Button.IsEnabledProperty, "UnbookComputerButtonEnabled", BindingMode.OneWay);
			};
			_UnbookComputerButtonHolderLayout.Children.Add(unbookComputerButton);
			unbookComputerButton.BindingContext = _ViewModel;
			unbookComputerButton.SetBinding(Button.IsEnabledProperty, "UnbookComputerButtonEnabled", BindingMode.OneWay);
			// OneWay, so toggling by the user does not write back to IsPnrRequestingComputer; the
			// switch shows the request state after a reload.
			unbookComputerButton.SetBinding(Switch.IsToggledProperty, "IsPnrRequestingComputer", BindingMode.OneWay);
		}

		private async Task EditSpecialNeedsAsync()
		{
			var editPage = new TALEventSpecialNeedsPage(_TalEvent);
			await Navigation.PushModalAsync(new EvdevanNavPage(editPage));
		}

		private async Task BookComputerAsync()
		{
			var bookComputerPage = new TALEventBookComputerPage(_TalEvent, PriroBexResources.Action_BorrowComputer, PriroBexResources.Message_RequestComputerDisclaimer, PriroBexResources.Action_SendToExaminationServiceOffice, PriroBexResources.Button_Cancel);
			await Navigation.PushModalAsync(new EvdevanNavPage(bookComputerPage));
		}

		private async Task UnbookComputerAsync()
		{
			// The first callback takes the returned object only if it is a TALEventPreBooking and
			// otherwise keeps the current event; the second callback reloads the page data.
			await TALEventController.UnbookComputerAsync(this, _TalEvent, (e) => {
				_TalEvent = e as TALEventPreBooking ?? _TalEvent;
			}, () => {
				ReloadAsync().Forget();
			}, null);
		}
	}
}
