/*
 * Holds one schedule on/off option: a title, its font size and a selected flag that raises
 * PropertyChanged only when the value really changes.
 */
using System.ComponentModel;
using PriroBex.Core.Model;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    internal class SchemaSettingViewModel : IOnOffSettingViewModel, INotifyPropertyChanged
    {
        public string Title { get; set; }

        private bool _Selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Selected
        {
            get { return _Selected; }
            set
            {
                // Setting the current value again does not notify, so setting true twice raises
                // one event.
                bool raisePropertyChanged = value != _Selected;
                _Selected = value;
                if (raisePropertyChanged) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }

        /// <summary>
        /// Each new instance defaults to the platform's medium Label size.
        /// </summary>
        public double TitleFontSize { get; set; } = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
    }
}
