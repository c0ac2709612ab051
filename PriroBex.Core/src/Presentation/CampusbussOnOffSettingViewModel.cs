/*
 * Holds an on/off setting's title, selected state and medium title font size, and raises
 * PropertyChanged only when Selected really changes, so bound views refresh without redundant
 * updates.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    class CampusbussOnOffSettingViewModel : IOnOffSettingViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _Selected;
        public string Title { get; set; }
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                // Compared before assigning, so setting the same value twice, for example true
                // then true, raises no event.
                var changed = value != _Selected;
                _Selected = value;
                if (changed && PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.Selected)));
                }
            }
        }

        public double TitleFontSize { get; set; } = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
    }
}
