/*
 * Holds the selected course events and student groups as an expiring server object, plus a
 * last-modified timestamp stored as text.
 */
using System;
using System.Globalization;

using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
	public class SchemaMyCriteria : ExpiringServerObject
	{
		public const string LastModifiedDateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

		public SchemaMyCriteria () : base()
		{
			// Time-to-live of 3600 seconds, which is one hour, on the same seconds scale as
			// GeoDataTTL.
			_ttl = 3600L;
		}

		public System.Collections.Generic.List<SchemaCourseEventWithGroups> CourseEvents { get; set; }

		public System.Collections.Generic.List<SchemaStudentGroupWithCourseEvents> StudentGroups { get; set; }


		/// <summary>
		/// Reading parses LastModifiedString and returns null if the string is missing or
		/// malformed. Writing converts the value to UTC first, so the stored text ends in Z, and a
		/// parsed value comes back in local time.
		/// </summary>
		[JsonIgnoreAttribute]
		public  DateTime? LastModified  
		{ 
			get {
				if (!string.IsNullOrEmpty (LastModifiedString)) {
					DateTime result;
					if (DateTime.TryParseExact(LastModifiedString, LastModifiedDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
					{
						return result;
					}
				}
				return null;
			} 
			set {
				if (value.HasValue) {
					var utcDt = value.Value;
					utcDt = utcDt.ToUniversalTime ();
					LastModifiedString = utcDt.ToString (LastModifiedDateFormat, CultureInfo.InvariantCulture);
				} else {
					LastModifiedString = null;
				}
			}
		}

		/// <summary>
		/// This is the serialized form; LastModified is ignored by JSON and derived from this
		/// field.
		/// </summary>
		public string LastModifiedString { get; set; }


	}
}
