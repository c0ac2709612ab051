/*
 * Describes a map point: localized texts, links, an icon, layers and a zoom level. Derived
 * properties use these values to decide how a tapped point is presented. UrlWithTitle pairs a link
 * with its display text.
 */
using System;
using System.Collections.Generic;
using Evdevan.Maps.Model.Geom;

namespace PriroBex.Maps.ViewModel
{
	public class UrlWithTitle
	{
		public string Title { get; set; }

		public string Url { get; set; }
	}

    public class LMPointViewModel : LMPoint
    {
		public LMPointViewModel()
        {
        }

		public string Id { get; set; }

		public string Title { get; set; }

		public string FullName { get; set; }

		public string Subtitle { get; set; }

		public string Description { get; set; }

		public string UrlTitle { get; set; }

		public string Url { get; set; }

		public List<UrlWithTitle> Urls { get; set; }

		public LMPointIcon Icon { get; set; }

		public List<string> Layers { get; set; }

		public double ZoomLevel { get; set; }

		public bool IsBuilding => LMPointIcon.BuildingName == Icon;

		public bool IsBuildingWithDescription => IsBuilding && !string.IsNullOrEmpty(Description);

		public bool IsBuildingWithoutDescription => IsBuilding && string.IsNullOrEmpty(Description); 

		/// <summary>
		/// True only if all three hold: Url is non-blank, the icon is Coffee, Fastfood or
		/// Restaurant, and Description is blank. For example, a Restaurant with a Url and an empty
		/// Description gives true, but the same point with a Description gives false.
		/// </summary>
		public bool ShouldOpenUrlInsteadOfShowingDescription
		{
			get
			{
				bool result = false;
				if (!string.IsNullOrWhiteSpace(Url))
				{
					switch (Icon)
					{
						case LMPointIcon.Coffee:
						case LMPointIcon.Fastfood:
						case LMPointIcon.Restaurant:
							result = string.IsNullOrWhiteSpace(Description);
							break;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// FullName is used unless it is null or whitespace, in which case Title is returned, even
		/// if Title is null.
		/// </summary>
		public string FullTitle
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(FullName))
				{
					return FullName;
				}
				else {
					return Title;
				}
			}
		}

		public string DescriptionWithNewlines
		{
			get
			{
				if (string.IsNullOrEmpty(Description))
				{
					return "";
				}
				// Treats "|" as a line break, so "A|B" becomes "A\nB". StringSplitOptions.None
				// keeps empty pieces, so "A||B" produces a blank line.
				return string.Join("\n", Description.Split(new string[] { "|" }, StringSplitOptions.None));
			}
		}
    }
}
