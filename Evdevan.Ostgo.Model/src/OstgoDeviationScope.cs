/*
 * Time window of a deviation, with both ends stored as text.
 */
namespace Evdevan.Ostgo.Model
{
    public class OstgoDeviationScope
    {
        public string FromDateTime { get; set; }

        public string ToDateTime { get; set; }
    }
}
