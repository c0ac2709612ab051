/*
 * Treats the status strings of the unbooking call the same way as the booking codes. Each named
 * instance records its string in a private static index when it is constructed. The explicit cast
 * and FromString turn a response string back into that shared instance, and ToString returns the
 * string unchanged. Equality and hashing depend only on the name. The index belongs to this class
 * alone, so a string such as InternalError maps only to this type's instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeNor.Model.API.TAL
{
    /// <summary>
    /// This class provides simple enumeration-like structures describing the result from a unbooking
    /// request.
    /// </summary>
    /// <remarks>
    /// Thes implementation tries to mimick an enumeration and provides easy access to the underlying
    /// original string, classnames, and conversion between enumerations of this class, strings and wether
    /// two state instances are the same.
    /// 
    /// To simplify comparing states with results, conversion operators is provided that can be used 
    /// both ways (both use <c>TALBookingResultCode</c> and <c>string</c> to represent result states):
    /// <code>
    ///	Console.WriteLine(TALBookingResultCode.DoneBookedStudent.ToString());
    /// </code>
    /// or you can convert a web service response into one of the TALBookingResultCode:
    /// <code>
    /// if (result == (TALBookingResultCode)response.Status) {
    ///		// do things here
    /// }
    /// </code>   
    /// </remarks>
    public sealed class TALUnbookingResultCode
    {
        private readonly string name;

        public string Name { get { return name; } }

        /// <summary>
        /// Every named instance registers here during static initialization. Constructing another
        /// instance with an existing name overwrites that entry, so casts return the newest object
        /// while == still finds the two equal by name.
        /// </summary>
        public TALUnbookingResultCode(string name)
        {
            this.name = name;
            index[name] = this;
        }

        /// <summary>
        /// Converts an original string created by the Tal Service to one of the enumeration types
        /// </summary>
        /// <example>
        /// <code>
        /// var resultcode = (TALUnbookingResultCode)response.Status;
        /// </code>
        /// </example>
        /// <returns>The appropriate type of the original string</returns>
        /// <exception cref="InvalidCastException">If the original string did not describe one of teh enumerations</exception>
        public static explicit operator TALUnbookingResultCode(string str)
        {
            TALUnbookingResultCode value;
            // Exact, case-sensitive match: "DoneUnbookedStudent" succeeds, while
            // "doneUnbookedStudent" throws InvalidCastException. A null str makes the dictionary
            // throw ArgumentNullException before this test.
            if (index.TryGetValue(str, out value))
                return value;
            throw new InvalidCastException();
        }

        public static TALUnbookingResultCode FromString(string str)
        {
            // Same result and same exceptions as the cast above.
            return (TALUnbookingResultCode)str;
        }

        /// <summary>
        /// Yields the original string that the Tal Service sends used as a representation for the enums
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // A code of another type, such as TALBookingResultCode.ErrorExaminationDoesNotExist,
            // becomes null here and compares unequal even though it shares the text.
            var typesafe = obj as TALUnbookingResultCode;
            // The object cast makes this a reference test instead of a call to the overloaded ==.
            if ((object)typesafe == null)
                return false;
            return name.Equals(typesafe.name);
        }

        public override int GetHashCode()
        {
            // Based on the same name that Equals uses, so equal codes always produce the same
            // hash.
            return name.GetHashCode();
        }

        public static bool operator ==(TALUnbookingResultCode a, TALUnbookingResultCode b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            // Comparing through object keeps this null test from calling this operator again.
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.name.Equals(b.name);
        }

        public static bool operator !=(TALUnbookingResultCode a, TALUnbookingResultCode b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Declared before the named instances because static fields initialize in source order. If
        /// it were moved below them, the first constructor call would write into null and the type
        /// would fail to initialize.
        /// </summary>
        readonly static Dictionary<string, TALUnbookingResultCode> index = new Dictionary<string, TALUnbookingResultCode>();

        /// <summary>
        /// Ok. The booking has been removed.
        /// </summary>
        public static readonly TALUnbookingResultCode DoneUnbookedStudent = new TALUnbookingResultCode("DoneUnbookedStudent");
        /// <summary>
        /// The examination to unbook does not exist.
        /// </summary>
        public static readonly TALUnbookingResultCode ErrorExaminationDoesNotExist = new TALUnbookingResultCode("ErrorExaminationDoesNotExist");
        /// <summary>
        /// The student is not booked.
        /// </summary>
        public static readonly TALUnbookingResultCode ErrorAlreadyUnbooked = new TALUnbookingResultCode("ErrorAlreadyUnbooked");
        /// <summary>
        /// The examination is marked as cancelled.
        /// </summary>
        public static readonly TALUnbookingResultCode ErrorExaminationIsCancelled = new TALUnbookingResultCode("ErrorExaminationIsCancelled");
        /// <summary>
        /// It is to late to unbook from the examination.
        /// </summary>
        public static readonly TALUnbookingResultCode ErrorExaminationIsToLateforUnbooking = new TALUnbookingResultCode("ErrorExaminationIsToLateforUnbooking");
        /// <summary>
        /// Unbooking from this examination is not allowed.
        /// </summary>
        public static readonly TALUnbookingResultCode ErrorUnbookedNotAllowed = new TALUnbookingResultCode("ErrorUnbookedNotAllowed");
        /// <summary>
        /// Only EvdeVan students - confirm that you want to unbook
        /// </summary>
        public static readonly TALUnbookingResultCode ConfirmUnbookStudent = new TALUnbookingResultCode("ConfirmUnbookStudent");
        /// <summary>
        /// Internal error.
        /// </summary>
        public static readonly TALUnbookingResultCode InternalError = new TALUnbookingResultCode("InternalError");
    }
}
