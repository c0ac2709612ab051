using PriroBex.Core.Model;

namespace PriroBex.Core.Presentation.Campusbuss
{
    public interface IBusStopProviderViewModel
    {
        // Could also be a noop stop
        CampusbussStop SelectedBusStop { get; }
    }
}
