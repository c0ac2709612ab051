/*
 * Log entry for one outgoing request, with its duration in milliseconds, its status code and any
 * error.
 */
namespace AlbeNor.Model.API.Log
{
    public class LogRequestItemDTO : LogItemDTOBase
    {
        public string RequestUri { get; set; }
        public long RequestDurationMillis { get; set; }
        public long StatusCode { get; set; }
        /// <summary>
        /// Held as text, not as an exception object, so it serializes as a plain string.
        /// </summary>
        public string Exception { get; set; }
    }
}
