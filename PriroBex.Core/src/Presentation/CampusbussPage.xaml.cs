/*
 * Shows upcoming bus departures for one stop, chosen either by the user in a picker or, when
 * location use is allowed, by the service from the device position. Appearing, picking a stop,
 * pull-to-refresh and the show-more row all lead into LoadAsync, which fetches departures, refills
 * the list bound to the list view, and switches which overlay layout is visible. _ResultsBusStop
 * and _LatestResultDT record the last successful result, so a page that appears again within 30
 * seconds keeps its list. _IsLoading and _Queued make loads run one at a time: a request that
 * arrives during a load is run once after that load ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PriroBex.Core.Service;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using PriroBex.Core.Presentation.Campusbuss;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Http;


namespace PriroBex.Core.Presentation
{
    public partial class CampusbussPage : DetailPageBase
    {
        #region Fields

        /// <summary>
        /// A successful load clears and refills these items, adding a show-more row at the end
        /// unless all departures were requested.
        /// </summary>
        private readonly ObservableCollection<DepartureViewModel> _Departures;
        private readonly BusStopPickerViewModel _BusStopPickerViewModel;
        private ToolbarItem _SettingsToolbarItem;
        private ToolbarItem _InfoToolbarItem;
        private CampusbussConfig _CampusbussConfig;
        /// <summary>
        /// Stop whose departures are on screen; null means nothing valid is shown, so the next load
        /// uses the full loading view instead of the reloading overlay.
        /// </summary>
        private CampusbussStop _ResultsBusStop;
        /// <summary>
        /// Time of the last successful load, checked in OnAppearing against a 30-second limit.
        /// </summary>
        private DateTime _LatestResultDT;
        private bool _IsLoading;
        /// <summary>
        /// Only one extra load is kept, however many calls arrive during a running load.
        /// </summary>
        private bool _Queued;
        /// <summary>
        /// Nothing here sets it back to false, so every load after the first show-more tap requests
        /// all departures.
        /// </summary>
        private bool _LoadAll; /// If the user clicked more button    

        private enum VisibleView
        {
            /// <summary>
            /// LoadingAndResultView keeps the previous results visible under a reloading indicator.
            /// </summary>
            None, LoadingView, ErrorView, ErrorLogInView, NoResultView, ResultView, LoadingAndResultView
        }

        #endregion


        #region Override Events

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var crude = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled();
            var precise = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled();
            // The location tip is shown only when neither coarse nor precise location is enabled.
            _NoResultViewLocationTipsLabel.IsVisible = !(crude || precise);

            // Reloads when nothing is shown or the result is older than 30 seconds: returning
            // after 45 s reloads, returning after 10 s keeps the list. Passing false lets location
            // pick the stop.
            if (_ResultsBusStop == null || (DateTime.Now - _LatestResultDT).TotalSeconds > 30)
            {
                LoadAsync(false).Forget();
            }
        }


        #endregion


        #region Methods

        /// <summary>
        /// Sets each layout's visibility from the requested view; only the result layout is also
        /// added to or removed from the root's children.
        /// </summary>
        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
            _NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
            _ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView || visibleView == VisibleView.LoadingAndResultView;
            _ReloadingViewLayout.IsVisible = visibleView == VisibleView.LoadingAndResultView;


            // For LoadingAndResultView the result layout stays attached, so the old departures
            // remain under the overlay. ResultView attaches it, and every other view detaches it.
            if (visibleView != VisibleView.LoadingAndResultView)
            {
                if (visibleView == VisibleView.ResultView)
                {
                    _RootViewLayout.Children.Add(_ResultViewLayout);
                    return;
                }
                _RootViewLayout.Children.Remove(_ResultViewLayout);
            }
        }

        private void UpdateTrafficInformationLayout(List<CampusbussDeparture> departures)
        {
            // Gathers traffic notices from all departures and skips null lists; Distinct drops
            // repeats by the notice type's equality. The query is lazy, so the loop and Count each
            // enumerate it.
            var trafficInformationList = departures.Where(x => x.TrafficInformation != null).SelectMany(x => x.TrafficInformation).Distinct();
            _TrafficInformationLayout.Children.Clear();

            foreach (var trafficInformation in trafficInformationList)
            {
                // Each notice becomes a two-column row: the warning icon in an auto-width column
                // and the wrapping summary label filling the rest.
                var layout = new Grid { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center, ColumnSpacing = 8 };
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                layout.Children.Add(new Image { Source = "ic_warning_18dp.png", VerticalOptions = LayoutOptions.StartAndExpand });
                layout.Children.Add(new Label { VerticalOptions = LayoutOptions.FillAndExpand, Text = trafficInformation.Summary, TextColor = EvdevanColors.BlackTextColor, LineBreakMode = LineBreakMode.WordWrap, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) }, 1, 0);
                _TrafficInformationLayout.Children.Add(layout);
            }

            _TrafficInformationLayout.IsVisible = trafficInformationList.Count() > 0;
        }

        /// <summary>
        /// Clearing _ResultsBusStop makes the load show the full loading view. The chosen stop is
        /// stored in the service, and ignoreLocation true keeps location from overriding the user's
        /// choice.
        /// </summary>
        private void DidSelectBusStop(object sender, EventData<CampusbussStop> eventArgs)
        {
            if (eventArgs.Data != null)
            {
                _ResultsBusStop = null;
                ServiceFactory.Instance.CampusbussService.LastSelectedBusStop = eventArgs.Data;
                LoadAsync(true).Forget();
            }
        }

        private async Task RetryAsync()
        {
            await LoadAsync(true);
        }

        /// <summary>
        /// ignoreLocation true skips the nearest-stop lookup and uses the picker's current stop.
        /// </summary>
        private async Task LoadAsync(bool ignoreLocation = false)
        {
            // A call made during a running load only sets _Queued, and the running load starts one
            // more load when it ends.
            if (_IsLoading)
            {
                _Queued = true;
                return;
            }

            try
            {
                _IsLoading = true;

                var campusbussService = ServiceFactory.Instance.CampusbussService;

                if(!IsRefreshing) // The loading-icon is displayed while refreshing, no need to show another indicator.
                {
                    if (_ResultsBusStop == null)
                    {
                        ChangeVisibleView(VisibleView.LoadingView);
                    }
                    else
                    {
                        ChangeVisibleView(VisibleView.LoadingAndResultView);
                    }
                }

                var busStop = _BusStopPickerViewModel.SelectedBusStop;
                var lastBusStop = campusbussService.LastSelectedBusStop;

               
                bool isValidDepartureQuery =
                //Check #1
                campusbussService.LastSelectedBusStopExists /*If old bus stop is selected - reload*/ ||

                //Check #2
                (DateTime.Now - campusbussService.LastSelectedBusStopDT).TotalMinutes > 5 /*If the time is over 5 minute from last update*/;

                // Location is used only if the preference allows it, the caller did not ask to
                // ignore it, and either no stop was stored or one of the two checks above holds.
                if (ServiceFactory.Instance.UserPreferencesService.CampusbussUseLocationInformation() && !ignoreLocation && (lastBusStop == null || isValidDepartureQuery))
                {
                    // The callback sets the found stop on the picker while DidSelectBusStop is
                    // unhooked, so the change from code does not start a second load.
                    busStop = await campusbussService.FindClosestBusStopBasedSelectedBusStopAndOnLocationAsync(_BusStopPickerViewModel, busStopFromLocation =>
                    {
                        _BusStopPickerViewModel.BusStopSelected -= DidSelectBusStop;
                        _BusStopPickerViewModel.SelectedBusStop = busStopFromLocation;
                        _BusStopPickerViewModel.BusStopSelected += DidSelectBusStop;
                    });
                }

                // Failures are caught into one variable and handled after the inner try, so HTTP
                // and other errors share one error path; only non-HTTP errors are logged.
                Exception fault = null;
                try
                {
                    bool loadAll = _LoadAll;

                    var departures = await campusbussService.GetDeparturesAsync(busStop, loadAll);

                    // The list is cleared before the result is checked, so an empty or null
                    // response leaves no old rows.
                    _Departures.Clear();

                    if (departures != null && departures.Count > 0)
                    {
                        departures.ForEach(d => _Departures.Add(new DepartureViewModel(d, false)));

                        if (!loadAll) // If we are not viewing info about all routes / busstops, then we can load all
                        {
                            // A view model with no departure and the flag set becomes the
                            // show-more row that OnDepartureSelected detects through
                            // IsNotShowMoreButton.
                            _Departures.Add(new DepartureViewModel(null, true));
                        }
                     
                        UpdateTrafficInformationLayout(departures);
                        // Removing the list view and inserting it again at index 0 keeps it
                        // exactly once, as the first child of the result layout.
                        _ResultViewLayout.Children.Remove(_ListView);
                        _ResultViewLayout.Children.Insert(0, _ListView);
                        ChangeVisibleView(VisibleView.ResultView);
                        _ResultsBusStop = busStop;
                        _LatestResultDT = DateTime.Now;
                    }
                    else
                    {
                        ChangeVisibleView(VisibleView.NoResultView);
                        _ResultsBusStop = null;
                    }
                }
                catch (HttpClientException httpex)
                {
                    fault = httpex;
                }
                catch (Exception ex)
                {
                    ServiceFactory.Instance.LogService.WLog(ex.Message, ex);
                    fault = ex;
                }


                if (fault != null)
                {
                    _ResultsBusStop = null;
                    var requireLogIn = false;
                    var errorMessage = CampusbussResources.Message_GenericError;
                    // A 401 response leads to the login view. Other HTTP errors take their message
                    // from HandleAppProxyHttpClientException, and all other errors keep the
                    // generic message.
                    if (fault is HttpClientException)
                    {
                        if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
                        {
                            requireLogIn = true;
                        }
                        HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out errorMessage);
                    }
                    HttpUtil.HandleExceptionAfterHttpRequest(fault);

                    if (requireLogIn)
                    {
                        ChangeVisibleView(VisibleView.ErrorLogInView);
                    }
                    else
                    {
                        _ErrorViewLayout.ErrorLabel.Text = errorMessage;
                        ChangeVisibleView(VisibleView.ErrorView);
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception cannot leave later calls stuck in the queued
                // path.
                _IsLoading = false;
            }

            if (_Queued)
            {
                _Queued = false;
                // The queued load runs with ignoreLocation false, so location may choose the stop
                // again.
                await LoadAsync();
            }
        }

        private async Task GoToOstogoSeAsync()
        {
            Device.OpenUri(new Uri("http://www.ostgotatrafiken.se"));
        }

        private async void ShowSettingsPage()
        {
            await Navigation.PushModalAsync(new EvdevanNavPage(new CampusbussSettingsPage(true)));
        }

        private async void ShowInfoPage()
        {
            await Navigation.PushModalAsync(new EvdevanNavPage(new CampusbussInfoPage()));
        }

        private async void OnDepartureSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Tapping a departure opens its route detail. Tapping the show-more row sets _LoadAll
            // and reloads.
            if (e.SelectedItem == null || !(e.SelectedItem is DepartureViewModel))
            {
                return;
            }

            var departure = e.SelectedItem as DepartureViewModel;
            if (departure.IsNotShowMoreButton)
            {
                // -1 is passed as the stop id when the picker has no stop selected.
                var busStopId = _BusStopPickerViewModel.SelectedBusStop != null ? _BusStopPickerViewModel.SelectedBusStop.BusStopId : -1;
                var routeDetailPage = new CampusbussRouteDetailPage(departure.RouteId, busStopId, departure.TrafficInformation);
                await Navigation.PushAsync(routeDetailPage);
            }
            else
            {
                _LoadAll = true;
                await LoadAsync(true);
            }
            // The selection is cleared so the same row fires again when tapped next time.
            _ListView.SelectedItem = null;
        }

        #endregion


        #region Public Properties

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing != value)
                {
                    _isRefreshing = value;
                } 
            }
        }

        Command _refreshCommand;
        public Command RefreshCommand
        {
            // The command is created on first access and then reused.
            get { return _refreshCommand ?? (_refreshCommand = new Command(RefreshAsync)); }
        }

        async void RefreshAsync()
        {
            // While this is true LoadAsync skips its own loading views, because the
            // pull-to-refresh spinner is already showing.
            IsRefreshing = true;

            try
            {
                await LoadAsync(true);
            }
            finally
            {
                // Runs in finally so the spinner stops even when the load throws.
                IsRefreshing = false;
                _ListView.EndRefresh();
            }
        }
        #endregion
    }
}
