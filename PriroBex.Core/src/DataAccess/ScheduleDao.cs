/*
 * Persists schedule preferences and two criteria files (MyCriteriaPath and
 * MyCriteriaFromServerPath) as JSON under "schedule/". Preferences go through the default helpers
 * of the base class. Both criteria files use a custom Json.NET serializer pair that records short
 * type names, so polymorphic members come back as the right subclasses. After loading criteria,
 * the reader rebuilds the parent and child links between course events and student groups.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using Newtonsoft.Json;
using Evdevan.Campusbuss.Client;

namespace PriroBex.Core.DataAccess
{
    public class ScheduleDao : FileSystemDAOBase
    {
        static readonly string ScheduleUserPreferencesPath = "schedule/userpreferences.json";
        static readonly string MyCriteriaPath = "schedule/mycriteria.json";
        static readonly string MyCriteriaFromServerPath = "schedule/mycriteriafromserver.json";

        /// <summary>
        /// A Json.NET binder that writes only the bare type name and reads it back by inserting it
        /// into TypeFormat. With the format used below, "SchemaStudentGroupLeaf" resolves to
        /// "PriroBex.Core.Model.SchemaStudentGroupLeaf, PriroBex.Core".
        /// </summary>
        public class ScheduleSerializationBinder : SerializationBinder
        {
            public string TypeFormat { get; private set; }

            public ScheduleSerializationBinder(string typeFormat)
            {
                TypeFormat = typeFormat;
            }

            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                // No assembly name is written, so the JSON carries only the type name, and
                // TypeFormat supplies the assembly on reading.
                assemblyName = null;
                typeName = serializedType.Name;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The true argument makes Type.GetType throw instead of returning null when the
                // formatted name matches no type, so an unknown type name aborts deserialization.
                return Type.GetType(String.Format(TypeFormat, typeName), true);
            }
        }

        /// <summary>
        /// Deletes the three files one after another; each deletion starts only after the previous
        /// one has finished.
        /// </summary>
        public override async Task CleanOnLogoutAsync()
        {
            await DeleteUserPreferencesAsync();
            await DeleteMyCriteriaAsync();
            await DeleteMyCriteriaFromServerAsync();
        }

        public bool HasUserPreferences()
        {
            return Exists(ScheduleUserPreferencesPath);
        }

        /// <summary>
        /// Synchronous counterpart of GetUserPreferencesAsync, for callers that cannot await.
        /// </summary>
        public ScheduleUserPreferences GetUserPreferences()
        {
            return GetObject<ScheduleUserPreferences>(ScheduleUserPreferencesPath);
        }

        public async Task SaveUserPreferencesAsync(ScheduleUserPreferences userPreferences)
        {
            await SaveObjectAsync(userPreferences, ScheduleUserPreferencesPath);
        }

        public async Task<ScheduleUserPreferences> GetUserPreferencesAsync()
        {
            return await GetObjectAsync<ScheduleUserPreferences>(ScheduleUserPreferencesPath);
        }

        public async Task DeleteUserPreferencesAsync()
        {
            await DeleteObjectAsync<ScheduleUserPreferences>(ScheduleUserPreferencesPath);
        }

        public bool HasMyCriteria()
        {
            return Exists(MyCriteriaPath);
        }

        public async Task SaveMyCriteriaAsync(SchemaMyCriteria myCriteria)
        {
            // Passes SerializeMyCriteria to the base helper, so this file must be read back
            // through DeserializeMyCriteria with the same type format.
            await SaveObjectAsync(myCriteria, MyCriteriaPath, SerializeMyCriteria);
        }

        string SerializeMyCriteria(object myCriteria)
        {
            var binder = new ScheduleSerializationBinder("PriroBex.Core.Model.{0}, PriroBex.Core");
            // TypeNameHandling.Auto writes a $type entry only where a value's runtime type differs
            // from its declared type, such as a leaf subclass inside a list of base groups.
            return JsonConvert.SerializeObject(myCriteria, Formatting.None, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = binder
            });
        }

        public async Task<SchemaMyCriteria> GetMyCriteriaAsync()
        {
            var myCriteria = await GetObjectAsync(MyCriteriaPath, DeserializeMyCriteria);
            // Links each leaf group listed under a course event back to that event. Non-leaf
            // groups, and events without groups, are left unchanged.
            if (myCriteria.CourseEvents != null)
            {
                foreach (var courseEvent in myCriteria.CourseEvents)
                {
                    if (courseEvent.HasGroups && courseEvent.StudentGroups != null)
                    {
                        foreach (var leafGroup in courseEvent.StudentGroups.OfType<SchemaStudentGroupLeaf>())
                        {
                            leafGroup.ParentCourseEvent = courseEvent;
                        }
                    }
                }
            }
            if (myCriteria.StudentGroups != null)
            {
                foreach (var studentGroup in myCriteria.StudentGroups)
                {
                    if (studentGroup.CourseEvents != null)
                    {
                        // Likewise, each leaf event inside a student group gets that group as its
                        // parent.
                        foreach (var leafEvent in studentGroup.CourseEvents.OfType<SchemaCourseEventLeaf>())
                        {
                            leafEvent.ParentStudentGroup = studentGroup;
                        }
                    }
                }
                // A second pass over the complete list, because a parent or child may appear
                // anywhere in it. Example: a group with GroupId 2 and ParentGroupId 1 gets the
                // group whose GroupId is 1 as its parent and appears in that group's children. A
                // group whose ParentGroupId matches no GroupId gets a null parent, and with
                // duplicate ids FirstOrDefault takes the first in list order.
                foreach (var studentGroup in myCriteria.StudentGroups)
                {
                    studentGroup.ParentStudentGroup = myCriteria.StudentGroups.FirstOrDefault(g => g.GroupId == studentGroup.ParentGroupId);
                    studentGroup.ChildStudentGroups = myCriteria.StudentGroups.Where<SchemaStudentGroup>(g => g.ParentGroupId == studentGroup.GroupId).ToList();
                }
            }
            return myCriteria;
        }

        SchemaMyCriteria DeserializeMyCriteria(string json)
        {
            var binder = new ScheduleSerializationBinder("PriroBex.Core.Model.{0}, PriroBex.Core");
            return JsonConvert.DeserializeObject<SchemaMyCriteria>(json, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = binder
            });
        }

        public async Task DeleteMyCriteriaAsync()
        {
            await DeleteObjectAsync<SchemaMyCriteria>(MyCriteriaPath);
        }

        public bool HasMyCriteriaFromServer()
        {
            return Exists(MyCriteriaFromServerPath);
        }

        public async Task SaveMyCriteriaFromServerAsync(SchemaMyCriteria myCriteria)
        {
            await SaveObjectAsync(myCriteria, MyCriteriaFromServerPath, SerializeMyCriteria);
        }

        public async Task<SchemaMyCriteria> GetMyCriteriaFromServerAsync()
        {
            // Same link rebuilding as GetMyCriteriaAsync, applied to the second criteria file; a
            // change to one method needs the same change in the other.
            var myCriteria = await GetObjectAsync(MyCriteriaFromServerPath, DeserializeMyCriteria); 
            if (myCriteria.CourseEvents != null)
            {
                foreach (var courseEvent in myCriteria.CourseEvents)
                {
                    if (courseEvent.HasGroups && courseEvent.StudentGroups != null)
                    {
                        foreach (var leafGroup in courseEvent.StudentGroups.OfType<SchemaStudentGroupLeaf>())
                        {
                            leafGroup.ParentCourseEvent = courseEvent;
                        }
                    }
                }
            }
            if (myCriteria.StudentGroups != null)
            {
                foreach (var studentGroup in myCriteria.StudentGroups)
                {
                    if (studentGroup.CourseEvents != null)
                    {
                        foreach (var leafEvent in studentGroup.CourseEvents.OfType<SchemaCourseEventLeaf>())
                        {
                            leafEvent.ParentStudentGroup = studentGroup;
                        }
                    }
                }
                foreach (var studentGroup in myCriteria.StudentGroups)
                {
                    studentGroup.ParentStudentGroup = myCriteria.StudentGroups.FirstOrDefault(g => g.GroupId == studentGroup.ParentGroupId);
                    studentGroup.ChildStudentGroups = myCriteria.StudentGroups.Where<SchemaStudentGroup>(g => g.ParentGroupId == studentGroup.GroupId).ToList();
                }
            }
            return myCriteria;
        }

        public async Task DeleteMyCriteriaFromServerAsync()
        {
            await DeleteObjectAsync<SchemaMyCriteria>(MyCriteriaFromServerPath);
        }
    }
}
