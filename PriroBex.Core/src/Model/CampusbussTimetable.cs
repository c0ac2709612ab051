/*
 * Holds two enums: how a calendar event stands in time, including Cancelled, and the named
 * campus-bus areas, with Unknown as the catch-all.
 */
namespace PriroBex.Core.Model
{
    public enum CalEventStatus
    {
        Past,
        Ongoing,
        Future,
        Unknown,
        Cancelled
    }

    public enum CampusbussAreas
    {
        NorrkopingVasterTull,
        NorrkopingSoderTull,
        NorrkopingHultet,
        NorrkopingSkalvsGard,
        Linkoping,
        Valla,
        US,
        VTI,
        Vallfarten,
        Universitet,
        Mjardevi,
        Unknown
    }
}
