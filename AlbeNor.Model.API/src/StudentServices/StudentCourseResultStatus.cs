/*
 * Two course states; Uncompleted comes first, so it is the default.
 */
namespace AlbeNor.Model.API.StudentServices
{
    public enum StudentCourseResultStatus
    {
        Uncompleted, Completed
    }
}
