/*
 * Lists course levels, with Unknown as the default value zero.
 */
namespace AlbeNor.Model.API.StudentServices
{
    public enum CourseLevel
    {
        Unknown, Undergraduate_1, Undergraduate_2, Undergraduate_3, Advanced, Research
    }
}
