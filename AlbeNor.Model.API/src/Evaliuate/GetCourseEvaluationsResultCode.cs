using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.Evaliuate
{
    public sealed class GetCourseEvaluationsResultCode
    {
        public string Name { get => _name; }

        private readonly String _name;

        /// <summary>
        /// Must precede the static instances; otherwise it is still null when their
        /// constructors run and the type fails to initialize.
        /// </summary>
        private static readonly Dictionary<String, GetCourseEvaluationsResultCode> Index = new Dictionary<String, GetCourseEvaluationsResultCode>();

        public GetCourseEvaluationsResultCode(String name)
        {
            _name = name;
            Index[name] = this;
        }

        public static readonly GetCourseEvaluationsResultCode Success = new GetCourseEvaluationsResultCode("Success");

        public static explicit operator GetCourseEvaluationsResultCode(String str)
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

        public static GetCourseEvaluationsResultCode FromString(String str) { return (GetCourseEvaluationsResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as GetCourseEvaluationsResultCode;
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

        public static bool operator ==(GetCourseEvaluationsResultCode a, GetCourseEvaluationsResultCode b)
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

        public static bool operator !=(GetCourseEvaluationsResultCode a, GetCourseEvaluationsResultCode b)
        {
            return !(a == b);
        }
    }
}
