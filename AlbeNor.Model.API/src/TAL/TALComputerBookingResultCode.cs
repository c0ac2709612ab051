/*
 * Maps the status strings from computer booking onto shared instances. The constructor fills a
 * static string index, and the explicit cast and FromString read it, throwing InvalidCastException
 * for unknown strings. Equality, hashing and ToString all depend on the stored string.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public sealed class TALComputerBookingResultCode
    {
        private readonly string name;
        public string Name { get { return name; } }

        public TALComputerBookingResultCode(string name)
        {
            this.name = name;
            // A later instance with the same name takes over its index entry. A null name throws
            // ArgumentNullException.
            index[name] = this;
        }

        public static explicit operator TALComputerBookingResultCode(string str)
        {
            TALComputerBookingResultCode value;
            // Case-sensitive: "Ok" matches, but "OK" does not and throws InvalidCastException.
            if ( index.TryGetValue( str, out value ) )
                return value;
            throw new InvalidCastException();
        }

        public static TALComputerBookingResultCode FromString(string str)
        {
            return (TALComputerBookingResultCode)str;
        }

        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // A code of another type, such as TALComputerUnbookingResultCode.Ok, becomes null here
            // and is unequal even though its text is also Ok.
            var typesafe = obj as TALComputerBookingResultCode;
            if ((object)typesafe == null)
                return false;
            return name.Equals(typesafe.name);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public static bool operator ==(TALComputerBookingResultCode a, TALComputerBookingResultCode b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            // The object casts make these reference checks, so this operator does not call itself.
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.name.Equals(b.name);
        }

        public static bool operator !=(TALComputerBookingResultCode a, TALComputerBookingResultCode b)
        {
            return !(a == b);
        }
        
        /// <summary>
        /// Kept above the named instances because static initializers run in textual order and each
        /// constructor adds to this dictionary.
        /// </summary>
        readonly static Dictionary<string, TALComputerBookingResultCode> index = new Dictionary<string, TALComputerBookingResultCode>();

        /// <summary>
        /// The booking has been performed
        /// </summary>
        public static readonly TALComputerBookingResultCode Ok = new TALComputerBookingResultCode("Ok");
        /// <summary>
        /// The booking to this computer is currently closed
        /// </summary>
        public static readonly TALComputerBookingResultCode ErrorBookedNotAllowed = new TALComputerBookingResultCode("ErrorBookedNotAllowed");
        /// <summary>
        /// No computer is available for booking
        /// </summary>
        public static readonly TALComputerBookingResultCode ErrorNoComputerAvailable = new TALComputerBookingResultCode("ErrorNoComputerAvailable");
        /// <summary>
        /// An error that currently can't be handled by PriroBex (somthing to do with preconditions ("Villkor för dator bokning") for example)
        /// </summary>
        public static readonly TALComputerBookingResultCode ErrorContactExaminationService = new TALComputerBookingResultCode("ErrorContactExaminationService");
        /// <summary>
        /// Unexpected internal error
        /// </summary>
        public static readonly TALComputerBookingResultCode InternalError = new TALComputerBookingResultCode("InternalError");
    }
}
