/*
 * Kinds of time information; the upper-case names are aliases sharing values.
 */
namespace Evdevan.Campusbuss.Model
{
    public enum CBTimeInfoType
    {
        Scheduled, Estimated, Unknown,
        /// <summary>
        /// For example, PLANNED and Scheduled are both 0.
        /// </summary>
        PLANNED = Scheduled, REALTIME = Estimated, UNKNOWN = Unknown
    }
}
