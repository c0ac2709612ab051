namespace AlbeNor.Model.API.StudentServices
{
    /// <summary>
    /// A course level code with paired display names.
    /// </summary>
    public class CourseLevelInfoDTO
    {
        public CourseLevel LevelCode { get; set; }
        public string LevelNameSv { get; set; }
        public string LevelNameEn { get; set; }
    }
}
