namespace Evdevan.Campusbuss.Model
{
    public enum CBTimeInfoType
    {
        Scheduled, Estimated, Unknown
    }
}
