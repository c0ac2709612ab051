/*
 * Stop point alias, alias id and stop point id, all kept as text.
 */
namespace Evdevan.Ostgo.Model
{
    public class OstgoPlaceStopPointData
    {
        public string OgtStopPointAlias { get; set; }
        public string OgtStopPointAliasId { get; set; }
        public string OgtStopPointId { get; set; }
    }
}
