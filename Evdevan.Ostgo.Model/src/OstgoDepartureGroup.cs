/*
 * Pairs one departure with a date-time that is kept as text, not as a DateTime.
 */
namespace Evdevan.Ostgo.Model
{
    public class OstgoDepartureGroup
    {
        public string DateTime { get; set; }

        public OstgoDeparture Line { get; set; }
    }
}
