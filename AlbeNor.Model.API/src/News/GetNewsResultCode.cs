/*
 * Outcome codes for loading news, using the same name-keyed registry as the other result codes.
 * Each instance adds itself to Index when built, and the string cast, FromString, Equals, hashing
 * and the operators all work through the name.
 */
using System;
using System.Collections.Generic;
using AlbeNor.Model.API.Schema;

namespace AlbeNor.Model.API.News
{
    public sealed class GetNewsResultCode
    {
        public string Name { get => _name; }

        private readonly String _name;

        /// <summary>
        /// Must precede the three static instances; otherwise it is still null when their
        /// constructors run and the type fails to initialize.
        /// </summary>
        private static readonly Dictionary<String, GetNewsResultCode> Index = new Dictionary<String, GetNewsResultCode>();

        public GetNewsResultCode(String name)
        {
            _name = name;
            Index[name] = this;
        }

        public static readonly GetNewsResultCode Success = new GetNewsResultCode("Success");
        public static readonly GetNewsResultCode ReachabilityError = new GetNewsResultCode("ReachabilityError");
        public static readonly GetNewsResultCode InternalError = new GetNewsResultCode("InternalError");

        public static explicit operator GetNewsResultCode(String str)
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

        public static GetNewsResultCode FromString(String str) { return (GetNewsResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as GetNewsResultCode;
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

        public static bool operator ==(GetNewsResultCode a, GetNewsResultCode b)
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

        public static bool operator !=(GetNewsResultCode a, GetNewsResultCode b)
        {
            return !(a == b);
        }
    }
}
