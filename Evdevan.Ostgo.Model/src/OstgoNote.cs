/*
 * A foot note, given as an index string and its text.
 */
namespace Evdevan.Ostgo.Model
{
    public class OstgoNote
    {
        public string Index { get; set; }

        public string Text { get; set; }
    }
}
