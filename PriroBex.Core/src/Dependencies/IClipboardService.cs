/*
 * Copies text to the platform clipboard and reads text back from it.
 */
namespace PriroBex.Core.Dependencies
{
    public interface IClipboardService
    {
        void CopyToClipboard(string text, string copiedToastText = null);
        string GetStringFromClipboard();
    }
}
