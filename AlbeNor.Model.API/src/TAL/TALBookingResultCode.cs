/*
 * Maps the status strings returned by the booking service onto a fixed set of shared instances, so
 * a response can be tested with == against a named code instead of comparing raw text. Each named
 * instance registers itself in the static index dictionary from its constructor. The explicit
 * string cast and FromString look a string up in that index, and ToString or Name give the same
 * string back. Equality and hashing use the name alone, so two instances built from the same
 * string always compare equal. The index must be initialized before any named instance, and the
 * declaration order below ensures this.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    /// <summary>
    /// States that the result from a tal booking
    /// </summary>
    /// <remarks>
    /// Contains the result code from the booking. 
    /// To simplify comparing this result with an actual string, conversion operators
    /// is used to transform between <c>TALBookingResultCode</c> and <c>string</c>
    /// types represention the result. Use these operators to test wether two result states 
    /// are equal and when you need to present it as a string:
    /// <code>
    /// WriteLine(TALBookingResultCode.DoneBookedStudent.ToString());
    /// </code>
    /// or create it from a string:
    /// <code>
    /// if (result == (TALBookingResultCode)response.Status) {
    /// }
    /// </code>
    /// </remarks>
    public sealed class TALBookingResultCode
    {
        /// <summary>
        /// The exact service string. It is the only state an instance holds, and Equals,
        /// GetHashCode, == and ToString all read it.
        /// </summary>
        private readonly string name;

        public string Name { get { return name; } }

        /// <summary>
        /// Every instance goes through this constructor into the index, including the named codes
        /// below. Because it is public, other code can add codes at run time too.
        /// </summary>
        public TALBookingResultCode(string name)
        {
            this.name = name;
            // The indexer assigns rather than adds, so a second instance with a name already in
            // use, such as another new TALBookingResultCode("ErrorAlreadyBooked"), replaces the
            // first in the index. Later casts then return the newer object, while == still treats
            // both as equal. A null name makes the dictionary throw ArgumentNullException.
            index[name] = this;
        }

        /// <summary>
        /// Converts an original string created by the Tal Service to one of the enumeration types
        /// </summary>
        /// <example>
        /// <code>
        /// var resultcode = (TALBookingResultCode)response.Status;
        /// </code>
        /// </example>
        /// <returns>The appropriate type of the original string</returns>
        /// <exception cref="InvalidCastException">If the original string did not describe one of the enumerations</exception>
        public static explicit operator TALBookingResultCode ( string str )
        {
            TALBookingResultCode value;
            // The lookup is an exact, case-sensitive match: "DoneBookedStudent" returns the shared
            // instance, while "donebookedstudent" or an unlisted status falls through to the
            // exception. Reading index here first runs the static initializers, so all named codes
            // are registered before the first lookup. A null str makes TryGetValue throw
            // ArgumentNullException instead.
            if ( index.TryGetValue ( str, out value ) )
                return value;
            // The exception carries no text naming the rejected string, so a caller that wants it
            // for logging must keep the raw string itself.
            throw new InvalidCastException ();
        }

        /// <summary>
        /// Same lookup and same exceptions as the explicit cast, so FromString(code.ToString())
        /// returns the instance registered under that name.
        /// </summary>
        public static TALBookingResultCode FromString ( string str )
        {
            return (TALBookingResultCode)str;
        }

        /// <summary>
        /// Yields the original string that the Tal Service sends used as a representation for the enumerations
        /// </summary>
        public override string ToString ()
        {
            // Returns the same string as Name, so this and the cast round-trip:
            // (TALBookingResultCode)DoneBookedStudent.ToString() yields DoneBookedStudent again.
            return name;
        }

        public override bool Equals ( object obj )
        {
            if ( obj==null )
                return false;
            // An object of another type becomes null here and so is unequal even with the same
            // text. For example, TALUnbookingResultCode.InternalError does not equal
            // TALBookingResultCode.InternalError.
            var typesafe = obj as TALBookingResultCode;
            // Casting to object makes this a plain reference check instead of a call to this
            // type's own == operator.
            if ( (object)typesafe == null )
                return false;
            // Compares by ordinal string value, not by reference, so an instance made with the
            // public constructor equals the named one with the same text.
            return name.Equals ( typesafe.name );
        }

        public override int GetHashCode ()
        {
            // Hashes the same field that Equals compares, so equal codes hash alike and the type
            // works as a dictionary or set key.
            return name.GetHashCode ();
        }

        public static bool operator == ( TALBookingResultCode a, TALBookingResultCode b ) {
            // Covers the same instance on both sides and also two null operands, which count as
            // equal.
            if ( object.ReferenceEquals ( a, b ) )
                return true;
            // The casts to object are required: writing a == null here would call this operator
            // again and recurse until the stack overflows.
            if ( ((object)a == null) || ((object)b == null) )
                return false;
            return a.name.Equals ( b.name );
        }

        public static bool operator != ( TALBookingResultCode a, TALBookingResultCode b )
        {
            // Defined through == so the two operators can never disagree.
            return !(a==b);
        }
        
        /// <summary>
        /// Must stay declared above the named instances. Static fields initialize in textual order,
        /// so if the named codes came first, their constructors would find index still null. The
        /// type initializer would then fail, and every use of this class would throw
        /// TypeInitializationException.
        /// </summary>
        readonly static Dictionary<string, TALBookingResultCode> index = new Dictionary<string, TALBookingResultCode> ();

        /// <summary>
        /// The booking has been performed (for students without missing prerequisites)
        /// </summary>
        public static readonly TALBookingResultCode DoneBookedStudent = new TALBookingResultCode ( "DoneBookedStudent" );
        /// <summary>
        /// A student has been prebooked into the system (only allowed for students with registrations and missing prerequisites).
        /// </summary>
        public static readonly TALBookingResultCode DonePreBookedStudent = new TALBookingResultCode ( "DonePreBookedStudent" );
        /// <summary>
        /// The student does not exist in Ladok
        /// </summary>
        public static readonly TALBookingResultCode ErrorStudentDoesNotExistInLadok = new TALBookingResultCode ( "ErrorStudentDoesNotExistInLadok" );
        /// <summary>
        /// The examination to book does not exist
        /// </summary>
        public static readonly TALBookingResultCode ErrorExaminationDoesNotExist = new TALBookingResultCode ( "ErrorExaminationDoesNotExist" );
        /// <summary>
        /// The student is already booked for the examination
        /// </summary>
        public static readonly TALBookingResultCode ErrorAlreadyBooked = new TALBookingResultCode ( "ErrorAlreadyBooked" );
        /// <summary>
        /// The examination are marked as cancelled
        /// </summary>
        public static readonly TALBookingResultCode ErrorExaminationIsCancelled = new TALBookingResultCode ( "ErrorExaminationIsCancelled" );
        /// <summary>
        /// It is currently to early for booking the examination
        /// </summary>
        public static readonly TALBookingResultCode ErrorExaminationIsToEarlyForBooking = new TALBookingResultCode ( "ErrorExaminationIsToEarlyForBooking" );
        /// <summary>
        /// It is to late for booking the examination
        /// </summary>
        public static readonly TALBookingResultCode ErrorExaminationIsToLateforBooking = new TALBookingResultCode ( "ErrorExaminationIsToLateforBooking" );
        /// <summary>
        /// Booking, i.e. classroom, is full and can't accept additional students
        /// </summary>
        public static readonly TALBookingResultCode ErrorBookedLimited = new TALBookingResultCode ( "ErrorBookedLimited" );
        /// <summary>
        /// Reserverad code returned from Export at EvdeVan, not in use
        /// </summary>
        public static readonly TALBookingResultCode ErrorBookedResultcode = new TALBookingResultCode ( "ErrorBookedResultcode" );
        /// <summary>
        /// The booking to this examination is currently closed
        /// </summary>
        public static readonly TALBookingResultCode ErrorBookedNotAllowed = new TALBookingResultCode ( "ErrorBookedNotAllowed" );
        /// <summary>
        /// Databse error when trying to add student to SeatReservation
        /// </summary>
        public static readonly TALBookingResultCode ErrorBookedMaxPlats = new TALBookingResultCode ( "ErrorBookedMaxPlats" );
        /// <summary>
        /// The student i currently prebooked but have not been prebooked before.
        /// </summary>
        public static readonly TALBookingResultCode ErrorAlreadyPrebooked = new TALBookingResultCode ( "ErrorAlreadyPrebooked" );
        /// <summary>
        /// This examination is only available as prebooking for students at EvdeVan
        /// </summary>        
        public static readonly TALBookingResultCode ConfirmPreBookedStudent = new TALBookingResultCode ( "ConfirmPreBookedStudent" );
        /// <summary>
        /// The student is not registered but can prebooked
        /// </summary>        
        public static readonly TALBookingResultCode ErrorNotRegisteredStudent = new TALBookingResultCode ( "ErrorNotRegisteredStudent" );
        /// <summary>
        /// Confirmation
        /// </summary>
        public static readonly TALBookingResultCode ConfirmPreBookNotRegisteredStudent = new TALBookingResultCode ( "ConfirmPreBookNotRegisteredStudent" );
        /// <summary>
        /// Response from first bookExaminationOnStudent web service call
        /// </summary>
        public static readonly TALBookingResultCode DonePreBookedNotRegisteredStudent = new TALBookingResultCode ( "DonePreBookedNotRegisteredStudent" );
        /// <summary>
        /// Student has missing prerequisites but can prebook the examination
        /// </summary>
        public static readonly TALBookingResultCode ErrorMissingPrerequisitesStudent = new TALBookingResultCode ( "ErrorMissingPrerequisitesStudent" );
        /// <summary>
        /// Confirmation to ignore missing perequisites
        /// </summary>
        public static readonly TALBookingResultCode ConfirmPreBookMissingPrerequisitesStudent = new TALBookingResultCode ( "ConfirmPreBookMissingPrerequisitesStudent" );
        /// <summary>
        /// Response from first bookExaminationOnStudent web service call
        /// </summary>
        public static readonly TALBookingResultCode DonePreBookedMissingPrerequisitesStudent = new TALBookingResultCode ( "DonePreBookedMissingPrerequisitesStudent" );
        /// <summary>
        /// TAL version to old
        /// </summary>
        public static readonly TALBookingResultCode ErrorTooOldVersionUpdatePrirobex = new TALBookingResultCode ( "ErrorTooOldVersionUpdatePrirobex" );
        /// <summary>
        /// Internal Error
        /// </summary>
        public static readonly TALBookingResultCode InternalError = new TALBookingResultCode ( "InternalError" );
    }
}
