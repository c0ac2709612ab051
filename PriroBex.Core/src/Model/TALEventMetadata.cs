/*
 * Identifies an event by id, date, course and test code, and holds locality and course names and
 * labels in two languages. It keeps the base lifetime of 600 seconds. Property name constants let
 * callers refer to properties by string, and the static Localized properties return the name of
 * the property that LocUtil.LocaleString selects, matching the instance value of the same name.
 */
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    public class TALEventMetadata:ExpiringServerObject
    {

        public const string EventIdProperty="EventId";
        public const string DateStringProperty = "DateString";
        public const string CourseCodeProperty = "CourseCode";
        /// <summary>
        /// The constant values end in uppercase SV and EN, matching the property names below rather
        /// than the mixed case of the constant names.
        /// </summary>
        public const string CourseNameSvProperty = "CourseNameSV";
        public const string CourseNameEnProperty = "CourseNameEN";
        public const string TestCodeProperty="TestCode";
        public const string CourseLabelEnProperty = "CourseLabelEN";
        public const string CourseLabelSvProperty = "CourseLabelSV";
        public const string LocalityProperty="Locality";
        public const string FormatedDateStringProperty = "FormatedDateString";
        public TALEventMetadata () { }

        /// <summary>
        /// Returns a property name, not a course name; LocalizedCourseName returns the matching
        /// value.
        /// </summary>
        public static string LocalizedCourseNameProperty { get { return LocUtil.LocaleString (CourseNameSvProperty, CourseNameEnProperty); } }

        public string LocalizedCourseName { get { return LocUtil.LocaleString (CourseNameSV, CourseNameEN); } }

        public int EventId { get; set; }
        public string DateString { get; set; }
        public string CourseCode { get; set; }
        public string CourseNameSV { get; set; }
        public string CourseNameEN { get; set; }
        public string TestCode { get; set; }

        public static string LocalizedCourseLabelProperty { get { return LocUtil.LocaleString (CourseLabelSvProperty, CourseLabelEnProperty); } }

        /// <summary>
        /// Chooses between CourseLabelSV and CourseLabelEN with the same LocUtil.LocaleString call
        /// as LocalizedCourseName.
        /// </summary>
        public string LocalizedCourseLabel { get { return LocUtil.LocaleString (CourseLabelSV, CourseLabelEN); } }

        public string CourseLabelEN { get; set; }
        public string CourseLabelSV { get; set; }
        public string Locality { get; set; }

        public string FormatedDateString { get; set; }
    }
}
