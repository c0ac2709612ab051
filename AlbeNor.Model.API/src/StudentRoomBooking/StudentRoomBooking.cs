/*
 * Result codes for the three room operations (booking, searching and cancelling), each as its own
 * closed set of named instances. The three classes repeat one pattern: a constructor stores the
 * name and writes itself into that class's private static dictionary, the explicit string cast
 * reads it back, and equality, hashing and the operators all go through the stored name. Because
 * each class keeps its own dictionary, the same text, such as "Success" or "InternalError", maps
 * to a different object in each class. A BookRoomResultCode therefore never equals an
 * UnbookRoomResultCode, even when their names match.
 */
using System;
using System.Collections.Generic;
using AlbeNor.Model.API.Schema;

namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// The booking outcomes: one success code, the specific error codes a booking can report, and
    /// generic and internal failures.
    /// </summary>
    public sealed class BookRoomResultCode
    {
        public string Name { get { return _name; } }

        private readonly String _name;

        /// <summary>
        /// Shared by every instance of this class. Static initializers run top to bottom, so this
        /// dictionary exists before the seventeen instances below are built and register
        /// themselves.
        /// </summary>
        private static readonly Dictionary<String, BookRoomResultCode> index = new Dictionary<String, BookRoomResultCode>();

        /// <summary>
        /// Public, so callers can create further codes. A new instance whose name is already
        /// registered replaces the dictionary entry, and afterwards the cast returns the new
        /// object, though it still equals the original because equality is by name. A null name
        /// throws when it is used as a dictionary key.
        /// </summary>
        public BookRoomResultCode(String name)
        {
            _name = name;
            // Uses indexer assignment rather than Add, so a repeated name overwrites the entry
            // instead of throwing ArgumentException.
            index[name] = this;
        }

        public static readonly BookRoomResultCode Success = new BookRoomResultCode("Success");
        public static readonly BookRoomResultCode ErrorUserNotFound = new BookRoomResultCode("ErrorUserNotFound");
        public static readonly BookRoomResultCode ErrorRoomNotFound = new BookRoomResultCode("ErrorRoomNotFound");
        public static readonly BookRoomResultCode ErrorNotBookableByStudents = new BookRoomResultCode("ErrorNotBookableByStudents");
        public static readonly BookRoomResultCode ErrorRoomNotBookableBefore7 = new BookRoomResultCode("ErrorRoomNotBookableBefore7");
        public static readonly BookRoomResultCode ErrorRoomNotBookableAfter22 = new BookRoomResultCode("ErrorRoomNotBookableAfter22");
        public static readonly BookRoomResultCode ErrorTooLateToBook = new BookRoomResultCode("ErrorTooLateToBook");
        public static readonly BookRoomResultCode ErrorTooLateToRebook = new BookRoomResultCode("ErrorTooLateToRebook");
        public static readonly BookRoomResultCode ErrorTooEarlyToBook48H = new BookRoomResultCode("ErrorTooEarlyToBook48H");
        public static readonly BookRoomResultCode ErrorTooEarlyToBook14D = new BookRoomResultCode("ErrorTooEarlyToBook14D");
        public static readonly BookRoomResultCode ErrorReachedMax4Bookings = new BookRoomResultCode("ErrorReachedMax4Bookings");
        public static readonly BookRoomResultCode ErrorReachedMax4HBooked = new BookRoomResultCode("ErrorReachedMax4HBooked");
        public static readonly BookRoomResultCode ErrorBookingShouldBeMax4H = new BookRoomResultCode("ErrorBookingShouldBeMax4H");
        public static readonly BookRoomResultCode ErrorGenericError = new BookRoomResultCode("ErrorGenericError");
        public static readonly BookRoomResultCode ErrorTimeEditError = new BookRoomResultCode("ErrorTimeEditError");
        public static readonly BookRoomResultCode ErrorUnknownError = new BookRoomResultCode("ErrorUnknownError");
        public static readonly BookRoomResultCode InternalError = new BookRoomResultCode("InternalError");

        public static explicit operator BookRoomResultCode(String str)
        {
            BookRoomResultCode result;
            // Example: (BookRoomResultCode)"ErrorTooLateToBook" returns the static
            // ErrorTooLateToBook instance, but "ErrorTooLateToBook " with a trailing space, or
            // with different casing, finds nothing and throws InvalidCastException.
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        /// <summary>
        /// Same lookup as the explicit cast, for callers that prefer a method, so
        /// FromString(code.ToString()) gives back the registered instance for that name.
        /// </summary>
        public static BookRoomResultCode FromString(String str) { return (BookRoomResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as BookRoomResultCode;
            // Casts to Object so the test compares references and does not call this class's own
            // operator ==. A non-null object of another type makes the as-cast yield null, so it
            // ends here with false.
            if ((Object)a == null)
            {
                return false;
            }
            return _name.Equals(a._name);
        }

        /// <summary>
        /// Hashes the name, matching Equals, so two instances with the same name fall into the same
        /// bucket when used as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        public static bool operator ==(BookRoomResultCode a, BookRoomResultCode b)
        {
            // The reference check comes first and returns true when both sides are null or are the
            // same instance, so the null test below only ever sees the case of exactly one null.
            if ((Object)a == (Object)b)
            {
                return true;
            }
            if((Object)a == null || (Object)b == null)
            {
                return false;
            }
            return a._name.Equals(b._name);
        }

        public static bool operator !=(BookRoomResultCode a, BookRoomResultCode b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// The room-search outcomes, built the same way as BookRoomResultCode but with its own
    /// dictionary, so its "Success" is a separate object from the booking one.
    /// </summary>
    public sealed class FindRoomsResultCode
    {
        public string Name { get { return _name; } }

        private readonly String _name;

        private static readonly Dictionary<String, FindRoomsResultCode> index = new Dictionary<String, FindRoomsResultCode>();

        public FindRoomsResultCode(String name)
        {
            _name = name;
            index[name] = this;
        }

        public static readonly FindRoomsResultCode Success = new FindRoomsResultCode("Success");
        public static readonly FindRoomsResultCode ErrorNoRoomsForLocationTooFarAway = new FindRoomsResultCode("ErrorNoRoomsForLocationTooFarAway");
        public static readonly FindRoomsResultCode ErrorUnknownError = new FindRoomsResultCode("ErrorUnknownError");
        public static readonly FindRoomsResultCode InternalError = new FindRoomsResultCode("InternalError");

        public static explicit operator FindRoomsResultCode(String str)
        {
            FindRoomsResultCode result;
            // An unregistered or differently cased name throws InvalidCastException, so callers
            // parsing service text must expect that exception rather than a null.
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        public static FindRoomsResultCode FromString(String str) { return (FindRoomsResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as FindRoomsResultCode;
            if ((Object)a == null)
            {
                return false;
            }
            return _name.Equals(a._name);
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        public static bool operator ==(FindRoomsResultCode a, FindRoomsResultCode b)
        {
            if ((Object)a == (Object)b)
            {
                return true;
            }
            if((Object)a == null || (Object)b == null)
            {
                return false;
            }
            return a._name.Equals(b._name);
        }

        public static bool operator !=(FindRoomsResultCode a, FindRoomsResultCode b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// The cancellation outcomes, again with a private dictionary and name-based equality; nine
    /// codes are registered when the type initializes.
    /// </summary>
    public sealed class UnbookRoomResultCode
    {
        public string Name { get { return _name; } }

        private readonly String _name;

        private static readonly Dictionary<String, UnbookRoomResultCode> index = new Dictionary<String, UnbookRoomResultCode>();

        public UnbookRoomResultCode(String name)
        {
            _name = name;
            index[name] = this;
        }

        public static readonly UnbookRoomResultCode Success = new UnbookRoomResultCode("Success");
        public static readonly UnbookRoomResultCode ErrorBookingNotFound = new UnbookRoomResultCode("ErrorBookingNotFound");
        public static readonly UnbookRoomResultCode ErrorNotAllowedBookingNotStudentBooking = new UnbookRoomResultCode("ErrorNotAllowedBookingNotStudentBooking");
        public static readonly UnbookRoomResultCode ErrorNotAllowedBookingDoesNotBelongToUnbooker = new UnbookRoomResultCode("ErrorNotAllowedBookingDoesNotBelongToUnbooker");
        public static readonly UnbookRoomResultCode ErrorTooLateToUnbook = new UnbookRoomResultCode("ErrorTooLateToUnbook");
        public static readonly UnbookRoomResultCode ErrorRoomNotFound = new UnbookRoomResultCode("ErrorRoomNotFound");
        public static readonly UnbookRoomResultCode ErrorTimeEditError = new UnbookRoomResultCode("ErrorTimeEditError");
        public static readonly UnbookRoomResultCode ErrorUnknownError = new UnbookRoomResultCode("ErrorUnknownError");
        public static readonly UnbookRoomResultCode InternalError = new UnbookRoomResultCode("InternalError");

        public static explicit operator UnbookRoomResultCode(String str)
        {
            UnbookRoomResultCode result;
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        public static UnbookRoomResultCode FromString(String str) { return (UnbookRoomResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as UnbookRoomResultCode;
            if ((Object)a == null)
            {
                return false;
            }
            // string.Equals compares ordinally, so names differing only in case are different
            // codes here and in the operators.
            return _name.Equals(a._name);
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        public static bool operator ==(UnbookRoomResultCode a, UnbookRoomResultCode b)
        {
            if ((Object)a == (Object)b)
            {
                return true;
            }
            if((Object)a == null || (Object)b == null)
            {
                return false;
            }
            return a._name.Equals(b._name);
        }

        public static bool operator !=(UnbookRoomResultCode a, UnbookRoomResultCode b)
        {
            // Defined through == so both operators always agree, including on nulls.
            return !(a == b);
        }
    }
}
