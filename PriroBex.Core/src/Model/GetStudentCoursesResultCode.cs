/*
 * Result codes with explicit numbers; Success is zero and the default.
 */
namespace PriroBex.Core.Model
{
    public enum GetStudentCoursesResultCode
    {
        Success = 0,

        ErrorStudentDoesNotExistInLadok = 1,

        ErrorInvalidPersonnummer = 2,

        InternalError = 3,

        ErrorNoPersidSaved = 4,

        ErrorMultiplePersidSaved = 5
    }
}
