/*
 * Holds the new-student checklist content (title, header and footer paragraphs, footer button and
 * items) and the date window it applies to. IsNewStudentPeriod parses both date strings and
 * compares whole days against the local clock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	public class NewStudentConfig
	{
		/// <summary>
		/// Expected in yyyy-MM-dd form. Any other form makes ParseDate return null.
		/// </summary>
		public string NewStudentStartDate { get; set; }

		public string NewStudentEndDate { get; set; }

		public LocalizedString Title { get; set; }

		public List<LocalizedString> HeaderParagraphs { get; set; }

		public List<LocalizedString> FooterParagraphs { get; set; }

		public NewStudentFooterButton FooterButton { get; set; }

		public List<NewStudentCheckboxItem> CheckboxItems { get; set; }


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


		internal bool IsNewStudentPeriod
		{
			get 
			{
				DateTime? startDate = ParseDate(NewStudentStartDate);
				DateTime? endDate = ParseDate(NewStudentEndDate);

				DateTime now = DateTime.Now;

				// If either date is missing or malformed, the period counts as closed. Both ends
				// are inclusive and compared by date only, so equal start and end dates cover that
				// one whole day.
				if (startDate != null && endDate != null)
				{
					return (startDate.Value.Date <= now.Date 
					        && now.Date <= endDate.Value.Date);
				}
				else
				{
					return false;
				}
			}
		}
			

		/// <summary>
		/// Returns null instead of throwing when the string is null or not exactly a four-digit
		/// year, two-digit month and two-digit day.
		/// </summary>
		static DateTime? ParseDate(string dateString)
		{
			DateTime? result = null;
			try
			{
				result = DateTime.ParseExact(dateString, "yyyy'-'MM'-'dd", CultureInfo.InvariantCulture, DateTimeStyles.None);
			}
			catch (Exception)
			{
				// Empty on puspose
			}
			return result;
		}

	}
}
