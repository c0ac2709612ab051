/*
 * Log entry for a timed call, recording the caller, its success, the elapsed time and the timeout
 * limit.
 */
namespace AlbeNor.Model.API.Log
{
    public class LogLocationItemDTO : LogItemDTOBase
    {
        public string Caller { get; set; }
        public bool Success { get; set; }
        /// <summary>
        /// TimeElapsed and Timeout are both long and have no stated unit.
        /// </summary>
        public long TimeElapsed { get; set; }
        public long Timeout { get; set; }
    }
}
