/*
 * Runs an OAuth 2.0 authorization-code login inside a web view. The page loads the authorize
 * endpoint and watches every navigation. When the browser reaches the redirect address, it cancels
 * that load, takes the code from the query and posts it to the token endpoint. A good token
 * response goes to the authentication service, after which the modal closes and a logged-in
 * message is sent; failures show an alert and either reload the login page or close the modal. The
 * navigation events drive a progress bar through the shared _Progress value, and the auth config
 * fills an optional warning banner when the page appears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Acr.UserDialogs;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Presentation.CustomViews;

namespace PriroBex.Core.Presentation
{
	public class EvdevanLoginPage : ContentPage
	{
		/// <summary>
		/// Redirect address sent with the authorize request; LoadWebView sets it, and every
		/// navigation is compared against it to find the callback that carries the code.
		/// </summary>
		private Uri _RedirectUrl;
		/// <summary>
		/// Token endpoint that receives the form-encoded code exchange in RequestAccessTokenAsync.
		/// </summary>
		private Uri _AccessTokenUrl;
		private string _ClientId;

		private WebView _WebView;
		private ProgressBar _ProgressBar;
		private StackLayout _AdfsWarningView;
		private Button _AdfsWarningButton;
		private Label _AdfsWarningLabel;

		/// <summary>
		/// Target value of the progress bar; 1 means the current load has finished, and
		/// webOnNavigating uses that as the signal to restart the bar on the next navigation.
		/// </summary>
		private double _Progress;
		/// <summary>
		/// True until the first Navigated after LoadWebView, so the first finished load fills the
		/// bar at once instead of adding a step.
		/// </summary>
		private bool _InitialLoad;

		/// <summary>
		/// Blank 128-unit spacer above the web view, shown only in portrait on iOS desktop.
		/// </summary>
		private StackLayout _BufferLayout;
		/// <summary>
		/// Last size seen by OnSizeAllocated, kept so the layout work runs only when the size
		/// really changes.
		/// </summary>
		private double width;
		private double height;

		/// <summary>
		/// Thrown for login protocol failures: no code on the redirect, an error field in the token
		/// reply, or a reply without an access token.
		/// </summary>
		public class AuthException : Exception
		{
			public AuthException(string message) : base(message)
			{
			}
		}

		public EvdevanLoginPage ()
		{
			// The large size requests make the web view take all remaining space in the stack;
			// OnSizeAllocated overrides them on iOS tablets and desktops.
			_WebView = new WebView
			{ 
				HorizontalOptions 	= LayoutOptions.Fill, 
				VerticalOptions 	= LayoutOptions.Fill,
				HeightRequest		= 2000,
				WidthRequest		= 2000
			};

			_WebView.Navigating += webOnNavigating;
			_WebView.Navigated 	+= webOnNavigated;

			_ProgressBar = new ProgressBar 
			{ 
				HorizontalOptions 	= LayoutOptions.Fill, 
				VerticalOptions 	= LayoutOptions.Start,
				HeightRequest		= 6 
			};

			if (Device.RuntimePlatform == Device.iOS)
			{
				_ProgressBar.BackgroundColor = Color.White;
				_ProgressBar.HeightRequest = 2;
			}

			_AdfsWarningLabel = new Label
			{
				FontSize			= Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions	= LayoutOptions.Start,
				VerticalOptions		= LayoutOptions.CenterAndExpand,
			};

			_AdfsWarningButton 					= UiUtil.CreateMediumButton(PriroBexResources.Action_ReadMore);
			_AdfsWarningButton.HorizontalOptions = LayoutOptions.EndAndExpand;
			_AdfsWarningButton.VerticalOptions 	= LayoutOptions.CenterAndExpand;
			_AdfsWarningButton.Clicked 			+= AdfsWarningButton_Clicked;

			// Hidden until LoadAsync finds the warning enabled in the auth config.
			_AdfsWarningView = new StackLayout
			{ 
				IsVisible 		= false,
				BackgroundColor	= EvdevanColors.MainTaintColor.MultiplyAlpha(0.2),
				Padding			= new Thickness(8),
				Orientation		= StackOrientation.Horizontal,
				Children 		=
				{
					_AdfsWarningLabel,
					_AdfsWarningButton
				}
			};

			// From top to bottom: progress bar, optional banner, optional spacer, then the web
			// view; zero spacing keeps them flush.
			var stackLayout = new StackLayout
			{
				Orientation 		= StackOrientation.Vertical,
				HorizontalOptions 	= LayoutOptions.Fill,
				VerticalOptions		= LayoutOptions.Fill,
				Spacing				= 0,
				Children 			=
				{
					_ProgressBar,
					_AdfsWarningView,
					(_BufferLayout = new StackLayout
					{
						HorizontalOptions	= LayoutOptions.Fill,
						HeightRequest		= 128,
						IsVisible			= false,
					}),
					_WebView
				}
			};

			Content = stackLayout;

			// CANCEL BUTTON
			var cancelButton = new ToolbarItem(PriroBexResources.Action_Cancel, null,
				() => {
					// Cancel closes the modal first, then tells listeners the login was abandoned.
					PopModalView();
					ServiceFactory.Instance.MessagingService.SendCancelLoginMessage();
				}, ToolbarItemOrder.Default, 0);
			ToolbarItems.Add(cancelButton);

			// Loading starts in the constructor, so the authorize page is requested before the
			// page appears.
			LoadWebView();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Layout is recalculated only on a real size change; repeated calls with the same size
			// do nothing.
			if (width != this.width || height != this.height)
			{
				this.width = width;
				this.height = height;

				if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Desktop)
				{
					if (width > height)
					{
						_BufferLayout.IsVisible = false;
						_WebView.HeightRequest = 2000;
					}
					else
					{
						_BufferLayout.IsVisible = true;
						BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
						// Portrait on iOS desktop shows the spacer and gives the web view a 16:9
						// height, e.g. width 768 gives height 432.
						_WebView.HeightRequest = width*9/16;
					}
				}

				if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
				{
					if (width > height)
					{
						BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
						// Landscape on iOS tablet caps the web view at 480 wide and centres it,
						// e.g. a 1024-wide screen gets a centred 480-wide view; portrait restores
						// full width.
						_WebView.WidthRequest = Math.Min(width, 480);
						_WebView.HorizontalOptions = LayoutOptions.CenterAndExpand;
					}
					else
					{
						_BufferLayout.IsVisible = false;
						_WebView.WidthRequest = 2000;
						_WebView.HorizontalOptions = LayoutOptions.Fill;
					}
				}
			}
		}

		/// <summary>
		/// Builds the authorize URL and starts loading it; it also runs after each token failure,
		/// so it resets _InitialLoad and the bar every time.
		/// </summary>
		private void LoadWebView()
		{
			// We have to clear cookies and caches, to work around one issue in the app and one in Forms.
			// The first issue is where sign out will only redirect to the AD FS login page without clearing the cookies. Then if you try to log out again, it will simply redirect you right back to the start page.
			// The second issue if where the webview doesn't actually clear its caches even when asked, so if you try to sign out the first time on the new app, it will simply redirect you back to the Forms login page.
			ServiceFactory.Instance.CompatibilityService.ClearWebViewCaches();

			_ClientId = "YOUR_OAUTH_CLIENT_ID";
			var resource = "https://www.student.university.example/app";

			var url = new Uri("https://fs.university.example/adfs/oauth2/authorize");
			_RedirectUrl = new Uri("http://localhost/authCallback");

			_AccessTokenUrl = new Uri("https://fs.university.example/adfs/oauth2/token");
			// Client id, redirect and resource are escaped so their slashes and colons survive as
			// query values.
			var authorizeUri = new Uri(
				string.Format("{0}?client_id={1}&redirect_uri={2}&response_type={3}&resource={4}",
					url.AbsoluteUri,
					Uri.EscapeDataString(_ClientId),
					Uri.EscapeDataString(_RedirectUrl.AbsoluteUri),
					"code",
					Uri.EscapeDataString(resource)));

			// _InitialLoad must be set before the source changes so the matching Navigated event
			// counts as the first load.
			_InitialLoad = true;
			_WebView.Source = authorizeUri;
			// The bar resets to 0 and then eases toward 0.45 over three seconds while the first
			// page loads.
			_Progress = 0;
			_ProgressBar.Progress = _Progress;
			_Progress += 0.45;
			_ProgressBar.ProgressTo(_Progress, 3000, Easing.CubicInOut);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Not awaited, so the page shows at once and the banner updates when the config
			// arrives.
			LoadAsync().Forget();
		}

		public async Task LoadAsync()
		{
			var authConfig = await ServiceFactory.Instance.ConfigService.GetAuthConfigAsync();

			// The banner shows only on iOS and only when the config enables it; LocUtil picks the
			// Swedish or English text and link.
			if (Device.RuntimePlatform == Device.iOS && authConfig.IsAdfsWarningEnabled)
			{
				_AdfsWarningLabel.Text = LocUtil.LocaleString(authConfig.AdfsWarningTextSv, authConfig.AdfsWarningTextEn);
				_AdfsWarningButton.Text = LocUtil.LocaleString(authConfig.AdfsWarningButtonLabelSv, authConfig.AdfsWarningButtonLabelEn);
				_AdfsWarningUrl = LocUtil.LocaleString(authConfig.AdfsWarningButtonUrlSv, authConfig.AdfsWarningButtonUrlEn);
				_AdfsWarningView.IsVisible = true;
			}
			else
			{
				_AdfsWarningView.IsVisible = false;
			}
		}

		/// <summary>
		/// Link opened by the warning button; only LoadAsync sets it, and it stays null until the
		/// banner is configured.
		/// </summary>
		string _AdfsWarningUrl = null;

		private void AdfsWarningButton_Clicked(object sender, System.EventArgs e)
		{
			try
			{
				// Errors opening the link are reported instead of escaping the click handler.
				Device.OpenUri(new Uri(_AdfsWarningUrl));
			}
			catch (Exception ex) 
			{
				ReportUtil.Report (ex);
			}
		}

		private void webOnNavigating(object sender, WebNavigatingEventArgs e)
		{
			// Only the part before the first ? is logged, so the code and other query values never
			// reach the log.
			var urlPart = e.Url != null && e.Url.Contains ("?") ? e.Url.Split (new string[] { "?" }, StringSplitOptions.None) [0] : e.Url;
			ServiceFactory.Instance.LogService.DLog("Navigating " + urlPart, LogTag.GENERAL);

			var url = new Uri(e.Url);
			// A host and path match means the server is returning the result; the load is
			// cancelled so the web view never tries to reach that address.
			if (UrlMatchesRedirect(url))
			{
				e.Cancel = true;
				ServiceFactory.Instance.LogService.DLog("Cancel " + urlPart, LogTag.GENERAL);

				var queryValues = HttpUtil.FormDecode(url.Query);
				if (queryValues.ContainsKey("code"))
				{
					var code = queryValues["code"];

					// The exchange is not awaited, so the navigating handler returns at once.
					RequestAccessTokenAsync(code).Forget();
				}
				else
 				{
					OnRequestAccessTokenFailure(
						new AuthException("Redirect url from AD FS is missing 'code' parameter"));
				}
			}
			else if (_Progress == 1)
			{
				// A new navigation after a finished load restarts the bar at 0 and eases it to
				// 0.15.
				_Progress = 0;
				_ProgressBar.Progress = _Progress;
				_Progress += 0.15;
				_ProgressBar.ProgressTo(_Progress, 250, Easing.CubicInOut);
			}
		}

		private void webOnNavigated(object sender, WebNavigatedEventArgs e)
		{
			// The first finished load fills the bar; later ones add 0.15 each, e.g. 0.15 after
			// navigating becomes 0.30.
			if (_InitialLoad)
			{
				_InitialLoad = false;
				_Progress = 1;
				_ProgressBar.ProgressTo(_Progress, 250, Easing.CubicInOut);
			}
			else
			{
				_Progress += 0.15;
				_ProgressBar.ProgressTo(_Progress, 250, Easing.CubicInOut);
			}
		}

		private bool UrlMatchesRedirect(Uri url)
		{
			// Scheme, port and query are ignored, so a callback with any query string matches as
			// long as host and path agree.
			return url.Host == _RedirectUrl.Host && url.LocalPath == _RedirectUrl.LocalPath;
		}

		private async Task RequestAccessTokenAsync(string code)
		{
			// redirect_uri and client_id repeat the values sent in the authorize request.
			var queryValues = new Dictionary<string, string>
			{
				{"grant_type", "authorization_code"},
				{"code", code},
				{"redirect_uri", _RedirectUrl.AbsoluteUri},
				{"client_id", _ClientId},
			};

			try
			{
				var data = await RequestAccessTokenAsync(queryValues);

				// The bar is filled on both success and failure before the result is handled.
				_Progress = 1;
				_ProgressBar.ProgressTo(_Progress, 250, Easing.CubicInOut).Forget();

				await OnRequestAccessTokenSuccessAsync(data);
			}
			catch (Exception e)
			{
				_Progress = 1;
				_ProgressBar.ProgressTo(_Progress, 250, Easing.CubicInOut).Forget();
				OnRequestAccessTokenFailure(e);
			}
		}

		/// <summary>
		/// Finishes the login with the access token from the token response.
		/// </summary>
		private async Task OnRequestAccessTokenSuccessAsync(IDictionary<string, string> data)
		{
			// RequestAccessTokenAsync returns only dictionaries that contain access_token, so this
			// lookup finds a value.
			var accessToken = data["access_token"];

			try
			{
				try
				{
					// The loading dialog is hidden in finally, so it closes even when
					// ContinueLoginAsync throws.
					UserDialogs.Instance.ShowLoading(PriroBexResources.Message_LoginFinishingPleaseWait);
					await ServiceFactory.Instance.AuthenticationService.ContinueLoginAsync(accessToken);

					// Closing the modal and sending the login message run on the main thread once
					// the token is accepted.
					Device.BeginInvokeOnMainThread(() => 
					{
						PopModalView();
						ServiceFactory.Instance.MessagingService.SendUserDidLoginMessage();
					});
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
			catch (Exception e)
			{
				string errorText = null;

				// HttpUtil chooses the text for HTTP errors; any other exception gets the generic
				// login error.
				if (e is HttpClientException)
				{
					HttpUtil.HandleAppProxyHttpClientException((HttpClientException) e, out errorText);
				}
				else
				{
					errorText = PriroBexResources.Error_WhileLoggingIn;
				}

				HttpUtil.HandleExceptionAfterHttpRequest(e);

				await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle,
					errorText, PriroBexResources.Button_Ok);

				// Once the alert is dismissed, the modal closes instead of reloading the login
				// page.
				Device.BeginInvokeOnMainThread(() => 
					{
						PopModalView();
					});
			}
		}

		/// <summary>
		/// Logs under the security tag, shows the generic login error and restarts the flow with a
		/// fresh authorize page.
		/// </summary>
		private void OnRequestAccessTokenFailure(Exception e)
		{
			ServiceFactory.Instance.LogService.ELog("Request access token from AD FS failed", e, LogTag.SECURITY);
			DisplayAlert(PriroBexResources.Label_ErrorDialogTitle,
				PriroBexResources.Error_WhileLoggingIn, PriroBexResources.Button_Ok);

			LoadWebView();
		}

		void PopModalView ()
		{
			// The page pops only when a modal exists; otherwise the attempt is just logged.
			if (Navigation.ModalStack.Count > 0)
				Navigation.PopModalAsync ();
			else
				ServiceFactory.Instance.LogService.DLog("EvdevanLoginPage: No modal view could be dismissed", LogTag.GENERAL);
		}

		/// <summary>
		/// Posts the form fields to the token endpoint and reads the reply as JSON if it contains a
		/// brace, or as form data if not.
		/// </summary>
		protected async Task<IDictionary<string, string>> RequestAccessTokenAsync(IDictionary<string, string> queryValues)
		{
			string encodedValues = HttpUtil.FormEncode(queryValues);
			string response = await SimpleHttpClient.Instance.PerformPostAsync(
				_AccessTokenUrl, encodedValues, "application/x-www-form-urlencoded");

			IDictionary<string, string> responseValues;
			if (!response.Contains("{"))
			{
				responseValues = HttpUtil.FormDecode(response);
			}
			else
			{
				responseValues = HttpUtil.JsonDecode(response);
			}

			// An error field wins even if a token is also present; a reply with neither also
			// throws.
			if (responseValues.ContainsKey("error"))
			{
				throw new AuthException("Error requesting access token: " + responseValues["error"]);
			}
			if (responseValues.ContainsKey("access_token"))
			{
				return responseValues;
			}
			throw new AuthException("Access token response missing 'access_token' parameter");
		}
	}
}
