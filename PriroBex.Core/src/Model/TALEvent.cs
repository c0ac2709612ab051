/*
 * Full event with times, registration window, booking flags, rooms and a warning text, on top of
 * TALEventLight. The constructor swaps the base lifetime of 600 seconds for TALEventTTL, so events
 * expire on their own schedule through ShouldRefreshObject. The string constants repeat the
 * property names so code can refer to properties by name.
 */
using System.Collections.Generic;
using PriroBex.Core.Util;
namespace PriroBex.Core.Model
{
    public class TALEvent:TALEventLight
    {
        public const string TimeFromProperty = "TimeFrom";
        public const string TimeToProperty = "TimeTo";
        public const string StudentInfoProperty = "StudentInfo";
        public const string IsCancelledProperty = "IsCancelled";
        public const string RegistrationStartDateProperty = "RegistrationStartDate";
        public const string RegistrationEndDateProperty = "RegistrationEndDate";
        public const string IsBookableInFutureProperty = "IsBookableInFuture";
        public const string IsUnbookableProperty = "IsUnbookable";
        public const string IsPnrBookedProperty = "IsPnrBooked";
        public const string IsCachableProperty = "IsCachable";
        public const string RoomProperty = "Room";
        public const string IsFinalProperty = "IsFinal";
        public const string FormatedRegistrationStartDateProperty = "FormatedRegistrationStartDate";
        public const string FormatedRegistrationEndDateProperty = "FormatedRegistrationEndDate";
        public const string OtherRoomsProperty = "OtherRooms";
        public const string OtherRoomsListProperty = "OtherRoomsList";
        public const string LocalizedRegisterWarningProperty = "LocalizedRegisterWarning";
        public const string IsLastEventForTestProperty = "IsLastEventForTest";
        public const string IsSecondToLastEventForTestProperty = "IsSecondToLastEventForTest";

        /// <summary>
        /// Fixed to Booking for every instance of this type.
        /// </summary>
        public override TALEventType TALEventType { get { return TALEventType.Booking; } }

        public TALEvent ():base()
        {
            // Runs after the base constructor has stamped DataTimestamp, so only the lifetime
            // changes, not the start time.
            _ttl = TALEventTTL;  // Three minutes TTL

        }
        /// <summary>
        /// Times and dates are kept as strings and are not parsed here; the Formated variants are
        /// separate values supplied alongside them.
        /// </summary>
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
        public string StudentInfo { get; set; }
        public bool IsCancelled { get; set; }
        public string RegistrationStartDate { get; set; }
        public string RegistrationEndDate { get; set; }
        public bool IsBookableInFuture { get; set; }
        public bool IsUnbookable { get; set; }
        public bool IsPnrBooked { get; set; }
        public bool IsCachable { get; set; }
        public string Room { get; set; }
        /// <summary>
        /// Nullable code read by the two properties below; null or any value other than 2 or 3
        /// makes both false.
        /// </summary>
        public int? IsFinal { get; set; }
        public string FormatedRegistrationStartDate { get; set; }
        public string FormatedRegistrationEndDate { get; set; }
        public string OtherRooms { get; set; }
        /// <summary>
        /// Not initialised, so it is null until assigned.
        /// </summary>
        public IEnumerable<TALEventRoom> OtherRoomsList { get; set; }
        public string LocalizedRegisterWarning { get; set; }
        /// <summary>
        /// IsFinal 3 gives true here; IsFinal 2 gives true for IsSecondToLastEventForTest instead.
        /// </summary>
        public bool IsLastEventForTest { get { return IsFinal == 3; } }
        public bool IsSecondToLastEventForTest { get { return IsFinal == 2; } }
    }
}
