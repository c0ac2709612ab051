/*
 * Shows one room-availability slot and attaches a tap handler only when the slot is available or
 * editable. The handler fades the content down, passes the slot to the controller, then fades it
 * back, with a flag blocking overlapping taps.
 */
using System;
using Xamarin.Forms;
using PriroBex.Core.Presentation.StudentBooking;

namespace PriroBex.Core.Presentation
{
	public partial class BookingTimeSlotView : ContentView
	{
		public StudentRoomAvailabilityViewModel StudentRoomAvailability { get; }
		private RoomBookingController Controller = RoomBookingController.Instance;
		private bool _handlingTap;

		public BookingTimeSlotView(StudentRoomAvailabilityViewModel viewModel, RoomBookingController controller)
		{
			InitializeComponent();
			BindingContext = viewModel;

			StudentRoomAvailability = viewModel;
			Controller = controller;

			if (viewModel.Available || viewModel.Editable)
			{
				var tapGesture = new TapGestureRecognizer();
				tapGesture.Tapped += (async (s, e) =>
				{
					if (_handlingTap)
					{
						return;
					}
					// Set before the first await, so a tap arriving during either fade returns at
					// the check above.
					_handlingTap = true;

					await Content.FadeTo(0.33, 60, null);
					Controller.DidStudentRoomAvailability(StudentRoomAvailability);
					await Content.FadeTo(1, 220, null);
					_handlingTap = false;
				});
				Content.GestureRecognizers.Add(tapGesture);
			}
		}
	}
}
