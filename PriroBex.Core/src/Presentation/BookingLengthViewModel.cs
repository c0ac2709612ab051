/*
 * Holds a booking option's label and length plus a selected flag that both colours derive from;
 * changing the flag notifies for itself and both colours so bound views recolour.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class BookingLengthViewModel : INotifyPropertyChanged
    {
        private bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }
        public int BookingLength { get; set; }

        /// <summary>
        /// When selected, the background is primary blue and the text light gray; otherwise the two
        /// are swapped.
        /// </summary>
        public Color BackgroundColor => Selected ? EvdevanColors.EVDEVAN_PRIMARY_BLUE : EvdevanColors.LightGrayBackgroundColor;
        public Color TextColor => Selected ? EvdevanColors.LightGrayBackgroundColor : EvdevanColors.EVDEVAN_PRIMARY_BLUE;

        public bool Selected
        {
            get => _selected;
            set
            {
                // Notifications fire only on a real change, so setting true twice raises nothing
                // the second time.
                var changed = _selected != value;
                _selected = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Selected)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(BackgroundColor)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(TextColor)));
                }
            }
        }
    }
}
