/*
 * View models for the on/off and number-list filter settings, which tell bound views when the
 * selection changes. Each Selected setter always stores the new value but raises PropertyChanged
 * for "Selected" only when it differs from the old one. Title, placeholder, list and font size are
 * plain properties that raise nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    class StudyResultsOnOffSettingViewModel : IOnOffSettingViewModel, INotifyPropertyChanged
    {
        public string Title { get; set; }

        private bool _Selected;
        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                // The comparison is made before the assignment, so setting the same bool again
                // raises no event.
                var changed = value != _Selected;
                _Selected = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        public double TitleFontSize { get; set; } = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

        public event PropertyChangedEventHandler PropertyChanged;
    }

    class StudyResultsNumberListSettingViewModel : INumberListSettingViewModel, INotifyPropertyChanged
    {
        public string Title { get; set; }

        private INumberViewModel _Selected;
        public INumberViewModel Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                // Items are compared by Number, with null standing for a null Number. Going from
                // null to an item numbered 3 raises the event, but switching between two items
                // both numbered 3 stores the new one silently.
                var changed = value?.Number != _Selected?.Number;
                _Selected = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }
        public string PlaceholderTitle { get; set; }
        public List<INumberViewModel> NumberList { get; set; }

        public double TitleFontSize { get; set; } = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
