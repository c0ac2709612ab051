/*
 * Adds to the login error view a centered large login button; clicking it sends the show-login
 * message through the messaging service.
 */
using Xamarin.Forms;
using PriroBex.Core.Service;

namespace PriroBex.Core.Presentation
{
    public partial class CommonErrorLoginView : ContentView
    {
        public CommonErrorLoginView()
        {
            InitializeComponent();

            var loginButton = new Button { Text = PriroBexResources.Label_Login, HorizontalOptions = LayoutOptions.Center, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
            loginButton.Clicked += (sender, e) =>
            {
                ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage();
            };
            _ErrorLogInViewLoginButtonLayout.Children.Add(loginButton);
        }
    }
}
