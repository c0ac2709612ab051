/*
 * Supplies the culture currently set on the device.
 */
using System.Globalization;

namespace PriroBex.Core.Dependencies
{
	public interface ILocalizationService
	{
		CultureInfo GetCurrentCultureInfo();
	}
}
