/*
 * Wraps a single news result code.
 */
namespace AlbeNor.Model.API.News
{
    public class GetNewsResult
    {
        public GetNewsResultCode ResultCode { get; set; }
    }
}
