/*
 * Defines the outcome codes of a course lookup as a closed set of named instances instead of an
 * enum, so each value travels as its text name and can be rebuilt from it. Each instance adds
 * itself by name to a class-wide dictionary when it is constructed. The string cast and FromString
 * look names up in that dictionary, and Equals, GetHashCode and the operators all compare by name.
 */
using System;
using System.Collections.Generic;
using AlbeNor.Model.API.Schema;

namespace AlbeNor.Model.API.StudentServices
{
    public sealed class GetCoursesResultCode
    {
        public string Name { get { return _name; } }

        private readonly String _name;

        /// <summary>
        /// Must stay declared above the static instances. Static initializers run in textual order,
        /// so moving it below them leaves it null when the first constructor runs, and the type
        /// then fails to initialize.
        /// </summary>
        private static readonly Dictionary<String, GetCoursesResultCode> index = new Dictionary<String, GetCoursesResultCode>();

        public GetCoursesResultCode(String name)
        {
            _name = name;
            index[name] = this;
        }

        public static readonly GetCoursesResultCode Success = new GetCoursesResultCode("Success");
        public static readonly GetCoursesResultCode ErrorStudentDoesNotExistInLadok = new GetCoursesResultCode("ErrorStudentDoesNotExistInLadok");
        public static readonly GetCoursesResultCode ErrorInvalidPersonnummer = new GetCoursesResultCode("ErrorInvalidPersonnummer");
        public static readonly GetCoursesResultCode InternalError = new GetCoursesResultCode("InternalError");

        public static explicit operator GetCoursesResultCode(String str)
        {
            GetCoursesResultCode result;
            // Lookup is ordinal and case-sensitive, so "success" throws InvalidCastException,
            // while a null string throws from TryGetValue instead.
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        public static GetCoursesResultCode FromString(String str) { return (GetCoursesResultCode)str; }
        public override String ToString() { return _name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as GetCoursesResultCode;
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

        public static bool operator ==(GetCoursesResultCode a, GetCoursesResultCode b)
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

        public static bool operator !=(GetCoursesResultCode a, GetCoursesResultCode b)
        {
            return !(a == b);
        }
    }
}
