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
				var result = LocUtil.LocaleString(sv, en);
				return result;
			}
		}

	}
}
