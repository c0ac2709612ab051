/*
 * Holds the sv and en texts and returns whichever one LocUtil.LocaleString picks.
 */
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	public class LocalizedString
	{
		public string sv { get; set; }

		public string en { get; set; }

		internal string Localized
		{
			get
			{
				return LocUtil.LocaleString(sv, en);
			}
		}

	}
}
