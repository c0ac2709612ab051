/*
 * Builds a page that layers a full-screen map, a location toggle button, an optional disclaimer
 * banner, and a campus menu with a dimming background inside one AbsoluteLayout. The constructor
 * restores the saved visible region from user preferences, falling back to a default campus when
 * the region is missing or out of range. It then passes a span to the caller's map factory and
 * subscribes to the map's events, and every later region change is written back to preferences.
 * The toolbar is built on first appearance, and its button toggles the campus menu, whose
 * selection moves the map. Map type changes go through a queue drained by a 250 ms timer.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Dependencies;
using Severity = PriroBex.Core.Util.Severity;
using Evdevan.Maps.Model.Geom;

namespace PriroBex.Core.Presentation
{
	public class MapPage<PVM> : ContentPage where PVM : LMPoint
	{
		/// <summary>
		/// Pending map types, shared between ChangeMapType and its timer callback and guarded by
		/// locking the queue itself. A non-empty queue means a timer is already draining it.
		/// </summary>
		private readonly Queue<MapType> _MapTypeChangesQueue = new Queue<MapType>();

		/// <summary>
		/// The disclaimer view currently shown, or null. It is kept so ShowDisclaimer can remove it
		/// before inserting a replacement.
		/// </summary>
		private View DisclaimerLayout;
		private AbsoluteLayout MainAbsolutLayout;

		protected MapBase<PVM> _Map;
		protected MapWelcomeMenu _CampusMenu;
		protected View _CampusMenuBackground;
		protected MapLocationButton _LocationButton;

		/// <summary>
		/// Set after the first OnAppearing so that toolbar items are not added again each time the
		/// page reappears.
		/// </summary>
		protected bool _ToolBarInitialized = false;
		protected ToolbarItem _JumpToToolbarItem;

		/// <summary>
		/// Build the map page with the map, the location button and the campus menu.
		/// </summary>
		/// <param name="mapInit">Creates the map for the initial region.</param>
		/// <param name="disclaimerText">Disclaimer text.</param>
		public MapPage (Func<MapSpan, MapBase<PVM>> mapInit, string disclaimerText = null)
		{
			this.MainAbsolutLayout = new AbsoluteLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			this._Map = this.BuildMapLayout (mapInit);
			this._LocationButton = this.BuildLocationButtonLayout ();
						
			// The background comes back through the out parameter because it is a separate child
			// of the layout, not part of the menu view.
			this._CampusMenu = this.BuildCampusMenuLayout (out _CampusMenuBackground);

			this.MainAbsolutLayout.Children.Add (this._Map);
			this.MainAbsolutLayout.Children.Add (this._LocationButton);
			// The background is added before the menu so the menu draws above the dimming layer.
			// Both sit above the map and the button.
			this.MainAbsolutLayout.Children.Add (this._CampusMenuBackground);
			this.MainAbsolutLayout.Children.Add (this._CampusMenu);
			// Runs after all four children exist, because it inserts at index 2, below the menu
			// background.
			this.ShowDisclaimer (disclaimerText);

			this.Content = this.MainAbsolutLayout;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			if (!this._ToolBarInitialized) {
				this.BuildToolbar ();
				this._ToolBarInitialized = true;
			}
		}

		protected virtual void BuildToolbar ()
		{
			this._JumpToToolbarItem = new ToolbarItem (PriroBexResources.Label_Login, "ic_explore_white.png", () => ShowCampusMenuAsync ().Forget (), ToolbarItemOrder.Default, 0);
			this.ToolbarItems.Add (this._JumpToToolbarItem);
		}

		/// <summary>
		/// Build and add the base map to the layout.
		/// </summary>
		protected MapBase<PVM> BuildMapLayout (Func<MapSpan, MapBase<PVM>> mapInit)
		{
			MapVisibleRegionPref visibleRegion = ServiceFactory.Instance.UserPreferencesService.GetMapVisibleRegion ();
			// A saved region is rejected when it is null, has a latitude outside 54.5 to 70 or a
			// longitude outside 3 to 32, or has a zoom below 5. In that case the Valla campus
			// position and zoom are used.
			if (visibleRegion == null ||
				visibleRegion.Latitude < 54.5 || visibleRegion.Latitude > 70d ||
				visibleRegion.Longitude < 3d || visibleRegion.Longitude > 32d ||
				visibleRegion.ZoomLevel < 5d) {
				GeoCampus valla = GeoCampus.Valla;
				visibleRegion = new MapVisibleRegionPref (valla.Latitude, valla.Longitude, valla.ZoomLevel);
			}
			//First restriction on map zoom.
			if (visibleRegion.ZoomLevel > 17d) {
				visibleRegion.ZoomLevel = 17d;
			}
			// Each zoom level halves the span: zoom 17 gives 180/131072 ≈ 0.00137 degrees of
			// latitude and 360/131072 ≈ 0.00275 degrees of longitude.
			MapSpan mapSpan = new MapSpan (
				                       new Position (visibleRegion.Latitude, visibleRegion.Longitude),
				                       180d / Math.Pow (2d, visibleRegion.ZoomLevel), 360d / Math.Pow (2d, visibleRegion.ZoomLevel));
			MapBase<PVM> map = mapInit (mapSpan);
			// The handlers are attached before the map is added to the layout, so the page
			// receives the map's events from the start.
			map.MapReady += OnMapReadyAsync;
			map.MapDispose += OnMapDispose;
			map.PointInfoButtonTapped += OnPointInfoButtonTapped;
			map.VisibleRegionChanged += OnVisibleRegionChanged;
			AbsoluteLayout.SetLayoutFlags (map, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (map, new Rectangle (0d, 0d, 1d, 1d));
			return map;
		}

		/// <summary>
		/// Build and add the location button to the layout.
		/// </summary>
		protected MapLocationButton BuildLocationButtonLayout ()
		{
			MapLocationButton locationButton = new MapLocationButton {
				HeightRequest = 60d,
				WidthRequest = 60d
			};
			locationButton.Clicked += delegate(object sender, EventArgs e) {
				ToggleMyLocation ();
			};
			AbsoluteLayout.SetLayoutFlags (locationButton, AbsoluteLayoutFlags.PositionProportional);
			// This is the portrait position near the bottom right; OnSizeAllocated swaps it for
			// landscape.
			AbsoluteLayout.SetLayoutBounds (locationButton, new Rectangle (0.94, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			return locationButton;
		}

		/// <summary>
		/// Move the map to the selected campus.
		/// </summary>
		private void OnCampusSelected (object sender, CampusSelectedEventArgs e)
		{
			if (e.SelectedCampus != null) {
				GeoCampus campus = e.SelectedCampus;
				// Unlike BuildMapLayout, this path does not cap the zoom at 17; the campus zoom is
				// used as given.
				MapVisibleRegionPref visibleRegion = new MapVisibleRegionPref (campus.Latitude, campus.Longitude, campus.ZoomLevel);
				MapSpan mapSpan = new MapSpan (
					                  new Position (visibleRegion.Latitude, visibleRegion.Longitude),
					                  180d / Math.Pow (2d, visibleRegion.ZoomLevel), 360d / Math.Pow (2d, visibleRegion.ZoomLevel));
				this._Map.MoveToRegion (mapSpan);
			}
		}

		/// <summary>
		/// Show disclaimer on map.
		/// </summary>
		protected void ShowDisclaimer (string disclaimerText = null)
		{
			// Removing first keeps at most one disclaimer on the page. Null or empty text only
			// removes the current one.
			if (this.DisclaimerLayout != null) {
				this.MainAbsolutLayout.Children.Remove (this.DisclaimerLayout);
				this.DisclaimerLayout = null;
			}
			if (!string.IsNullOrEmpty (disclaimerText)) {
				this.DisclaimerLayout = BuildDisclaimerLayout (disclaimerText);
				this.MainAbsolutLayout.Children.Insert (2, this.DisclaimerLayout);
			}
		}

		/// <summary>
		/// Build and add the disclaimer layout to the map.
		/// </summary>
		protected View BuildDisclaimerLayout (string disclaimerText)
		{
			StackLayout containerView = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Black.MultiplyAlpha (0.5),
				Padding = new Thickness (8d, 4d)
			};
			Label disclaimerLabel = new Label {
				Text = disclaimerText,
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
			};
			containerView.Children.Add (disclaimerLabel);
			AbsoluteLayout.SetLayoutFlags (containerView, AbsoluteLayoutFlags.PositionProportional);
			// An x of 0.5 centres the auto-sized banner horizontally, and a y of 0 pins it to the
			// top.
			AbsoluteLayout.SetLayoutBounds (containerView, new Rectangle (0.5, 0d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			return containerView;
		}

		/// <summary>
		/// Build the campus menu and its background.
		/// </summary>
		protected MapWelcomeMenu BuildCampusMenuLayout (out View campusMenuBackground)
		{
			campusMenuBackground = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Black.MultiplyAlpha (0.25)
			};
			AbsoluteLayout.SetLayoutFlags (campusMenuBackground, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (campusMenuBackground, new Rectangle (0d, 0d, 1d, 1d));
			// The background starts hidden; the menu receives a reference to it in its
			// constructor.
			campusMenuBackground.IsVisible = false;

			MapWelcomeMenu campusMenu = new MapWelcomeMenu (campusMenuBackground, this, false) {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			campusMenu.CampusSelected += delegate(object sender, CampusSelectedEventArgs e) {
				// Hiding is not awaited, so the map starts moving while the menu animates away.
				this._CampusMenu.HideAsync ().Forget ();
				this.OnCampusSelected (sender, e);
			};
			AbsoluteLayout.SetLayoutFlags (campusMenu, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (campusMenu, new Rectangle (1d, 0d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			
			// Tapping the dimmed background closes the menu.
			var gesture = new TapGestureRecognizer ();
			gesture.Tapped += (sender, e) => {
				campusMenu.HideAsync().Forget();
			};

			campusMenuBackground.GestureRecognizers.Add (gesture);

			return campusMenu;

		}

		private void ChangeMapType (MapType mapType)
		{
			bool firstEnqueued = true;
			lock (this._MapTypeChangesQueue) {
				// Only the call that finds the queue empty starts a timer. Later calls just append
				// items for that timer to drain.
				firstEnqueued = (this._MapTypeChangesQueue.Count == 0);
				this._MapTypeChangesQueue.Enqueue (mapType);
			}
			if (firstEnqueued) {
				// Each tick dequeues until it finds a type that differs from the map's current
				// one, then applies at most one. For example, with current Street and a queue of
				// [Street, Satellite], the first tick skips Street, applies Satellite, finds the
				// queue empty and stops the timer.
				Device.StartTimer (TimeSpan.FromMilliseconds (250d), (() => {
					bool allProcessed = true;
					MapType? nextMapType = null;
					lock (this._MapTypeChangesQueue) {
						while (!nextMapType.HasValue) {
							if (this._MapTypeChangesQueue.Count <= 0) {
								break;
							}
							nextMapType = this._MapTypeChangesQueue.Dequeue ();
							if (nextMapType == this._Map.MapType) {
								nextMapType = null;
							}
						}
						// This is checked under the lock. An enqueue after the lock is released
						// sees an empty queue and starts its own timer.
						allProcessed = (this._MapTypeChangesQueue.Count == 0);
					}
					if (nextMapType.HasValue) {
						this._Map.MapType = nextMapType.Value;
					}
					// Returning false stops the Device timer, and returning true schedules another
					// tick in 250 ms.
					return !allProcessed;
				}));
			}
		}

		private void ToggleMyLocation ()
		{
			// The map reports through the callback whether location tracking is now on, and the
			// button shows the matching state.
			this._Map.ToggleMyLocation (delegate(bool success) {
				if (success) {
					this._LocationButton.LocationActive ();
				} else {
					this._LocationButton.LocationStopped ();
				}
			});
		}

		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);
			// The two proportional offsets swap between orientations.
			if (height > width) {
				//Portrait
				AbsoluteLayout.SetLayoutBounds (this._LocationButton, new Rectangle (0.94, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				
			} else {
				//Landscape
				AbsoluteLayout.SetLayoutBounds (this._LocationButton, new Rectangle (0.97, 0.94, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			}
		}

		public void Redraw ()
		{
			this._Map.Redraw ();
		}

		/// <summary>
		/// These are empty virtual hooks for subclasses and are wired to the map's events in
		/// BuildMapLayout.
		/// </summary>
		protected virtual async void OnMapReadyAsync (object sender, EventArgs eventArgs)
		{
		}

		protected virtual void OnMapDispose (object sender, EventArgs eventArgs)
		{

		}

		protected virtual void OnPointInfoButtonTapped (object sender, EventData<PVM> eventArgs)
		{

		}

		private async void OnVisibleRegionChanged (object sender, VisibleRegionChangedEventArgs eventArgs)
		{
			// Every region change is persisted. Failures are logged and reported as a warning
			// instead of propagating out of this async void handler.
			MapVisibleRegionPref visibleRegion = new MapVisibleRegionPref (eventArgs.Latitude, eventArgs.Longitude, eventArgs.ZoomLevel);
			try {
				await ServiceFactory.Instance.UserPreferencesService.SetMapVisibleRegion (visibleRegion).CommitAsync ();
			} catch (Exception e) {
				ServiceFactory.Instance.LogService.WLog ("UserPreferencesService.SetMapVisibleRegion failed, error: " + e.Message, e, LogTag.GENERAL);
				e.Report (Severity.Warning);
			}
		}

		/// <summary>
		/// Toggle the campus menu.
		/// </summary>
		private async Task ShowCampusMenuAsync ()
		{
			// Passing the campus menu as the exception stops HideMenus from hiding it, so the
			// toggle alone decides whether it opens or closes.
			this.HideMenus (this._CampusMenu);
			await this._CampusMenu.ToggleShowHideAsync ();
		}

		/// <summary>
		/// The method is virtual so overrides can hide further menus while respecting exceptView.
		/// </summary>
		protected virtual void HideMenus (NControl.Abstractions.NControlView exceptView = null)
		{
			if (this._CampusMenu != exceptView) {
				this._CampusMenu.HideAsync ().Forget ();
			}
		}
	}
}
