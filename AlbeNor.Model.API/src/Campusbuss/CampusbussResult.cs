/*
 * Carries one CampusbussResultCode naming the outcome of an operation.
 */
namespace AlbeNor.Model.API.Campusbuss
{
    public class CampusbussResult
    {
        public CampusbussResultCode ResultCode { get; set; }
    }
}
