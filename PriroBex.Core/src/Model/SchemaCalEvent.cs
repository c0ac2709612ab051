/*
 * A calendar event with optional start and end times. EventStatus classifies it against the
 * current time from the settings service, and StartTime and EndTime render the times as 24-hour
 * "HH:mm" text, or "??" when a time is missing.
 */
using System;
using System.Globalization;
using PriroBex.Core.Service;

namespace PriroBex.Core.Model
{
	public class SchemaCalEvent
	{
		public DateTime? Start { get; set; }

		public DateTime? End { get; set; }

		public string Location { get; set; }

		public string Summary { get; set; }

		public string Description { get; set; }

        public CalEventStatus EventStatus
        {
            get
            {
                if (!Start.HasValue || !End.HasValue)
                {
                    return CalEventStatus.Unknown;
                }

                var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                var start = Start.Value;
                var end = End.Value;

                // An event starting exactly now is not Future: a zero difference falls through to
                // the end check, so it reads Ongoing unless it has already ended.
                var toStart = start - now;
                if (toStart.TotalMilliseconds > 0)
                {
                    return CalEventStatus.Future;
                }

                // Likewise an event ending exactly now is still Ongoing; only an end strictly
                // before now yields Past.
                var toEnd = end - now;
                if (toEnd.TotalMilliseconds < 0)
                {
                    return CalEventStatus.Past;
                }

                return CalEventStatus.Ongoing;
            }
        }

        public string StartTime
        {
            get
            {
                // "HH:mm"
                return Start.HasValue ? Start.Value.ToString("HH':'mm", CultureInfo.InvariantCulture) : "??";
            }
        }

        public string EndTime
        {
            get
            {
                // "HH:mm"
                return End.HasValue ? End.Value.ToString("HH':'mm", CultureInfo.InvariantCulture) : "??";
            }
        }
	}
}
