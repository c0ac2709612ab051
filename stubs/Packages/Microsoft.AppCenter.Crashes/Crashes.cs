// Stand-in for the Microsoft.AppCenter.Crashes package: the service type passed to AppCenter.Start.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
