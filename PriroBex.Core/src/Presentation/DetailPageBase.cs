/*
 * Base page for detail screens that can show a login or logout toolbar item matching the current
 * authentication state, and can fill a layout supplied by a subclass with exam notifications. The
 * constructor sets up the toolbar items first and then calls the LoadView hook, so an override of
 * LoadView runs before the subclass constructor body. UserLoginStatusDidChange re-syncs the
 * toolbar. LoadNotificationsAsync reads NotifsLayout, fetches notifications through TALService and
 * passes them to UpdateLayoutForExamNotifs.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public class DetailPageBase : SafeContentPage
	{
		protected ToolbarItem loginToolbarItem;
		protected ToolbarItem logoutToolbarItem;

		/// <summary>
		/// When false, both toolbar items stay null and UserLoginStatusDidChange leaves the toolbar
		/// alone.
		/// </summary>
		protected bool _AddLoginToolbarItems;

		public DetailPageBase(bool addLoginToolbarItems = true)
		{
			_AddLoginToolbarItems = addLoginToolbarItems;

			if (_AddLoginToolbarItems)
			{
				this.loginToolbarItem = new ToolbarItem(PriroBexResources.Label_Login, "login.png", () => ServiceFactory.Instance.MessagingService.SendShowLoginViewMessage());
				this.logoutToolbarItem = new ToolbarItem(PriroBexResources.Label_Logout, "logout.png", async () => await ServiceFactory.Instance.AuthenticationService.LogoutAsync());

				// Initially set
				UpdateLoginLogoutToolBarItem();
			}

			// Called last, after the toolbar items exist, so subclasses can build their content
			// here.
			LoadView();
		}

		public virtual void UserLoginStatusDidChange(bool loggedin)
		{
			if (_AddLoginToolbarItems)
			{
				UpdateLoginLogoutToolBarItem();
			}
		}

		/// <summary>
		/// Removes the item for the other state and adds the current one only if it is absent, so
		/// repeated calls never duplicate it; it relies on the items created in the constructor.
		/// </summary>
		protected void UpdateLoginLogoutToolBarItem()
		{
			if (ServiceFactory.Instance.AuthenticationService.IsLoggedIn())
			{
				ToolbarItems.Remove(loginToolbarItem);
				if (!ToolbarItems.Contains(logoutToolbarItem))
				{
					this.ToolbarItems.Add(logoutToolbarItem);
				}
			} else
			{
				ToolbarItems.Remove(logoutToolbarItem);

				if (!ToolbarItems.Contains(loginToolbarItem))
				{
					this.ToolbarItems.Add(loginToolbarItem);
				}
			}
		}

		protected virtual void LoadView()
		{ }

		public virtual void OnNavigating()
		{ }

		/// <summary>
		/// Subclasses return the layout to fill; the default null makes LoadNotificationsAsync do
		/// nothing.
		/// </summary>
		public virtual StackLayout NotifsLayout { get { return null; } }

		protected async Task LoadNotificationsAsync()
		{
			var notificationsLayout = this.NotifsLayout;
			if (notificationsLayout != null)
			{
				// Passing false lets TALService return its in-memory notifications when they don't
				// need refreshing.
				var notifs = await ServiceFactory.Instance.TALService.GetNotificationsAsync(false);
				if (notifs != null)
				{
					this.UpdateLayoutForExamNotifs(notifs, this.NotifsLayout);
				}
			}
		}

		protected void UpdateLayoutForExamNotifs(TALNotifications examNotifs, StackLayout layout)
		{
			if (layout == null)
			{
				return;
			}

			// Only the date part is used, and it comes from the settings service rather than the
			// system clock.
			var now = ServiceFactory.Instance.SettingsService.CurrentDate.Date;
			var notifsViewModel = new TalNotificationViewModel(examNotifs, now);

			layout.Children.Clear();

			if (notifsViewModel.HasNotification)
			{
				var notifView = new TalNotificationView(notifsViewModel);
				layout.Children.Add(notifView);
			}
			// The layout is cleared and hidden whenever there is nothing to show.
			layout.IsVisible = notifsViewModel.HasNotification;
		}
	}
}
