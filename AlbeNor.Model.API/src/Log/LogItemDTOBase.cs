/*
 * Base for log items, where each new instance stamps its own UTC creation time as a string.
 */
using System;
using System.Globalization;

namespace AlbeNor.Model.API.Log
{
    public class LogItemDTOBase
    {
        const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

        public LogItemDTOBase()
        {
            // The quoted separators and the invariant culture keep the text culture-independent,
            // and K renders "Z" for a UTC value; the format has no fractional seconds.
            TimestampUtc = DateTime.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public string TimestampUtc { get; set; }
    }
}
