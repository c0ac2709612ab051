/*
 * Reference values used in queries: the campuses and the link states of a course event, each a
 * closed set of named instances. Both classes follow the same registry pattern as the result
 * codes: construction registers the instance by name in a static dictionary, the explicit string
 * cast and FromString look it up, and equality and hashing compare names. Unknown is an ordinary
 * registered value like the others. A string that matches no name does not fall back to Unknown
 * but throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    public sealed class SBCampus
    {
        public string Name { get { return name; } }

        private readonly String name;

        /// <summary>
        /// Declared before the static instances so it is built first; the six campuses below are
        /// then registered in textual order.
        /// </summary>
        private static readonly Dictionary<String, SBCampus> index = new Dictionary<String, SBCampus>();

        public SBCampus(String name)
        {
            // The field and the constructor parameter share a name, so the write needs this.
            // prefix. Without it the parameter would be assigned to itself, leaving the field null
            // and making GetHashCode and Equals throw.
            this.name = name;
            index[name] = this;
        }

        public static readonly SBCampus Valla = new SBCampus("Valla");
        public static readonly SBCampus US = new SBCampus("US");
        public static readonly SBCampus Norrkoping = new SBCampus("Norrkoping");
        public static readonly SBCampus Malmsten = new SBCampus("Malmsten");
        public static readonly SBCampus Vadstena = new SBCampus("Vadstena");
        public static readonly SBCampus Unknown = new SBCampus("Unknown");

        public static explicit operator SBCampus(String str)
        {
            SBCampus result;
            // Example: (SBCampus)"Norrkoping" returns SBCampus.Norrkoping, while "norrkoping"
            // throws InvalidCastException because the dictionary's default comparer is
            // case-sensitive.
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        public static SBCampus FromString(String str) { return (SBCampus)str; }
        public override String ToString() { return name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as SBCampus;
            if ((Object)a == null)
            {
                return false;
            }
            return name.Equals(a.name);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public static bool operator ==(SBCampus a, SBCampus b)
        {
            if ((Object)a == (Object)b)
            {
                return true;
            }
            if((Object)a == null || (Object)b == null)
            {
                return false;
            }
            return a.name.Equals(b.name);
        }

        public static bool operator !=(SBCampus a, SBCampus b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Link states of a course event: four values, registered the same way, with their own
    /// dictionary so their names never collide with SBCampus entries.
    /// </summary>
    public sealed class SBCourseEventStatus
    {
        public string Name { get { return name; } }

        private readonly String name;

        private static readonly Dictionary<String, SBCourseEventStatus> index = new Dictionary<String, SBCourseEventStatus>();

        public SBCourseEventStatus(String name)
        {
            this.name = name;
            index[name] = this;
        }

        public static readonly SBCourseEventStatus Linked = new SBCourseEventStatus("Linked");
        public static readonly SBCourseEventStatus Proposed = new SBCourseEventStatus("Proposed");
        public static readonly SBCourseEventStatus Unlinked = new SBCourseEventStatus("Unlinked");
        public static readonly SBCourseEventStatus Unknown = new SBCourseEventStatus("Unknown");

        public static explicit operator SBCourseEventStatus(String str)
        {
            SBCourseEventStatus result;
            if (index.TryGetValue(str, out result)) return result;
            else throw new InvalidCastException();
        }

        public static SBCourseEventStatus FromString(String str) { return (SBCourseEventStatus)str; }
        public override String ToString() { return name; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var a = obj as SBCourseEventStatus;
            if ((Object)a == null)
            {
                return false;
            }
            return name.Equals(a.name);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        /// <summary>
        /// Same sequence as the other classes (reference, then null, then name): two nulls are
        /// equal, one null is not, and otherwise the names decide.
        /// </summary>
        public static bool operator ==(SBCourseEventStatus a, SBCourseEventStatus b)
        {
            if ((Object)a == (Object)b)
            {
                return true;
            }
            if((Object)a == null || (Object)b == null)
            {
                return false;
            }
            return a.name.Equals(b.name);
        }

        public static bool operator !=(SBCourseEventStatus a, SBCourseEventStatus b)
        {
            return !(a == b);
        }
    }
}
