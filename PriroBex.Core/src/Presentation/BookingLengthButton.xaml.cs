/*
 * Binds the content to its model and, on tap, dims it, marks the model selected and fades back in,
 * so the selected colours appear while the content is dimmed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public partial class BookingLengthButton : ContentView
	{
	    private bool _handlingTap;
        public event EventHandler Selected;

		public BookingLengthButton (BookingLengthViewModel viewModel)
		{
			InitializeComponent ();
            BindingContext = viewModel;
		    var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
		    {
		        // Taps arriving before both fades finish are ignored, so the selection and
		        // animation run once per sequence.
		        if (_handlingTap) return;
		        _handlingTap = true;
                await Content.FadeTo(.33, 60);
		        viewModel.Selected = true;
		        await Content.FadeTo(1.0, 220);
		        _handlingTap = false;
            };
            Content.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
