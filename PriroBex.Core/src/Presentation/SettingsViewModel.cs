/*
 * Describes an on/off setting and two checkbox sizes.
 */
namespace PriroBex.Core.Presentation
{
	public interface IOnOffSettingViewModel
	{
		string Title { get; }
		bool Selected { get; set; }
		double TitleFontSize { get; set; }
	}

	public enum CheckboxSize
	{
		Normal,
		Big
	}
}
