/*
 * Builds a row of hour buttons, from 1 up to a maximum, and keeps at most one of them selected.
 * Each button shares a view model with this picker. When a view model reports that it became
 * selected, the picker deselects the rest and raises BookingLengthSelected with that hour count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public partial class BookingLengthPicker : ContentView
	{
        public event EventHandler<BookingLengthSelectedEventArgs> BookingLengthSelected;
        private List<BookingLengthViewModel> _viewModels = new List<BookingLengthViewModel>();

		public BookingLengthPicker(int maxBookingLength, int currentBookingLength)
        {
			this.InitializeComponent ();

            // A maxBookingLength of zero or less adds no buttons and selects nothing, while 4
            // gives the labels 1h, 2h, 3h and 4h.
            for (var i = 1; i <= maxBookingLength; i++)
            {
                var text = string.Format("{0}h", i);
				var viewModel = new BookingLengthViewModel
                {
                    Label = text,
                    BookingLength = i
                };

                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                _viewModels.Add(viewModel);

                var button = new BookingLengthButton(viewModel);
                _Layout.Children.Add(button);
            }

            // Falls back to 1h when the current length is not offered; for example, current 6 with
            // max 4 selects 1h. This runs inside the constructor, so any BookingLengthSelected
            // raised here reaches no subscriber.
            if (_viewModels.Any())
            {
                if (_viewModels.Any(vm => vm.BookingLength == currentBookingLength))
                {
                    _viewModels.First(vm => vm.BookingLength == currentBookingLength).Selected = true;
                }
                else
                {
                    _viewModels.First().Selected = true;
                }
            }
        }

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var vm = sender as BookingLengthViewModel;
            // Only a change to true counts, so any false changes caused by clearing the others
            // below fail this test and do not recurse.
            if (vm != null && e.PropertyName == nameof(BookingLengthViewModel.Selected) && vm.Selected)
            {
                foreach (var viewModel in _viewModels)
                {
                    if (viewModel != vm)
                    {
                        viewModel.Selected = false;
                    }
                }

                BookingLengthSelected?.Invoke(this, new BookingLengthSelectedEventArgs { SelectedBookingLength = vm.BookingLength });
            }
        }
    }

    public class BookingLengthSelectedEventArgs : EventArgs
    {
        public int SelectedBookingLength { get; set; }
    }
}
