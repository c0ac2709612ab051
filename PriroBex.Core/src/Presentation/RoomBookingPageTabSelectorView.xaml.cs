/*
 * A two-tab selector: it builds one button per tab, keeps one of them selected, and raises
 * TabSelected with the matching tab constant only when the selection moves. Taps and outside
 * callers both go through ShowBookingSearchList or ShowMyBookings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public partial class RoomBookingPageTabSelectorView : ContentView
	{
		public event EventHandler<int> TabSelected;

		public const int SearchAndBookTab = 0;
		public const int MyBookingsTab = 1;

		RoomBookingPageTabButton _BookTabButton;
		RoomBookingPageTabButton _MyBookingsTabButton;

		public RoomBookingPageTabSelectorView()
		{
			InitializeComponent();

			// Search-and-book starts selected, so a first call to ShowBookingSearchList raises no
			// event.
			_BookTabButton = new RoomBookingPageTabButton(RoomBookingResources.Label_TabSearchAndBook, ImageUtil.IcSearchLargeImage) { Selected = true };
			_MyBookingsTabButton = new RoomBookingPageTabButton(RoomBookingResources.Label_TabMyBookings, ImageUtil.IcTodayLargeImage);

			_BookTabButton.Tapped += (s, e) => ShowBookingSearchList();
			_MyBookingsTabButton.Tapped += (s, e) => ShowMyBookings();

			_Layout.Children.Add(_BookTabButton, 0, 0);
			_Layout.Children.Add(_MyBookingsTabButton, 1, 0);
		}

		public void ShowBookingSearchList()
		{
			// Read before the flags are reset, so choosing the tab that is already selected raises
			// no event.
			bool valueChanged = _BookTabButton.Selected == false;

			_BookTabButton.Selected = true;
			_MyBookingsTabButton.Selected = false;

			if (valueChanged) TabSelected?.Invoke(this, SearchAndBookTab);
		}

		public void ShowMyBookings()
		{
			bool valueChanged = _MyBookingsTabButton.Selected == false;

			_MyBookingsTabButton.Selected = true;
			_BookTabButton.Selected = false;

			if (valueChanged) TabSelected?.Invoke(this, MyBookingsTab);
		}
	}
}
