/*
 * Holds the single text message of one deviation in a departures result.
 */
namespace Evdevan.Ostgo.Model
{
    public class OstgoDepartureDeviation
    {
        public string Message { get; set; }
    }
}
