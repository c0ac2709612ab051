/*
 * Pairs a course level code with the two level-name strings LevelNameSv and LevelNameEn.
 */
namespace PriroBex.Core
{
    public class StudentCourseLevelInfo
    {
        public StudentCourseLevel LevelCode { get; set; }

        public string LevelNameSv { get; set; }
        public string LevelNameEn { get; set; }
    }
}
