/*
 * Two-valued course and exam outcomes, each with 0 as the negative value.
 */
namespace PriroBex.Core.Model
{
    public enum StudentCourseResultStatus
    {
        Uncompleted = 0,
        Completed = 1
    }

    public enum StudentExamResult
    {
        Failed = 0,
        Passed = 1
    }
}
