/*
 * Decides whether a news item is currently shown by parsing its start and expiry strings and
 * comparing them with the UTC clock.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using AlbeNor.Model.API.News;
using System;
using System.Globalization;

namespace PriroBex.Core.Util
{
	public static class NewsModelExtensions
	{
		/// <summary>
		/// Returns true only when both dates parse and now lies inside the range, with both ends
		/// inclusive. Start 10:00Z and expiry 12:00Z give true at 11:00Z and at exactly 12:00Z, and
		/// false at 12:01Z; a missing or malformed date gives false.
		/// </summary>
		public static bool IsActualNews(this NewsDTO news)
		{
			DateTime? notBeforeDateTimeUtc = news.NotBeforeDateTime()?.ToUniversalTime();
			DateTime? expiresDateTimeUtc = news.ExpiresDateTime()?.ToUniversalTime();
			DateTime nowUtc = DateTime.UtcNow;
			if (notBeforeDateTimeUtc != null && expiresDateTimeUtc != null && notBeforeDateTimeUtc <= nowUtc && nowUtc <= expiresDateTimeUtc)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null for empty or non-matching strings, since only FormatException is caught.
		/// </summary>
		private static DateTime? ExpiresDateTime(this NewsDTO news)
		{
			if (!String.IsNullOrEmpty(news.ExpiresDateString))
			{
				try
				{
					return DateTime.ParseExact(news.ExpiresDateString, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
				}
				catch (FormatException) { /* Ignore exception. */ }
			}
			return null;
		}

		private static DateTime? NotBeforeDateTime(this NewsDTO news)
		{
			if (!String.IsNullOrEmpty(news.NotBeforeDateString))
			{
				try
				{
					return DateTime.ParseExact(news.NotBeforeDateString, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
				}
				catch (FormatException) { /* Ignore exception. */ }
			}
			return null;
		}
	}
}
