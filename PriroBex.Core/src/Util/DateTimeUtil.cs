using System;
using PriroBex.Core.Service;

namespace PriroBex.Core.Util
{
    public static class DateTimeUtil
    {
        public static long SecondsSince1970
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        /// <summary>
        /// Short weekday and date in the app's language, e.g. "Fri 18 Dec". A heading starts with a capital;
        /// inside a sentence the language's own casing is kept.
        /// </summary>
        public static string ToShortWeekDayDateString(this DateTime dateTime, bool inSentence)
        {
            var text = dateTime.ToString("ddd d MMM", ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo());
            return inSentence ? text : char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
