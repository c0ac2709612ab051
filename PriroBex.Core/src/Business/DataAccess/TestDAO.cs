/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
namespace PriroBex.Core.Business.DataAccess
{
    public class TestDAO
    {
        public TestDAO()
        {
        }
    }
}
