/*
 * Keeps byte arrays under string keys in platform storage.
 */
namespace PriroBex.Core.Dependencies
{
    public interface ISecureStorage
	{
		void Store(string key, byte[] dataBytes);
		byte[] Retrieve(string key);
		void Delete(string key);
		bool Contains(string key);
    }
}
