/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace PriroBex.Core.Service
{
    public class FakeDataService
    {
        public FakeDataService()
        {
        }
    }
}
