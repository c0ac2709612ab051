/*
 * The signed-in user's identity and session, expiring through the base lifetime of 600 seconds.
 */
using System;

namespace PriroBex.Core.Model
{
    public class Whoami : ExpiringServerObject
    {
        public Whoami()
        {

        }
        public bool IsAuthenticated { get; set; }
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string LiUid { get; set; }
        public string LiUdomain { get; set; }
        public string Email { get; set; }
        public string Pnr { get; set; }
        /// <summary>
        /// A plain value; ShouldRefreshObject reads the base _ttl and is not affected by it.
        /// </summary>
        public long TTL { get; set; }
        public string Expires { get; set; }
        public bool CanOverride { get; set; }
        /// <summary>
        /// Parses Expires as a UTC timestamp such as 2020-01-31T12:00:00Z and compares it with the
        /// current UTC time. If parsing fails, including when Expires is null, TryParseExact sets
        /// dt to DateTime.MinValue, so the user counts as expired.
        /// </summary>
        public bool IsExpired {
            get {
                var dt = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime.TryParseExact (Expires, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out dt);

                return DateTime.UtcNow > dt;
            }
        }
    }
}
