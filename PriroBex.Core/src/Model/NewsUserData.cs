/*
 * Keeps ignored news ids in a list that gets serialized, and builds a set from that list on first
 * read, then caches it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
    public class NewsUserData
    {
		[JsonIgnore]
		private HashSet<string> _ignoreNews;

		[JsonIgnore]
		public HashSet<string> IgnoreNews
		{
			get
			{
				if (_ignoreNews == null)
				{
					_ignoreNews = new HashSet<string>(IgnoreNewsList);
				}
				return _ignoreNews;
			}
		}

		public List<string> IgnoreNewsList { get; set; } = new List<string>();
    }
}
