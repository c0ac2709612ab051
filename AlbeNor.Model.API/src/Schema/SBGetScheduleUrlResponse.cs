/*
 * Carries a single schedule URL string.
 */
namespace AlbeNor.Model.API.Schema
{
    public class SBGetScheduleUrlResponse
    {
        public string ScheduleUrl { get; set; }
    }
}
