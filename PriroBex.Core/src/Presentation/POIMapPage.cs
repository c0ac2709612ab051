/*
 * Builds a map screen that stacks a full-size map, a location button and three pop-up menus with
 * dimmed backgrounds in one absolute layout, then wires their events back to the map. The starting
 * region comes from a saved preference, and every later pan or zoom is saved again, so the view is
 * restored the next time the page is built. Point data is loaded once the map reports ready and
 * replaced whenever the map service raises its update event. If loading fails, the user sees an
 * alert and the map gets an empty list. Base map switches from the layer menu go through a queue
 * drained by a timer, while point layer switches edit the map's visibility list and redraw.
 */
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using PriroBex.Maps.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PriroBex.Core.Presentation
{
    /// <summary>
    /// A page that owns the map and its overlay menus; subclasses can replace each piece through
    /// the protected virtual Build methods that the constructor calls.
    /// </summary>
    public class POIMapPage : ContentPage
    {
        protected CustomMap _CustomMap;
        protected MapLayerMenu _LayerMenu;
        protected View _LayerMenuBackground;
        protected MapWelcomeMenu _CampusMenu;
        protected View _CampusMenuBackground;
        protected MapWelcomeMenu _WelcomeMenu;
        protected View _WelcomeMenuBackground;
        protected MapLocationButton _LocationButton;
        protected ToolbarItem _LayersToolbarItem;
        protected ToolbarItem _JumpToToolbarItem;

        /// <summary>
        /// Menu entries shared with the layer menu; each Id is compared with literal strings in
        /// OnLayerVisiblityChanged, so renaming an Id means changing both places.
        /// </summary>
        private readonly List<Layer> _Layers;
        /// <summary>
        /// Pending base map types, guarded by locking on the queue itself; an empty queue means no
        /// drain timer is running.
        /// </summary>
        private readonly Queue<MapType> _MapTypeChangesQueue = new Queue<MapType>();

        public POIMapPage()
        {
            BuildToolbar();

            // setup layers
            _Layers = new List<Layer>();
            // Streets and Satellite are base maps handled as an exclusive pair; the third argument
            // is false only for Satellite, matching the map's starting MapType.Street.
            _Layers.Add(new Layer("Streets", PriroBexResources.Map_Label_StreetsBackground, true));
            _Layers.Add(new Layer("Satellite", PriroBexResources.Map_Label_SatelliteBackground, false));
            _Layers.Add(new Layer("Studies", PriroBexResources.Map_Label_StudyLayer, true));
            _Layers.Add(new Layer("Administrative", PriroBexResources.Map_Label_AdministrationLayer, true));
            _Layers.Add(new Layer("FoodAndEntertainment", PriroBexResources.Map_Label_FoodAndEntertainmentLayer, true));
            _Layers.Add(new Layer("Other", PriroBexResources.Map_Label_OtherLayer, true));

            var rootView = new AbsoluteLayout {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The layer list must exist before BuildLayerMenuLayout runs, since that method hands
            // _Layers to the menu.
            _CustomMap = BuildCustomMapLayout();
            _LocationButton = BuildLocationButtonLayout();
            _LayerMenu = BuildLayerMenuLayout(out _LayerMenuBackground);
            _CampusMenu = BuildCampusMenuLayout(out _CampusMenuBackground);
            _WelcomeMenu = BuildWelcomeMenuLayout(out _WelcomeMenuBackground);

            // Children are added bottom to top: each dim background goes in just before its menu,
            // so it covers the map and location button while the menu stays above it.
            rootView.Children.Add(_CustomMap);
            rootView.Children.Add(_LocationButton);
            rootView.Children.Add(_LayerMenuBackground);
            rootView.Children.Add(_LayerMenu);
            rootView.Children.Add(_CampusMenuBackground);
            rootView.Children.Add(_CampusMenu);
            rootView.Children.Add(_WelcomeMenuBackground);
            rootView.Children.Add(_WelcomeMenu);

            Content = rootView;
        }

        #region ContentPage overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // until the user has discovered the map a welcome popup menu is shown here
            if(!ServiceFactory.Instance.UserPreferencesService.HasDiscoveredSimpleMap())
            {
                // The flag is only set when a campus is picked in this menu, so dismissing it by
                // tapping the background brings it back on the next appearance.
                _WelcomeMenu.ShowAsync().Forget();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both items only open menus: the explore item toggles the campus menu and the layers item
        /// toggles the layer menu, and each closes the other first.
        /// </summary>
        protected virtual void BuildToolbar()
        {
            _JumpToToolbarItem = new ToolbarItem(PriroBexResources.Label_Login, "ic_explore_white.png", () => {
                ShowCampusMenuAsync().Forget();
            });

            ToolbarItems.Add(_JumpToToolbarItem);

            _LayersToolbarItem = new ToolbarItem(PriroBexResources.Label_Login, "ic_layers_white.png", () => {
                ShowLayersSelectorAsync().Forget();
            });

            ToolbarItems.Add(_LayersToolbarItem);
        }
        protected virtual CustomMap BuildCustomMapLayout()
        {
            var lastMapRegion = ServiceFactory.Instance.UserPreferencesService.GetMapVisibleRegion();

            // Falls back to GeoCampus.Valla when nothing is saved, when the saved centre lies
            // outside latitude 54.5 to 70 or longitude 3 to 32, or when the zoom is below 5.
            if(lastMapRegion == null || (lastMapRegion.Latitude < 54.5 || lastMapRegion.Latitude > 70) || (lastMapRegion.Longitude < 3 || lastMapRegion.Longitude > 32) || lastMapRegion.ZoomLevel < 5)
            {
                var vallaCampus = GeoCampus.Valla;
                lastMapRegion = new MapVisibleRegionPref(vallaCampus.Latitude, vallaCampus.Longitude, vallaCampus.ZoomLevel);
            }

            // Zoom is capped at 17 before the span is computed; this only changes the preference
            // object in memory and is not committed here.
            if(lastMapRegion.ZoomLevel > 17)
            {
                lastMapRegion.ZoomLevel = 17;
            }

            // The span halves with each zoom step: latitude 180/2^zoom and longitude 360/2^zoom.
            // Zoom 5 gives 5.625 by 11.25 degrees, and zoom 17 gives about 0.00137 by 0.00275
            // degrees.
            var customMap = new CustomMap( new MapSpan(new Position( lastMapRegion.Latitude, lastMapRegion.Longitude), 180/System.Math.Pow(2, lastMapRegion.ZoomLevel), 360/System.Math.Pow(2, lastMapRegion.ZoomLevel)) ) {
                MapType = MapType.Street,
                HeightRequest = 100,
                WidthRequest = 100,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // OnMapReadyAsync subscribes to the map service and OnMapDispose unsubscribes, so
            // these two handlers must stay paired.
            customMap.MapReady += OnMapReadyAsync;
            customMap.MapDispose += OnMapDispose;
            customMap.PointInfoButtonTapped += OnPointInfoButtonTapped;
            customMap.VisibleRegionChanged += OnVisibleRegionChanged;

            AbsoluteLayout.SetLayoutFlags(customMap, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(customMap, new Rectangle(0, 0, 1, 1));

            // Starts with every id in Layer.PointLayerIds visible; ToggleLayerVisibility later
            // adds ids to this list and removes them.
            customMap.MainLayer.PointsVisibilityConfiguration = Layer.PointLayerIds.ToList();

            return customMap;
        }
        protected virtual MapLocationButton BuildLocationButtonLayout()
        {
            var button = new MapLocationButton {
                HeightRequest = 60,
                WidthRequest = 60
            };

            button.Clicked += (sender,e) => {
                ToggleMyLocation();
            };  

            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.PositionProportional);
            // Same bounds as the portrait case of OnSizeAllocated, which replaces them whenever
            // the page is resized.
            AbsoluteLayout.SetLayoutBounds(button, new Rectangle(0.94,0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            return button;
        }
        protected virtual MapWelcomeMenu BuildWelcomeMenuLayout(out View welcomeMenuBackground)
        {
            welcomeMenuBackground = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            };  

            AbsoluteLayout.SetLayoutFlags(welcomeMenuBackground, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(welcomeMenuBackground, new Rectangle(0,0,1,1));

            // Starts hidden; the background is passed to the menu, and tapping it hides the menu
            // again.
            welcomeMenuBackground.IsVisible = false;


            var welcomeMenu = new MapWelcomeMenu(welcomeMenuBackground, this, true) {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // Hides the menu first, then awaits the commit of the discovered flag before moving
            // the map, so the move waits for the preference write.
            welcomeMenu.CampusSelected += async (sender, e) => {
                _WelcomeMenu.HideAsync().Forget();
                await ServiceFactory.Instance.UserPreferencesService.SetHasDiscoveredSimpleMap(true).CommitAsync();
                OnCampusSelected(sender, e);
            };  

            AbsoluteLayout.SetLayoutFlags(welcomeMenu, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(welcomeMenu, new Rectangle(0.5,0.25,240, AbsoluteLayout.AutoSize));

            // close the menu if tapped on the background area of the page
            var backgroundTapGestureRecognizer = new TapGestureRecognizer();
            backgroundTapGestureRecognizer.Tapped += (sender,e) => {
                welcomeMenu.HideAsync().Forget();
            };
            welcomeMenuBackground.GestureRecognizers.Add(backgroundTapGestureRecognizer);

            return welcomeMenu;
        }

        private void OnCampusSelected(object sender, CampusSelectedEventArgs e)
        {
            // A null campus leaves the map where it is.
            if (e.SelectedCampus != null)
            {
                var camp = e.SelectedCampus;
                var visibleRegion = new MapVisibleRegionPref(camp.Latitude, camp.Longitude, camp.ZoomLevel);

                // Uses the same zoom-to-span formula as BuildCustomMapLayout, but without the cap
                // at 17.
                MapSpan mapRegion = new MapSpan(new Position(visibleRegion.Latitude, visibleRegion.Longitude), 180/Math.Pow(2, visibleRegion.ZoomLevel), 360/Math.Pow(2, visibleRegion.ZoomLevel));
                _CustomMap.MoveToRegion(mapRegion);
            }
        }

        protected virtual MapWelcomeMenu BuildCampusMenuLayout(out View campusMenuBackground)
        {
            campusMenuBackground = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            };  

            AbsoluteLayout.SetLayoutFlags(campusMenuBackground, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(campusMenuBackground, new Rectangle(0,0,1,1));

            campusMenuBackground.IsVisible = false;


            // Same menu type as the welcome menu, but built with false as its last argument, and
            // selecting a campus here does not set the discovered flag.
            var campusMenu = new MapWelcomeMenu(campusMenuBackground, this, false) {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            campusMenu.CampusSelected += (sender, e) => {
                _CampusMenu.HideAsync().Forget();
                OnCampusSelected(sender, e);
            };

            AbsoluteLayout.SetLayoutFlags(campusMenu, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(campusMenu, new Rectangle(1,0,AbsoluteLayout.AutoSize,AbsoluteLayout.AutoSize));


            // close the menu if tapped on the background area of the page
            var backgroundTapGestureRecognizer = new TapGestureRecognizer();
            backgroundTapGestureRecognizer.Tapped += (sender,e) => {
                campusMenu.HideAsync().Forget();
            };
            campusMenuBackground.GestureRecognizers.Add(backgroundTapGestureRecognizer);

            return campusMenu;
        }

        protected virtual MapLayerMenu BuildLayerMenuLayout(out View layerMenuBackground)
        {
            layerMenuBackground = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            };  

            AbsoluteLayout.SetLayoutFlags(layerMenuBackground, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layerMenuBackground, new Rectangle(0,0,1,1));

            layerMenuBackground.IsVisible = false;

            var layerMenu = new MapLayerMenu(_Layers, layerMenuBackground, this) {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };  
            layerMenu.LayerVisiblityChanged += OnLayerVisiblityChanged;

            AbsoluteLayout.SetLayoutFlags(layerMenu, AbsoluteLayoutFlags.PositionProportional);
            // Anchored to the top right corner at its natural size, the same spot as the campus
            // menu; ShowCampusMenuAsync and ShowLayersSelectorAsync keep only one of the two open.
            AbsoluteLayout.SetLayoutBounds(layerMenu, new Rectangle(1,0,AbsoluteLayout.AutoSize,AbsoluteLayout.AutoSize));

            // close the menu if tapped on the background area of the page
            var backgroundTapGestureRecognizer = new TapGestureRecognizer();
            backgroundTapGestureRecognizer.Tapped += (sender,e) => {
                layerMenu.HideAsync().Forget();
            };
            layerMenuBackground.GestureRecognizers.Add(backgroundTapGestureRecognizer);

            return layerMenu;
        }

        /// <summary>
        /// Streets and Satellite act as a radio pair: switching one changes the other to the
        /// opposite state in the menu, and turning Streets off selects Hybrid rather than
        /// Satellite. Any other layer id is treated as a point layer.
        /// </summary>
        private void OnLayerVisiblityChanged(object sender, LayerVisiblityChangedEventArgs e)
        {
            if("Streets".Equals(e.Layer.Id))
            {
                _LayerMenu.SetLayerVisibility("Satellite", !e.IsVisible, false);

                if(e.IsVisible)
                {
                    ChangeMapType(MapType.Street);
                }
                else
                {
                    ChangeMapType(MapType.Hybrid);
                }
            }
            else if("Satellite".Equals(e.Layer.Id))
            {
                _LayerMenu.SetLayerVisibility("Streets", !e.IsVisible, false);

                if(e.IsVisible)
                {
                    ChangeMapType(MapType.Satellite);
                }
                else
                {
                    ChangeMapType(MapType.Street);
                }
            }
            else
            {
                ToggleLayerVisibility(e.Layer, e.IsVisible);
            }
        }

        /// <summary>
        /// Coalesces rapid switches: only the caller that finds the queue empty starts the 250 ms
        /// timer, which applies at most one change per tick and keeps running while entries remain.
        /// Example: turning Streets off and then on quickly queues Hybrid, then Street; the first
        /// tick applies Hybrid and repeats, and the second applies Street and stops.
        /// </summary>
        private void ChangeMapType(MapType mapType)
        {
            bool firstEnqueued = true;
            lock(_MapTypeChangesQueue)
            {
                firstEnqueued = _MapTypeChangesQueue.Count == 0;
                _MapTypeChangesQueue.Enqueue(mapType);
            }

            if(firstEnqueued)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () => {

                    bool allProcessed = true;
                    MapType? nextMapType = null;

                    lock(_MapTypeChangesQueue)
                    {
                        // Skips queued types equal to the current one, so a single tick may drain
                        // several entries and apply nothing.
                        while(!nextMapType.HasValue)
                        {
                            if(_MapTypeChangesQueue.Count == 0)
                            {
                                break;
                            }

                            nextMapType = _MapTypeChangesQueue.Dequeue();

                            // do not apply this if it's the same
                            if(nextMapType == _CustomMap.MapType)
                            {
                                nextMapType = null;
                            }
                        }

                        allProcessed = _MapTypeChangesQueue.Count == 0;
                    }

                    if(nextMapType.HasValue)
                    {
                        _CustomMap.MapType = nextMapType.Value;
                    }

                    // Returning true makes Device.StartTimer fire again and false ends it; once it
                    // ends, the next enqueue finds the queue empty and starts a fresh timer.
                    return !allProcessed;
                });
            }
        }

        /// <summary>
        /// Add and Remove are guarded, so repeated calls with the same id leave one entry or none.
        /// The list is assigned back to MainLayer so the change also takes effect when the stored
        /// configuration was null and a new list was built.
        /// </summary>
        private void ToggleLayerVisibility(Layer layer, bool visible)
        {
            var visibilityConfig = _CustomMap.MainLayer.PointsVisibilityConfiguration;

            if(visibilityConfig == null)
            {
                visibilityConfig = Layer.PointLayerIds.ToList();
            }

            if(visible)
            {
                if(!visibilityConfig.Contains(layer.Id))
                {
                    visibilityConfig.Add(layer.Id);
                }
            }
            else
            {
                if(visibilityConfig.Contains(layer.Id))
                {
                    visibilityConfig.Remove(layer.Id);
                }
            }

            _CustomMap.MainLayer.PointsVisibilityConfiguration = visibilityConfig;

            Redraw();
        }

        private void ToggleMyLocation()
        {
            // The button's look follows the callback result rather than the tap, so a failed start
            // shows the location as stopped.
            _CustomMap.ToggleMyLocation(success => {
                if(success)
                {
                    _LocationButton.LocationActive();
                }
                else
                {
                    _LocationButton.LocationStopped();
                }
            });
        }

        protected override void OnSizeAllocated (double width, double height)
        {
            base.OnSizeAllocated (width, height);

            // When the page is taller than wide it keeps the portrait bounds from
            // BuildLocationButtonLayout; otherwise the x and y proportions are swapped.
            if (height > width) {
                AbsoluteLayout.SetLayoutBounds (_LocationButton, new Rectangle(.94, 0.97,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            } else {
                AbsoluteLayout.SetLayoutBounds (_LocationButton, new Rectangle(.97, 0.94,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }
        }

        public void Redraw()
        {
            _CustomMap.Redraw();
        }
        #endregion

        #region _CustomMap events

        private async void OnMapReadyAsync(object sender, EventArgs eventArgs)
        {
            // Subscribes before the initial load so that updates raised while loading are not
            // missed; the first load and each update both replace the whole point list.
            ServiceFactory.Instance.SimpleMapService.PointsDataUpdated += OnPointsDataUpdated;

            var lmPoints = await LoadAsync();

            _CustomMap.MainLayer.Points.Clear();
            _CustomMap.MainLayer.Points.AddRange(lmPoints);
            _CustomMap.Redraw();
        }
        private void OnMapDispose(object sender, EventArgs eventArgs)
        {
            ServiceFactory.Instance.SimpleMapService.PointsDataUpdated -= OnPointsDataUpdated;
        }
        private void OnPointsDataUpdated(object sender, EventData<List<LMPointViewModel>> eventArgs)
        {
            // The point list is changed inside BeginInvokeOnMainThread, so the map is touched on
            // the UI thread whichever thread raises the event.
            Device.BeginInvokeOnMainThread(() => {
                var lmPoints = eventArgs.Data;

                _CustomMap.MainLayer.Points.Clear();
                _CustomMap.MainLayer.Points.AddRange(lmPoints);
                _CustomMap.Redraw();
            });
        }
        private async void OnPointInfoButtonTapped(object sender, EventData<LMPointViewModel> eventArgs)
        {

            var point = eventArgs.Data;

            // Points flagged this way open their Url through the device instead of showing the
            // detail page.
            if(point.ShouldOpenUrlInsteadOfShowingDescription)
            {
                Device.OpenUri(new Uri(point.Url));
            }
            else
            {
                // Otherwise the detail page is pushed modally inside an EvdevanNavPage.
                await Navigation.PushModalAsync(new EvdevanNavPage(new POIInfoDetailPage(point)));
            }
        }
        private async void OnVisibleRegionChanged(object sender, VisibleRegionChangedEventArgs eventArgs)
        {
            // Every region change is committed, and BuildCustomMapLayout reads this saved value
            // the next time the page is built.
            var pref = new MapVisibleRegionPref(eventArgs.Latitude, eventArgs.Longitude, eventArgs.ZoomLevel);
            await ServiceFactory.Instance.UserPreferencesService.SetMapVisibleRegion(pref).CommitAsync();
        }

        #endregion

        #region UI Events
        private async Task ShowCampusMenuAsync()
        {
            // Hides the layer menu first so the two top-right menus never show together, then
            // toggles the campus menu open or closed.
            _LayerMenu.HideAsync().Forget();

            await _CampusMenu.ToggleShowHideAsync();
        }
        private async Task ShowLayersSelectorAsync()
        {
            _CampusMenu.HideAsync().Forget();

            // Mirror of ShowCampusMenuAsync: closes the campus menu, then toggles the layer menu.
            await _LayerMenu.ToggleShowHideAsync();
        }

        #endregion Events

        #region Load Data

        /// <summary>
        /// Any exception from the service is caught. HTTP client errors get their message from
        /// HandleAppProxyHttpClientException and all other errors get a generic one. After logging
        /// at warning level and showing an alert, an empty list is returned so callers can still
        /// clear and redraw the map.
        /// </summary>
        private async Task<List<LMPointViewModel>> LoadAsync()
        {
            List<LMPointViewModel> lmPoints = null;

            Exception ex = null;

            try
            {
                lmPoints = await ServiceFactory.Instance.SimpleMapService.GetPointsAsync();
            }
            catch(Http.HttpClientException htex)
            {
                ex = htex;
            }
            catch(Exception exc)
            {
                ex = exc;
            }

            if(ex != null)
            {
                string message = null;

                if(ex is Http.HttpClientException)
                {
                    HttpUtil.HandleAppProxyHttpClientException(ex as Http.HttpClientException, out message);
                }
                else
                {
                    message = PriroBexResources.Map_Error_ErrorLoadingData;
                }

                HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);
                await DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, message, PriroBexResources.Button_Ok);

                lmPoints = new List<LMPointViewModel>();
            }
            return lmPoints;
        }

        #endregion Load Data
    }
}
