/*
 * Hosts room booking in two tabs: a search-and-book list and a my-bookings view. Choosing a tab
 * swaps which view is visible and adds or removes the search and filter toolbar items, which
 * appear only on the search tab. Each toolbar item pushes a modal RoomBookingFilterPage, in search
 * mode or filter mode. While the page is on screen it listens for a MessagingCenter message that
 * switches to the my-bookings tab, and it stops listening when the page disappears.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evdevan.Campusbuss.Model;

using PriroBex.Core.Util;
using PriroBex.Core.Service;
using PriroBex.Core.Model;


namespace PriroBex.Core.Presentation
{
  public partial class RoomBookingPage : DetailPageBase
  {
    private ToolbarItem _FilterToolbarItem;
    private ToolbarItem _SearchToolbarItem;
    /// <summary>
    /// Shared by both push methods, so only one modal push from either toolbar item can be in
    /// progress at a time.
    /// </summary>
    private bool _PushingPage;
    /// <summary>
    /// Makes repeated OnAppearing and OnDisappearing calls subscribe and unsubscribe only once
    /// each.
    /// </summary>
    private bool _subscribedToMessages;

		public RoomBookingPage() : base(true)
		{
      InitializeComponent();

      _SearchToolbarItem = new ToolbarItem(PriroBexResources.Label_Search, "ic_search_white.png", PushRoomBookingSearchPageAsync);
      ToolbarItems.Add(_SearchToolbarItem);

      _FilterToolbarItem = new ToolbarItem(PriroBexResources.Label_Settings, "ic_tune_white.png", PushRoomBookingFilterPageAsync);
      ToolbarItems.Add(_FilterToolbarItem);

      _TabSelectorView.TabSelected += TabSelected;
		}

    private void TabSelected(object sender, int tabIndex)
    {
      // A tab index matching neither constant leaves the page unchanged.
      if (tabIndex == RoomBookingPageTabSelectorView.SearchAndBookTab) {
        _RoomBookingSearchListView.IsVisible = true;
        // The Contains checks stop the items from being added twice when the search tab is
        // selected again.
        if (!ToolbarItems.Contains(_FilterToolbarItem)) {
          ToolbarItems.Add(_FilterToolbarItem);
        }
        if (!ToolbarItems.Contains(_SearchToolbarItem)) {
          ToolbarItems.Add(_SearchToolbarItem);
        }
        _MyRoomBookingsView.IsVisible = false;
      }
      else if (tabIndex == RoomBookingPageTabSelectorView.MyBookingsTab) {
        _RoomBookingSearchListView.IsVisible = false;
        if (ToolbarItems.Contains(_FilterToolbarItem)) {
          ToolbarItems.Remove(_FilterToolbarItem);
        }
        if (ToolbarItems.Contains(_SearchToolbarItem)) {
          ToolbarItems.Remove(_SearchToolbarItem);
        }
        _MyRoomBookingsView.IsVisible = true;
        // The page's own OnAppearing forwards only to the search list, so the bookings view is
        // told it is appearing here, each time its tab is shown.
        _MyRoomBookingsView.OnAppearing();
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();

      _RoomBookingSearchListView.OnAppearing();

      SubscribeToMessages();
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();

      _RoomBookingSearchListView.OnDisappearing();

      UnsubscribeFromMessages();
    }

    /// <summary>
    /// Declared async void because it is a toolbar callback; the finally block clears the flag even
    /// when the push throws.
    /// </summary>
    private async void PushRoomBookingFilterPageAsync()
    {
      if (_PushingPage) {
        return;
      }
      _PushingPage = true;
      try {
        await Navigation.PushModalAsync(new EvdevanNavPage(new RoomBookingFilterPage(isSearchView: false, turnOffLocation: false)));
      }
      finally {
        _PushingPage = false;
      }
    }

    private async void PushRoomBookingSearchPageAsync()
    {
      if (_PushingPage) {
        return;
      }
      _PushingPage = true;
      try {
        await Navigation.PushModalAsync(new EvdevanNavPage(new RoomBookingFilterPage(isSearchView: true, turnOffLocation: false)));
      }
      finally {
        _PushingPage = false;
      }
    }

    /// <summary>
    /// The subscription lasts only while the page is visible, so the message switches tabs only on
    /// a page that is on screen.
    /// </summary>
    private void SubscribeToMessages()
    {
      if (!_subscribedToMessages) {
        _subscribedToMessages = true;
        MessagingCenter.Subscribe<MessagingService>(this, Messages.RoomBookingShowMyBookingsPage, HandleShowMyBookingsPageMessage);
      }
    }

    private void UnsubscribeFromMessages()
    {
      if (_subscribedToMessages) {
        _subscribedToMessages = false;
        MessagingCenter.Unsubscribe<MessagingService>(this, Messages.RoomBookingShowMyBookingsPage);
      }
    }

    private void HandleShowMyBookingsPageMessage(MessagingService sender)
    {
      // Switching through the tab selector instead of changing visibility here runs the same
      // TabSelected path that handles the toolbar items.
      if (_TabSelectorView != null) {
        _TabSelectorView.ShowMyBookings();
      }
    }
  }
}
