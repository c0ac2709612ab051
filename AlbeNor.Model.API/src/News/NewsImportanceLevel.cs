/*
 * Declares an enum that has no named members.
 */
namespace AlbeNor.Model.API.News
{
    public enum NewsImportanceLevel
    {
    }
}
