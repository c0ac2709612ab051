/*
 * Holds one calendar event's start, end, summary, location and description, all as strings.
 */
namespace AlbeNor.Model.API.Cal
{
    public class CalEvent
    {
        public string Start { get; set; }
        public string End { get; set; }
        public string Summary { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
    }
}
