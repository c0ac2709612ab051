/*
 * Records which checklist items a user has checked, as a list of item IDs kept next to the config
 * they belong to.
 */
using System;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class NewStudentUserData
	{
		public NewStudentConfig NewStudentConfig { get; set; }

		/// <summary>
		/// Starts empty. CheckItem skips IDs already present, so changes made only through these
		/// methods never add duplicates.
		/// </summary>
		public List<string> CheckedItemIds { get; set; } = new List<string>();


		public void CheckItem(NewStudentCheckboxItem checkboxItem)
		{
			if (!CheckedItemIds.Contains(checkboxItem.ID))
			{
				CheckedItemIds.Add(checkboxItem.ID);
			}

		}

		/// <summary>
		/// Items are matched by ID, so two item objects with the same ID share one checked state.
		/// </summary>
		public void UncheckItem(NewStudentCheckboxItem checkboxItem)
		{
			if (CheckedItemIds.Contains(checkboxItem.ID))
			{
				CheckedItemIds.Remove(checkboxItem.ID);
			}
		}

		public bool IsChecked(NewStudentCheckboxItem checkboxItem)
		{
			return CheckedItemIds.Contains(checkboxItem.ID);
		}
	}
}
