/*
 * Shows the bus stops of one route in a pull-to-refresh list and marks the stop whose id was
 * passed in, with any traffic notices above the list. Loading starts each time the page appears,
 * and again on retry or pull-to-refresh, always through LoadAsync. LoadAsync chooses which of the
 * loading, error, login-error or result layouts is shown. The IsRefreshing flag tells LoadAsync
 * whether the list's own refresh spinner is already showing, so it skips the full-page loading
 * view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Campusbuss;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class CampusbussRouteDetailPage : SafeContentPage
    {
        private string _RouteId;
        /// <summary>
        /// Compared with each stop's BusStopId to decide which row is marked as selected.
        /// </summary>
        private int _SelectedBusStopId;
        /// <summary>
        /// Created once and bound as ItemsSource; loads clear and refill it in place rather than
        /// replacing it.
        /// </summary>
        private readonly ObservableCollection<RouteBusStopViewModel> _RouteBusStops;
        private List<CampusbussTrafficInformation> _TrafficInformation;

        public CampusbussRouteDetailPage(string routeId, int selectedBusStopId, List<CampusbussTrafficInformation> trafficInformation)
        {
            InitializeComponent();

            _RouteId = routeId;
            _SelectedBusStopId = selectedBusStopId;

            _TrafficInformation = trafficInformation;

            _RouteBusStops = new ObservableCollection<RouteBusStopViewModel>();

            _ListView.ItemsSource = _RouteBusStops;

            // Selection is cleared at once so rows never stay highlighted. Clearing raises
            // ItemSelected again with null, which the early return ignores.
            _ListView.ItemSelected += (sender, e) => 
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                _ListView.SelectedItem = null;
            };

			_ListView.RefreshCommand = RefreshCommand;
			_ListView.IsPullToRefreshEnabled = true;

			// The binding path is resolved against the list's BindingContext, not against this
			// page's IsRefreshing property.
			_ListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing", BindingMode.OneWay));

            if (Device.OS == TargetPlatform.Android) 
            {
                _ListView.BackgroundColor = Color.White;
            }

            _ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;

            // Traffic notices come only from the constructor argument and are not reloaded by
            // LoadAsync.
            UpdateTrafficInformationLayout(trafficInformation);

            // The result layout is shown right away, with an empty list until the first load
            // finishes.
            ChangeVisibleView(VisibleView.ResultView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The task is not awaited, so appearing is not delayed; errors are handled inside
            // LoadAsync.
            Util.TaskExtensions.Forget(FirstLoadAsync());
        }

        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _ErrorLogInViewLayout.IsVisible = visibleView == VisibleView.ErrorLogInView;
            _ResultViewLayout.IsVisible = visibleView == VisibleView.ResultView;

			// Besides hiding it, the result layout is detached from the root layout and re-added
			// only when results are shown. Contains prevents adding it twice.
			if (visibleView == VisibleView.ResultView)
			{
				if (!_RootViewLayout.Children.Contains(_ResultViewLayout))
				{
					_RootViewLayout.Children.Add(_ResultViewLayout);
				}
			}
			else {
				_RootViewLayout.Children.Remove(_ResultViewLayout);
			}
        }

        private void UpdateTrafficInformationLayout(List<CampusbussTrafficInformation> trafficInformation)
        {
            _TrafficInformationLayout.Children.Clear();

            if (trafficInformation != null)
            {
                foreach (var trafficInformationItem in trafficInformation)
                {
                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        ColumnSpacing = 8
                    };
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    grid.Children.Add(new Image
                    {
                        Source = "ic_warning_18dp.png",
                        VerticalOptions = LayoutOptions.StartAndExpand
                    });

                    grid.Children.Add(new Label
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Text = trafficInformationItem.Summary,
                        TextColor = EvdevanColors.BlackTextColor,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    }, 1, 0);

                    _TrafficInformationLayout.Children.Add(grid);
                }
            }
            
            // The section is hidden when the list is null or empty; for example, two notices
            // produce two rows and a visible section.
            _TrafficInformationLayout.IsVisible = trafficInformation != null && trafficInformation.Count() > 0;
        }

        private async Task FirstLoadAsync()
        {
            // Android shows the loading view and waits 300 ms before loading; other platforms go
            // straight to LoadAsync.
            if (Device.OS == TargetPlatform.Android)
            {
                ChangeVisibleView(VisibleView.LoadingView);
                await Task.Delay(300);
            }
            await LoadAsync();
        }

        private async Task RetryAsync()
        {
            await LoadAsync();
        }

        private async Task LoadAsync()
        {
            if (!IsRefreshing) {
                ChangeVisibleView(VisibleView.LoadingView);
            }

            Exception fault = null;
            try
            {
                var routeInformation = await ServiceFactory.Instance.CampusbussService.GetRouteInformationAsync(_RouteId);

                // The list is cleared only after the request succeeds, so a failed request leaves
                // the previous stops in the list.
                _RouteBusStops.Clear();

                if (routeInformation != null && routeInformation.BusStops != null && routeInformation.BusStops.Count > 0)
                {
                    routeInformation.BusStops.ForEach(item =>
                    {
                        _RouteBusStops.Add(new RouteBusStopViewModel(item, item.BusStopId == _SelectedBusStopId));
                    });
                    ChangeVisibleView(VisibleView.ResultView);
                }
                else
                {
                    // NoResultView matches none of the four layout flags in ChangeVisibleView, so
                    // every layout is hidden and the result layout is detached.
                    ChangeVisibleView(VisibleView.NoResultView);
                }
            }
            catch (HttpClientException hce)
            {
                fault = hce;
            }
            catch (Exception e)
            {
                ServiceFactory.Instance.LogService.WLog(e.Message, e, LogTag.GENERAL);
                fault = e;
            }

            if (fault != null)
            {
                var logIn = false;
                string errorMessage = CampusbussResources.Message_GenericError;
                // A 401 leads to the login error view. Any other HTTP failure gets its message
                // from the out parameter of HandleAppProxyHttpClientException, which replaces the
                // generic message.
                if (fault is HttpClientException)
                {
                    if ((fault as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized)
                    {
                        logIn = true;
                    }

                    HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out errorMessage);
                }

                // Every fault passes through here at warning severity, whether or not it was an
                // HTTP error.
                HttpUtil.HandleExceptionAfterHttpRequest(fault, Util.Severity.Warning);

				if (logIn)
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

		#region IsRefreshing

		bool _isRefreshing;
		public bool IsRefreshing
		{
			get
			{
				return _isRefreshing;
			}
			set
			{
				// The setter only stores the value and raises no change notification.
				if (_isRefreshing != value)
				{
					_isRefreshing = value;
				}
			}
		}
		#endregion

		#region Refresh

		Command _refreshCommand;
		public Command RefreshCommand
		{
			get
			{
				// The command is created on first access and reused, so the constructor's
				// assignment and later reads share one instance.
				return _refreshCommand ?? (_refreshCommand = new Command(RefreshAsync));
			}
		}

		/// <summary>
		/// IsRefreshing is set before loading so LoadAsync keeps the list visible under the spinner
		/// instead of switching to the loading view.
		/// </summary>
		private async void RefreshAsync()
		{
			IsRefreshing = true;
			try
			{
				using (var waitUtil = WaitUtil.Init())
                {
                    await LoadAsync();

                    // Pads the refresh so it lasts about a second in total when the load returns
                    // faster.
                    await waitUtil.IfNeededWaitUntil(1000);
                }
			}
			finally
			{
				// The finally block stops the spinner and resets the flag even when loading
				// throws.
				IsRefreshing = false;
				_ListView.EndRefresh();            
			}
		}
		#endregion

		private enum VisibleView
        {
            None,
            LoadingView,
            ErrorView,
            ErrorLogInView,
            NoResultView,
            ResultView
        }
    }
}
