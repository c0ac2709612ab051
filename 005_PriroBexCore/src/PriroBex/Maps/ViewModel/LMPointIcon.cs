using Evdevan.Maps.Json;
using Evdevan.Maps;

namespace PriroBex.Maps.ViewModel
{
    public enum LMPointIcon
    {
        Default = 0,
        BuildingName = 1, // Pin with just a letter "i" on it.
        Bar = 2,
        Beer = 3,
        Bicycle = 4,
        Bike = 5,
        Book = 6,
        Bus = 7,
        Circle = 8,
        CircleStroked = 9,
        CircleThin = 10,
        Coffee = 11,
        CreditCard = 12,
        CreditCardAlt = 13,
        Desktop = 14,
        Dollar = 15,
        Envelope = 16,
        Exclamation = 17,
        ExclamationCircle = 18,
        ExclamationTriangle = 19,
        Fastfood = 20,
        Football = 21,
        Glass = 22,
        Heart = 23,
        HeartStroked = 24,
        Heartbeat = 25,
        Info = 26,
        InfoCircle = 27,
        Library = 28,
        MapPin = 29,
        MarkerSolid = 30,
        Money = 31,
        Music = 32,
        Newspaper = 33,
        Plug = 34,
        Post = 35,
        Print = 36,
        Question = 37,
        QuestionCircle = 38,
        RallyPoint = 39,
        Recycle = 40,
        Restaurant = 41,
        Square = 42,
        SquareStroked = 43,
        Trash = 44,
        Wheelchair = 45,
        Wifi = 46,
        Unknown = 47
    }
}
