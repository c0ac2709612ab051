/*
 * Names three campuses, with None meaning no campus.
 */
namespace PriroBex.Core.Model
{
    public enum GeoCampusName
    {
        Valla,
        US,
        Norrkoping,
        None
    }
}
