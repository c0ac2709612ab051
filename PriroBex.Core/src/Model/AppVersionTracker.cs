/*
 * Tracks whether the app is outdated and when the user was last told, so ShouldNotifyUser can
 * space out reminders; UserWasNotified must be called after each reminder to restart the wait.
 */
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    public class AppVersionTracker
    {
        /// <summary>
        /// Delay in seconds (600) that must pass after the last notification before another is due.
        /// </summary>
        public const long OutdatedAppNotificationDelay = 60 * 10; // Ten minutes  
        /// <summary>
        /// Seconds since 1970 when the user was last notified; stays 0 until UserWasNotified runs,
        /// so the first check on an outdated app is immediately true.
        /// </summary>
        public long NotificationTimestamp { get; set; }
        public bool IsOutdated { get; set; }
        public AppVersionTracker ()
        {
            IsOutdated = false;
        }

        public void UserWasNotified () {
            NotificationTimestamp = DateTimeUtil.SecondsSince1970;
        }

        /// <summary>
        /// True only when outdated and strictly more than 600 seconds have passed: notified at
        /// 1000, a check at 1600 gives 1000 &gt; 1000, false; at 1601 it gives true.
        /// </summary>
        public bool ShouldNotifyUser () {
            return IsOutdated && DateTimeUtil.SecondsSince1970 - OutdatedAppNotificationDelay > NotificationTimestamp;
        }
    }
}
