/*
 * Turns the prebooking reason strings sent by the booking service into shared instances that can
 * be compared with ==. Constructing an instance stores its string in a private static index. The
 * explicit cast and FromString read that index back and throw InvalidCastException for any string
 * it does not hold. Equality and hashing use the string only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeNor.Model.API.TAL
{
    /// <summary>
    /// This class provides simple enumeration-like structures describing prebook type
    /// </summary>
    /// <remarks>
    /// Thes implementation tries to mimick an enumeration and provides easy access to the underlying
    /// original string, classnames, and conversion between enumerations of this class, strings and wether
    /// two state instances are the same.
    /// 
    /// To simplify comparing states with results, conversion operators is provided that can be used 
    /// both ways (both use <c>TALBookingResultCode</c> and <c>string</c> to represent result states):
    /// 
    /// see <c>TALBookingResultCode</c> for examples
    /// </remarks>
    public sealed class TALPreBookType
    {
        private readonly string name;

        public string Name { get { return name; } }

        public TALPreBookType(string name)
        {
            this.name = name;
            // Assigning through the indexer means a repeated name replaces the earlier entry
            // instead of throwing.
            index[name] = this;
        }

        /// <summary>
        /// Converts an original string created by the Tal Service to one of the enumeration types
        /// </summary>
        /// <example>
        /// <code>
        /// var PreBookType = (TALPreBookType)response.Status;
        /// </code>
        /// </example>
        /// <returns>The appropriate type of the original string</returns>
        /// <exception cref="InvalidCastException">If the original string did not describe one of teh enumerations</exception>
        public static explicit operator TALPreBookType(string str)
        {
            TALPreBookType value;
            // Exact ordinal match: "MaxPlats" gives MaxPlats, while "maxplats" throws
            // InvalidCastException. A null str throws ArgumentNullException from the dictionary
            // before this test.
            if (index.TryGetValue(str, out value))
                return value;
            throw new InvalidCastException();
        }

        public static TALPreBookType FromString(string str)
        {
            return (TALPreBookType)str;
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
            // Instances of other code classes become null here, so having the same text as another
            // type's code never makes them equal.
            var typesafe = obj as TALPreBookType;
            if ((object)typesafe == null)
                return false;
            return name.Equals(typesafe.name);
        }

        public override int GetHashCode()
        {
            // Derived from name so that it agrees with Equals.
            return name.GetHashCode();
        }

        public static bool operator ==(TALPreBookType a, TALPreBookType b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            // Casting to object keeps these null checks from calling this operator again.
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.name.Equals(b.name);
        }

        public static bool operator !=(TALPreBookType a, TALPreBookType b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Must come before the named instances below, because static fields initialize in
        /// declaration order and their constructors write into this dictionary.
        /// </summary>
        readonly static Dictionary<string, TALPreBookType> index = new Dictionary<string, TALPreBookType>();

        /// <summary>
        /// No of students from this exam by this organisation has exceeded preliminary limit
        /// </summary>
        public static readonly TALPreBookType MaxPlats = new TALPreBookType("MaxPlats");
        /// <summary>
        /// Student is not registered on required course
        /// </summary>
        public static readonly TALPreBookType NotRegistered = new TALPreBookType("NotRegistered");
        /// <summary>
        /// Student has missing prerequisites
        /// </summary>
        public static readonly TALPreBookType MissingPrerequisites = new TALPreBookType("MissingPrerequisites");
    }
}
