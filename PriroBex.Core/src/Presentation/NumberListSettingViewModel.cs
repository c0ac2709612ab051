/*
 * Describes a settings row where the user picks one number: NumberList holds the choices, each
 * pairing a number with a display name, and Selected holds the chosen one.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace PriroBex.Core.Presentation
{
	public interface INumberListSettingViewModel
	{
		string Title { get; }
		double TitleFontSize { get; set; }

		string PlaceholderTitle { get; }
		INumberViewModel Selected { get; set; }
		List<INumberViewModel> NumberList { get; set; }
	}

	public interface INumberViewModel
	{
		string DisplayName { get; }
		int Number { get; }
	}
}
