/*
 * Plain data holders for calendars and calendar events. A base type carries only a display name,
 * and two platform subclasses each add their own identifier and a default or primary flag. A
 * result type reports success or an error for an added event, along with the platform's event
 * identifier.
 */
using System;

namespace PriroBex.Core.Dependencies
{
    public class Calendar
    {
        public string CalendarName { get; set; }
    }

    public class IPhoneCalendar : Calendar
    {
        public string CalendarIdentifier { get; set; }

        public bool IsDefault { get; set; }
    }

    public class AndroidCalendar : Calendar
    {
        public long CalendarId { get; set; }

        public bool IsPrimary { get; set; }
    }

    public class AddCalendarEventResult
    {
        public bool Success { get; set; }

        public string CalendarName { get; set; }

        public DateTime? StartDate { get; set; }

        public string Error { get; set; }

        public string iPhoneCalendarEventIdentifier { get; set; }

        public long? AndroidEventId { get; set; }
    }
}
