/*
 * Holds the footer button's localized title and link. Each getter returns null when its
 * LocalizedString is absent and the locale's text otherwise.
 */
namespace PriroBex.Core.Model
{
	public class NewStudentFooterButton
	{
		public LocalizedString Title { get; set; }

		public LocalizedString Link { get; set; }

		internal string LocalizedTitle
		{
			get {
				if (Title != null)
				{
					return Title.Localized;
				}
				return null;
			}
		}

		internal string LocalizedLink
		{
			get {
				if (Link != null)
				{
					return Link.Localized;
				}
				return null;
			}
		}
	}
}
