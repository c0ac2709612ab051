/*
 * Two exam outcomes; Failed comes first, so it is the default.
 */
namespace AlbeNor.Model.API.StudentServices
{
    public enum ExamResultStatus
    {
        Failed, Passed
    }
}
