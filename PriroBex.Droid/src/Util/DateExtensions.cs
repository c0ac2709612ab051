/*
 * Converts a DateTime to epoch milliseconds by reading its fields as wall-clock time in the
 * device's default Java time zone. DateTime.Kind is ignored.
 */
using System;
using Java.Lang;
using Java.Util;

namespace PriroBex.Droid.Util
{
    public static class DateExtensions
    {
        public static long TimeInMillis(this DateTime dateTime)
        {
            Calendar calendar = Calendar.Instance;
            // Clear zeroes the milliseconds field, which is added back separately. The month is
            // shifted by one because Java months start at 0.
            calendar.Clear();
            calendar.Set(
                dateTime.Year,
                dateTime.Month - 1,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute,
                dateTime.Second);
            return calendar.TimeInMillis + dateTime.Millisecond;
        }
    }
}
