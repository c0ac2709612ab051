/*
 * Base for objects loaded from a server that go stale. Freshness counts from construction, and
 * subclasses set _ttl in their own constructors to change the lifetime.
 */
using PriroBex.Core.Util;
namespace PriroBex.Core.Model
{
    public abstract class ExpiringServerObject
    {
        public long DataTimestamp { get; set; }
        /// <summary>
        /// Lifetime in seconds; subclasses overwrite it after this base constructor has run.
        /// </summary>
        protected long _ttl = (60 * 10);// default ttl is 10 minutes
        public ExpiringServerObject ()
        {
            DataTimestamp = DateTimeUtil.SecondsSince1970;
        }

        public bool ShouldRefreshObject ()
        {
            // True when strictly more than _ttl seconds have passed: created at 1000 with ttl 600,
            // a check at 1600 is false and at 1601 is true.
            return DateTimeUtil.SecondsSince1970 - DataTimestamp > _ttl;
        }
    }
}
