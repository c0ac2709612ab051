/*
 * Describes one new-student checklist item: an ID plus a localized title, description and link.
 * Each Localized getter returns null, rather than throwing, when its LocalizedString is missing.
 */
namespace PriroBex.Core.Model
{
	public class NewStudentCheckboxItem
	{
		/// <summary>
		/// This value is what NewStudentUserData stores to mark the item as checked.
		/// </summary>
		public string ID { get; set; }

		public LocalizedString Title { get; set; }

		public LocalizedString Description { get; set; }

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

		internal string LocalizedDescription
		{
			get {
				if (Description != null)
				{
					return Description.Localized;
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
