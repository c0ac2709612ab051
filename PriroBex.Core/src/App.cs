/*
 * Sets up the Xamarin.Forms application and reacts to login and logout. The constructor has a
 * fixed order of steps: bootstrap user preferences, choose the UI culture, install a RootPage as
 * the main page, run initialization, and subscribe to messages. The login and logout handlers each
 * start an initialization task, update the root page while that task runs, and then await it.
 * OnStart starts App Center analytics and crash reporting.
 */
using System;
using PriroBex.Core.Service;
using System.Threading.Tasks;
using Xamarin.Forms;
using PriroBex.Core.Presentation;
using Evdevan.Maps;
using PriroBex.Core.Util;
using PriroBex.Core.Conf;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace PriroBex.Core
{
	public class App : Application
	{
		/// <summary>
		/// Holds the current root page. OnToggleLanguage replaces it, and the alert, login and
		/// logout methods use whichever instance it holds at the time.
		/// </summary>
		RootPage rootPage;

		public App()
		{
			// Must be called before service factory, this is just for bootstrapping
			var userPreferencesService = ServiceFactory.Instance.UserPreferencesService;
			userPreferencesService.InitWithApplication(this);

			var prefLang = userPreferencesService.GetPreferedLanguageCulture();
			// On Windows Phone the culture step is skipped. On other platforms a saved preferred
			// culture wins, and the LocalizationService culture is used only when no preference is
			// saved.
			if (Device.OS != TargetPlatform.WinPhone)
			{
				if (prefLang != null)
				{
					ServiceFactory.Instance.SettingsService.SetCurrentCultureInfo(prefLang);
				}
				else
				{
					ServiceFactory.Instance.SettingsService.SetCurrentCultureInfo(ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo());
				}
			}

			// The root page of your application
			rootPage = new RootPage();
			MainPage = rootPage;

			// Runs only after MainPage has been assigned, so a root page already exists when
			// initialization starts.
			ServiceFactory.Instance.InitializationService.Init();

			SubscribeToMessages();
		}

		public void OnToggleLanguage()
		{
			// Builds a new page tree instead of updating the existing one, so any state held by
			// the old RootPage is dropped.
			rootPage = new RootPage();
			MainPage = rootPage;
		}

		public async Task NotifyUserWasLoggedOutAsync()
		{
			await rootPage.DisplayAlert(PriroBexResources.Label_InfoDialogTitle, PriroBexResources.Error_LoggedOut, PriroBexResources.Button_Ok);
		}

		public void NotifyUserToUpdateApp()
		{
			// The alert task is not awaited, so this method returns before the user dismisses the
			// dialog.
			rootPage.DisplayAlert(PriroBexResources.Label_InfoDialogTitle, PriroBexResources.Error_OutdatedAppVersion, PriroBexResources.Button_Ok);
		}

		async Task HandleSuccessfulLoginAsync()
		{
			// Starts initialization before telling the root page about the login, so the UI
			// switches while initialization runs; the task is awaited only after that.
			var initTask = ServiceFactory.Instance.InitializationService.LaunchInitLoggedInAsync();
			rootPage.UserDidLogin();
			await initTask;
		}

		async Task PerformLogoutAsync()
		{
			var initTask = ServiceFactory.Instance.InitializationService.InitAsync();
			rootPage.UserDidLogout();
			await initTask;
		}

		protected override void OnStart()
		{
			SetupAppCenter();
		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}

		#region Subscribe to messages

		/// <summary>
		/// Casts MainPage instead of reading the rootPage field, so this throws
		/// InvalidCastException if MainPage is ever something other than a RootPage.
		/// </summary>
		void DidReceiveShowLoginViewMessage(MessagingService sender)
		{
			((RootPage)this.MainPage).ShowLogin();
		}

		/// <summary>
		/// Subscribed to, but has no effect.
		/// </summary>
		void DidReceiveCancelLoginMessage(MessagingService sender)
		{
		}

		void DidReceiveUserDidLoginMessage(MessagingService sender)
		{
			// Message handlers are synchronous, so the login task is started here and not awaited.
			HandleSuccessfulLoginAsync().Forget();
		}

		void DidReceiveUserDidLogoutMessage(MessagingService sender)
		{
			PerformLogoutAsync().Forget();
		}

		void SubscribeToMessages()
		{
			// Each subscription uses this App as the subscriber and accepts only messages whose
			// sender is a MessagingService.
			MessagingCenter.Subscribe<MessagingService>(this, Messages.ShowLoginView, DidReceiveShowLoginViewMessage);
			MessagingCenter.Subscribe<MessagingService>(this, Messages.CancelLogin, DidReceiveCancelLoginMessage);
			MessagingCenter.Subscribe<MessagingService>(this, Messages.UserDidLogin, DidReceiveUserDidLoginMessage);
			MessagingCenter.Subscribe<MessagingService>(this, Messages.UserDidLogout, DidReceiveUserDidLogoutMessage);
		}

		void SetupAppCenter()
		{
			var androidConfAPIKey = PriroBexProdConf.AppCenterAndroidKey;
			var iosConfAPIKey = PriroBexProdConf.AppCenteriOSKey;
			// The single App Center string carries one key per platform, and App Center uses the
			// key for the platform it runs on.
			AppCenter.Start($"android={androidConfAPIKey};" +
				$"ios={iosConfAPIKey}", typeof(Analytics), typeof(Crashes));
		}

		#endregion

	}
}
