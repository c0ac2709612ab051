/*
 * Defines a string-backed set of result codes: Success, ReachabilityError, ContractError and
 * InternalError, each a static instance that registers itself by name in Index as it is built. The
 * explicit string cast and FromString look a name up in that Index, and ToString and Name give it
 * back. Equals, GetHashCode and the == and != operators compare names, not references.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.Campusbuss
{
    public sealed class CampusbussResultCode
    {
        public string Name { get => _name; }

        private readonly String _name;

        /// <summary>
        /// Must precede the static instances; otherwise it is still null when their
        /// constructors run and the type fails to initialize.
        /// </summary>
        private static readonly Dictionary<String, CampusbussResultCode> Index = new Dictionary<String, CampusbussResultCode>();

        /// <summary>
        /// Being public, this also registers any new name, and a repeated name overwrites its Index
        /// entry, so later casts return the newest instance.
        /// </summary>
        public CampusbussResultCode(String name)
        {
            _name = name;
            Index[name] = this;
        }

        public static readonly CampusbussResultCode Success = new CampusbussResultCode("Success");
        public static readonly CampusbussResultCode ReachabilityError = new CampusbussResultCode("ReachabilityError");
        public static readonly CampusbussResultCode ContractError = new CampusbussResultCode("ContractError");
        public static readonly CampusbussResultCode InternalError = new CampusbussResultCode("InternalError");

        public static explicit operator CampusbussResultCode(String str)
        {
            // Returns the registered instance only for an exact, case-sensitive match. Anything
            // else, such as "success", falls through to the InvalidCastException, and a null
            // string throws from TryGetValue.
            if (Index.TryGetValue(str, out var result))
            {
                return result;
            }

            throw new InvalidCastException();
        }

        public static CampusbussResultCode FromString(String str) { return (CampusbussResultCode)str; }
        public override String ToString() { return _name; }

        /// <summary>
        /// Two distinct instances with the same name are equal, and a non-null object of another
        /// type is not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as CampusbussResultCode;
            if ((Object)a == null)
            {
                return false;
            }
            return _name.Equals(a._name);
        }

        /// <summary>
        /// Hashes the name so that instances equal under Equals share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        /// <summary>
        /// The Object casts force reference checks and keep this operator from calling itself: the
        /// same reference or two nulls give true, and exactly one null gives false.
        /// </summary>
        public static bool operator ==(CampusbussResultCode a, CampusbussResultCode b)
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

        public static bool operator !=(CampusbussResultCode a, CampusbussResultCode b)
        {
            return !(a == b);
        }
    }
}
