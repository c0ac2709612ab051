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
            calendar.Set(
                dateTime.Year,
                dateTime.Month - 1,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute);
            return calendar.TimeInMillis;
        }
    }
}
