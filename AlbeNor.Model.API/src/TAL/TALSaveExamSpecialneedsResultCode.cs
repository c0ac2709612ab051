/*
 * Converts the status strings returned when saving special exam arrangements into shared,
 * comparable instances. Each instance stores its string and registers itself in a static
 * dictionary from its constructor. The explicit cast and FromString look strings up there, and
 * ToString gives the string back. Equality and hash codes use the string only, so separately
 * constructed instances with the same text compare equal. The index dictionary must be initialized
 * before the named codes, which is why it is declared above them.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    /// <summary>
    /// Sealed, so the set of codes can grow only through the public constructor, not through
    /// subclasses.
    /// </summary>
    public sealed class TALSaveExamSpecialNeedsResultCode
    {
        private readonly string name;

        public string Name { get { return name; } }

        public TALSaveExamSpecialNeedsResultCode(string name)
        {
            this.name = name;
            // Overwrites rather than adds, so a duplicate name replaces the earlier instance in
            // the lookup. A null name throws ArgumentNullException from the dictionary.
            index[name] = this;
        }

        /// <summary>
        /// Converts an original string created by the Tal Service to one of the enumeration types
        /// </summary>
        /// <example>
        /// <code>
        /// var resultcode = (TALSaveExamSpecialNeedsResultCode)response.Status;
        /// </code>
        /// </example>
        /// <returns>The appropriate type of the original string</returns>
        /// <exception cref="InvalidCastException">If the original string did not describe one of the enumerations</exception>
        public static explicit operator TALSaveExamSpecialNeedsResultCode(string str)
        {
            TALSaveExamSpecialNeedsResultCode value;
            // Exact, case-sensitive match on the service string: "Saved" returns Saved, while
            // "saved" or a code not defined below throws InvalidCastException. A null str throws
            // ArgumentNullException instead.
            if (index.TryGetValue(str, out value))
                return value;
            throw new InvalidCastException();
        }

        public static TALSaveExamSpecialNeedsResultCode FromString(string str)
        {
            return (TALSaveExamSpecialNeedsResultCode)str;
        }

        /// <summary>
        /// Yields the original string that the Tal Service sends used as a representation for the enumerations
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var typesafe = obj as TALSaveExamSpecialNeedsResultCode;
            // The object cast keeps this a reference test instead of a call to the overloaded ==.
            if ((object)typesafe == null)
                return false;
            return name.Equals(typesafe.name);
        }

        public override int GetHashCode()
        {
            // Hashes the name Equals compares, so the two stay consistent for dictionary and set
            // use.
            return name.GetHashCode();
        }

        public static bool operator ==(TALSaveExamSpecialNeedsResultCode a, TALSaveExamSpecialNeedsResultCode b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            // Both sides go through object so that the null test does not call this operator
            // again.
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.name.Equals(b.name);
        }

        public static bool operator !=(TALSaveExamSpecialNeedsResultCode a, TALSaveExamSpecialNeedsResultCode b)
        {
            return !(a == b);
        }
        
        /// <summary>
        /// Static fields initialize from top to bottom, so this must stay above the instances that
        /// add themselves to it during construction.
        /// </summary>
        readonly static Dictionary<string, TALSaveExamSpecialNeedsResultCode> index = new Dictionary<string, TALSaveExamSpecialNeedsResultCode>();

        /// <summary>
        /// Ok. The special needs has been added as an student option(s).
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode Saved = new TALSaveExamSpecialNeedsResultCode("Saved");
        /// <summary>
        /// The student is not booked.
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode ErrorNoBooking = new TALSaveExamSpecialNeedsResultCode("ErrorNoBooking");
        /// <summary>
        /// The examination are marked as cancelled
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode ErrorExaminationIsCancelled = new TALSaveExamSpecialNeedsResultCode("ErrorExaminationIsCancelled");
        /// <summary>
        /// The examination are closed for booking - Can no longer be changed.
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode ErrorExaminationIsClosedForBooking = new TALSaveExamSpecialNeedsResultCode("ErrorExaminationIsClosedForBooking");
        /// <summary>
        /// The examination/student has no longer any available special needs time period
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode ErrorNoSpecialNeedsTimePeriod = new TALSaveExamSpecialNeedsResultCode("ErrorNoSpecialNeedsTimePeriod");
        /// <summary>
        /// The special needs is not valid for the student or examination, special needs might been saved for other special needs in the list
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved = 
            new TALSaveExamSpecialNeedsResultCode("WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved");
        /// <summary>
        /// Internal error = Unexpected
        /// </summary>
        public static readonly TALSaveExamSpecialNeedsResultCode InternalError = new TALSaveExamSpecialNeedsResultCode("InternalError");
    }
}
