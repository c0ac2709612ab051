/*
 * Shows a picker setting and writes the picked entry back to the view model's Selected property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Presentation.CustomViews;

namespace PriroBex.Core.Presentation
{
    public partial class NumberListSettingView : ContentView
    {
        List<INumberViewModel> _NumberList;

        public NumberListSettingView(INumberListSettingViewModel viewModel)
        {
            InitializeComponent();
            _NumberList = viewModel.NumberList;
            BindingContext = viewModel;
        }
			
        void PickerSelectedIndexChanged(object sender, EventArgs e)
		{
			var s = (INumberListSettingViewModel)BindingContext;
			int index = _Picker.SelectedIndex;
            // The index maps into the list captured at construction. An index of -1 (no picker
            // selection), or any index outside that list, sets Selected to null.
            s.Selected = (0 <= index && index < _NumberList.Count) ? _NumberList.ElementAt(index) : null;
		}
    }
}
