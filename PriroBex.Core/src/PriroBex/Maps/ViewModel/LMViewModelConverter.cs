/*
 * Turns GeoJSON point features into LMPointViewModel objects by overriding the base converter's
 * ConvertToPoint. Each text field is stored as a Swedish and English pair, and
 * LocUtil.LocaleString picks one of the two. All property reads go through GetProperty or
 * GetPropertyList, which return a default instead of throwing when a key is missing or a value has
 * the wrong type. BuildUrls gathers up to five title and link pairs, and BuildSubtitle builds a
 * line of facility counts from three numeric properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evdevan.Maps.Converter;
using Evdevan.Maps.Model.GeoJSON;
using Evdevan.Maps.Model.Geom;
using PriroBex.Core;
using PriroBex.Core.Util;
using Newtonsoft.Json.Linq;

namespace PriroBex.Maps.ViewModel
{
	/// <summary>
	/// Converter to map from <see cref="GeoJFeature"/> to <see cref="LMPointViewModel"/>.
	/// </summary>
	public class LMViewModelConverter : LMModelConverter
	{
		/// <summary>
		/// Keys looked up in the feature's properties dictionary; they must match the data's
		/// property names exactly.
		/// </summary>
		const string GEOJ_FEATURE_ID = "ID";
		const string GEOJ_FEATURE_NAME_SV = "NameSV";
		const string GEOJ_FEATURE_NAME_EN = "NameEN";
		const string GEOJ_FEATURE_FULL_NAME_SV = "FullNameSV";
		const string GEOJ_FEATURE_FULL_NAME_EN = "FullNameEN";
		const string GEOJ_FEATURE_DESCRIPTION_SV = "DescriptionSV";
		const string GEOJ_FEATURE_DESCRIPTION_EN = "DescriptionEN";
		const string GEOJ_FEATURE_URL_TITLE_SV = "UrlTitleSV";
		const string GEOJ_FEATURE_URL_TITLE_EN = "UrlTitleEN";
		const string GEOJ_FEATURE_URL_SV = "UrlSV";
		const string GEOJ_FEATURE_URL_EN = "UrlEN";
		const string GEOJ_FEATURE_ZOOMLEVEL = "Zoomlevel";
		const string GEOJ_FEATURE_POINT_TYPE = "PointType";
		const string GEOJ_FEATURE_LAYERS = "Layers";
		const string GEOJ_FEATURE_NOF_STUDY_SEATS = "NumberOfStudySeats";
		const string GEOJ_FEATURE_NOF_KITCHEN = "NumberOfKitchens";
		const string GEOJ_FEATURE_NOF_MICROWAVES = "NumberOfMicrowaveOvens";

		const string GEOJ_FEATURE_URL2_TITLE_SV = "Url2TitleSV";
		const string GEOJ_FEATURE_URL2_TITLE_EN = "Url2TitleEN";
		const string GEOJ_FEATURE_URL2_SV = "Url2SV";
		const string GEOJ_FEATURE_URL2_EN = "Url2EN";

		const string GEOJ_FEATURE_URL3_TITLE_SV = "Url3TitleSV";
		const string GEOJ_FEATURE_URL3_TITLE_EN = "Url3TitleEN";
		const string GEOJ_FEATURE_URL3_SV = "Url3SV";
		const string GEOJ_FEATURE_URL3_EN = "Url3EN";

		const string GEOJ_FEATURE_URL4_TITLE_SV = "Url4TitleSV";
		const string GEOJ_FEATURE_URL4_TITLE_EN = "Url4TitleEN";
		const string GEOJ_FEATURE_URL4_SV = "Url4SV";
		const string GEOJ_FEATURE_URL4_EN = "Url4EN";

		const string GEOJ_FEATURE_URL5_TITLE_SV = "Url5TitleSV";
		const string GEOJ_FEATURE_URL5_TITLE_EN = "Url5TitleEN";
		const string GEOJ_FEATURE_URL5_SV = "Url5SV";
		const string GEOJ_FEATURE_URL5_EN = "Url5EN";

		/// <summary>
		/// Coordinates are read in GeoJSON order, so index 0 is longitude and index 1 is latitude;
		/// a list with fewer than two entries throws.
		/// </summary>
		protected override LMPoint ConvertToPoint(List<double> coordinates, GeoJFeature feature)
		{
			string id = GetProperty<string>(feature, GEOJ_FEATURE_ID);
			string title = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_NAME_SV), GetProperty<string>(feature, GEOJ_FEATURE_NAME_EN));
			string fullTitle = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_FULL_NAME_SV), GetProperty<string>(feature, GEOJ_FEATURE_FULL_NAME_EN));
			string subtitle = BuildSubtitle(feature);
			string description = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_DESCRIPTION_SV), GetProperty<string>(feature, GEOJ_FEATURE_DESCRIPTION_EN));
			string urlTitle = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL_TITLE_EN));
			// The first title and link pair is also stored separately here, and it appears as the
			// first entry of Urls when both parts are non-empty.
			string url = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL_EN));
			List<UrlWithTitle> urls = BuildUrls(feature);
			string zoomLevelStr = GetProperty<string>(feature, GEOJ_FEATURE_ZOOMLEVEL);
			// A missing or blank value gives zoom 11. A stored value that is not a string also
			// gives 11, because GetProperty returns null for it. Text such as "11.5" makes
			// int.Parse throw, and that exception is not caught here.
			int zoomLevel = !string.IsNullOrWhiteSpace(zoomLevelStr) ? int.Parse(zoomLevelStr) : 11;
			string pointTypeStr = GetProperty<string>(feature, GEOJ_FEATURE_POINT_TYPE);
			List<string> layers = GetPropertyList<string>(feature, GEOJ_FEATURE_LAYERS);
			LMPointIcon type;
			// Enum.TryParse is case-sensitive here, so an unknown or missing point type falls back
			// to default(LMPointIcon), the enum's zero value.
			if (pointTypeStr == null || !Enum.TryParse(pointTypeStr, out type))
				type = default(LMPointIcon);
			LMPointViewModel res = new LMPointViewModel()
			{
				Id = id, 
				Title = title, 
				FullName = fullTitle,
				Subtitle = subtitle, 
				Description = description, 
				UrlTitle = urlTitle,
				Url = url,
				Urls = urls,
				Icon = type,
				Layers = layers
			};
			res.Longitude = coordinates[0];
			res.Latitude = coordinates[1];
			res.ZoomLevel = zoomLevel;
			return res;
		}

		/// <summary>
		/// Pairs 1 to 5 are added in order. A pair is skipped if either its title or its link is
		/// empty, and later pairs are still added. For example, if only pairs 1 and 3 are complete,
		/// the list has two entries.
		/// </summary>
		protected List<UrlWithTitle> BuildUrls(GeoJFeature feature)
		{
			string urlTitle = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL_TITLE_EN));
			string url = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL_EN));
			string urlTitle2 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL2_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL2_TITLE_EN));
			string url2 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL2_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL2_EN));
			string urlTitle3 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL3_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL3_TITLE_EN));
			string url3 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL3_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL3_EN));
			string urlTitle4 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL4_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL4_TITLE_EN));
			string url4 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL4_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL4_EN));
			string urlTitle5 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL5_TITLE_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL5_TITLE_EN));
			string url5 = LocUtil.LocaleString(GetProperty<string>(feature, GEOJ_FEATURE_URL5_SV), GetProperty<string>(feature, GEOJ_FEATURE_URL5_EN));
			var urls = new List<UrlWithTitle>();

			AddUrl(urls, urlTitle, url);
			AddUrl(urls, urlTitle2, url2);
			AddUrl(urls, urlTitle3, url3);
			AddUrl(urls, urlTitle4, url4);
			AddUrl(urls, urlTitle5, url5);

			return urls;
		}

		protected void AddUrl(List<UrlWithTitle> urls, string urlTitle, string url)
		{
			if (!string.IsNullOrEmpty(urlTitle) && !string.IsNullOrEmpty(url))
			{
				urls.Add(new UrlWithTitle { Title = urlTitle, Url = url });
			}
		}

		/// <summary>
		/// Only counts above zero are written, and the result is an empty string when none are. The
		/// lunchroom and microwave formats get a separator as their second argument: ", " when an
		/// earlier count was written, otherwise "". For example, 20 seats and 2 kitchens pass 2 and
		/// ", " to the lunchroom format.
		/// </summary>
		protected string BuildSubtitle(GeoJFeature feature)
		{
			var numberOfStudySeats = GetPositiveNumberFromFeature(feature, GEOJ_FEATURE_NOF_STUDY_SEATS);
			var numberOfKitchen = GetPositiveNumberFromFeature(feature, GEOJ_FEATURE_NOF_KITCHEN);
			var numberOfMicrowaveOvens = GetPositiveNumberFromFeature(feature, GEOJ_FEATURE_NOF_MICROWAVES);
			var sb = new StringBuilder();
			bool addedSomething = false;

			if (numberOfStudySeats.HasValue && numberOfStudySeats.Value > 0)
			{
				sb.AppendFormat(PriroBexResources.Map_Message_StudySeatsFormat, numberOfStudySeats.Value);
				addedSomething = true;
			}

			if (numberOfKitchen.HasValue && numberOfKitchen.Value > 0)
			{
				sb.AppendFormat(PriroBexResources.Map_Message_LunchroomsFormat, numberOfKitchen.Value, addedSomething ? ", " : "");
				addedSomething = true;
			}

			if (numberOfMicrowaveOvens.HasValue && numberOfMicrowaveOvens.Value > 0)
			{
				sb.AppendFormat(PriroBexResources.Map_Message_MicrowavesFormat, numberOfMicrowaveOvens.Value, addedSomething ? ", " : "");
				addedSomething = true;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns null for a missing, blank, non-integer, zero or negative value. TryParse sets
		/// num to 0 when parsing fails, so "abc" returns null and "5" returns 5.
		/// </summary>
		protected int? GetPositiveNumberFromFeature(GeoJFeature feature, string key)
		{
			var valueStr = GetProperty<string>(feature, key);
			if (!string.IsNullOrWhiteSpace(valueStr))
			{
				int num = -1;
				int.TryParse(valueStr, out num);
				if (num > 0)
				{
					return num;
				}
			}
			return null;
		}

		/// <summary>
		/// A null feature, null properties or a missing key gives default(T). A stored value of
		/// another type throws InvalidCastException, which is caught and also turned into
		/// default(T). For example, a boxed long read as string gives null.
		/// </summary>
		private T GetProperty<T>(GeoJFeature feature, string propertyName)
		{
			if (feature != null && feature.properties != null && feature.properties.ContainsKey(propertyName))
			{
				try
				{
					return (T)feature.properties[propertyName];
				}
				catch (InvalidCastException)
				{
					return default(T);
				}
			}
			return default(T);
		}

		/// <summary>
		/// Returns a list only when the stored value is a JSON.NET token sequence such as a JArray;
		/// an empty array gives an empty list. Nested arrays and objects are skipped. If any
		/// element's value cannot be cast to T, the whole result is null, and a missing or
		/// non-sequence value is also null.
		/// </summary>
		private List<T> GetPropertyList<T>(GeoJFeature feature, string propertyName)
		{
			if (feature != null && feature.properties != null && feature.properties.ContainsKey(propertyName))
			{
				try
				{
					var valueContent = feature.properties[propertyName] as IEnumerable<JToken>;
					if (valueContent != null)
					{
						var list = new List<T>();
						foreach (var token in valueContent)
						{
							if (token is JValue)
							{
								list.Add((T)((JValue)token).Value);
							}
						}

						return list;
					}
				}
				catch (InvalidCastException)
				{
					return null;
				}
			}
			return null;
		}
	}
}
