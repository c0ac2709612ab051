// Stand-in for the Acr.UserDialogs package: only the loading dialog the app calls.
// The host program sets Instance to its own implementation, which shows the dialog on its screen.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
