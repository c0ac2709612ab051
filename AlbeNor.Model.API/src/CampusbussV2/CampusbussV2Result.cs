/*
 * Declares a result type that has no members.
 */
namespace AlbeNor.Model.API.CampusbussV2
{
    public class CampusbussV2Result
    {
    }
}
