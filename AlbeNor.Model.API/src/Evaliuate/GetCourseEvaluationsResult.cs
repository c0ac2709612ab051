/*
 * Carries one GetCourseEvaluationsResultCode naming the outcome of the operation.
 */
namespace AlbeNor.Model.API.Evaliuate
{
    public class GetCourseEvaluationsResult
    {
        public GetCourseEvaluationsResultCode ResultCode { get; set; }
    }
}
