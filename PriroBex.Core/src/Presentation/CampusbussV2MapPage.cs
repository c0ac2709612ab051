/*
 * Shows a live campus-bus map whose markers refresh about every two seconds. When the map is
 * ready, one polling loop loads the config once, which gives the bus stop markers and the
 * timetable header texts, and then repeatedly fetches live buses, replaces the main layer's buses
 * and redraws. Disposing the map sets _StopPolling, and _PollGeneration makes an older loop exit
 * once a newer one has started. The toolbar items and taps on stop markers open modal pages, and
 * _modalPageShowing lets only one of them be open at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using PriroBex.Maps.ViewModel;
using Evdevan.Maps.Model.Geom;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace PriroBex.Core.Presentation
{
    public class CampusbussV2MapPage : MapPage<LMPoint>
    {
        private ToolbarItem _InfoToolbarItem;
        private ToolbarItem _TimeTableToolbarItem;

        /// <summary>
        /// Set before each modal push and cleared by that page's Disappearing handler, so repeated
        /// taps while a modal is open do nothing.
        /// </summary>
        private bool _modalPageShowing;

        /// <summary>
        /// Set only after both the config and the user preference allow the page, so a refusal
        /// leaves it false and the checks run again on the next appearance.
        /// </summary>
        private bool _newCampusbussPageShownOnce;

        private bool _StopPolling; //true when polling should stop

        private bool _TimerLaunched; //true when tasks are launched

        /// <summary>
        /// Each loop captures the value it sets. Dispose followed by a new map-ready resets
        /// _StopPolling to false, so without this check the older loop would keep polling alongside
        /// the new one.
        /// </summary>
        private int _PollGeneration; //identifies the most recently launched polling loop

        private CampusbussV2Config _campusbussV2Config;

        /// <summary>
        /// Stays empty until LoadConfigAsync succeeds, so a timetable opened earlier gets no header
        /// texts.
        /// </summary>
        private string[] _TimeTableHeaderTexts = new string[0];

        public CampusbussV2MapPage()
            : base(BuildLiveBusMapPage)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Both calls are fire-and-forget and run concurrently, and each fetches the config on
            // its own.
            Util.TaskExtensions.Forget(ShowNewCampusbussPageIfNeededAsync());

            Util.TaskExtensions.Forget(ShowDisclaimerIfNeededAsync());
        }

        private static MapBase<LMPoint> BuildLiveBusMapPage(MapSpan mapSpan)
        {
            return new LiveBusMap(mapSpan)
            {
                MapType = MapType.Street,
                HeightRequest = 100,
                WidthRequest = 100,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
        }

        protected override void BuildToolbar()
        {
            _InfoToolbarItem = new ToolbarItem(PriroBexResources.Label_Info, "ic_info_outline_white.png",
                async () => { await ShowInfoPageAsync(); },
                ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(_InfoToolbarItem);

            _TimeTableToolbarItem = new ToolbarItem(PriroBexResources.Label_Info, "ic_calendar_today_outline_white.png",
                async () => { await ShowTimetablePageAsync(); },
                ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(_TimeTableToolbarItem);

            base.BuildToolbar();
        }

        public async Task ShowNewCampusbussPageIfNeededAsync()
        {
            if (_newCampusbussPageShownOnce)
            {
                return;
            }

            var campusbussV2Config = await ServiceFactory.Instance.ConfigService.GetCampusbussV2ConfigAsync();

            if (!campusbussV2Config.ShowNewCampusbussInfo)
            {
                return;
            }

            if (!ServiceFactory.Instance.UserPreferencesService.ShowNewCampusbussInfoPage())
                
            {
                return;
            }

            _newCampusbussPageShownOnce = true;

            await ShowNewCampusbussPageAsync();
        }

        public async Task ShowNewCampusbussPageAsync()
        {
            if (!_modalPageShowing)
            {
                _modalPageShowing = true;

                var campusbussV2NewInfoPage = new CampusbussV2NewInfoPage();

                campusbussV2NewInfoPage.Disappearing += (sender, args) => { _modalPageShowing = false; };

                await Navigation.PushModalAsync(new EvdevanNavPage(campusbussV2NewInfoPage));
            }
        }

        public async Task ShowDisclaimerIfNeededAsync()
        {
            var campusbussV2Config = await ServiceFactory.Instance.ConfigService.GetCampusbussV2ConfigAsync();

            // Lines are joined with newlines. A null or empty list passes null to ShowDisclaimer.
            var configuration = LocUtil.LocaleStrings(campusbussV2Config.CampusbussInfoMessagesSv,
                campusbussV2Config.CampusbussInfoMessagesEn);

            var disclaimerString = configuration != null && configuration.Any()
                ? string.Join("\n", configuration)
                : null;

            ShowDisclaimer(disclaimerString);
        }

        public async Task ShowInfoPageAsync()
        {
            if (!_modalPageShowing)
            {
                _modalPageShowing = true;

                var page = new CampusbussInfoPage();

                page.Disappearing += (sender, args) => { _modalPageShowing = false; };

                await Navigation.PushModalAsync(new EvdevanNavPage(page));
            }
        }

        public async Task ShowTimetablePageAsync()
        {
            if (!_modalPageShowing)
            {
                _modalPageShowing = true;

                var campusbussTimetablePage = new CampusbussV2TimetablePage(_TimeTableHeaderTexts);

                campusbussTimetablePage.Disappearing += (sender, args) => { _modalPageShowing = false; };

                await Navigation.PushModalAsync(new EvdevanNavPage(campusbussTimetablePage));
            }
        }

        /// <summary>
        /// _TimerLaunched keeps repeated map-ready events from starting a second loop until
        /// OnMapDispose clears it.
        /// </summary>
        protected override async void OnMapReadyAsync(object sender, EventArgs eventArgs)
        {
            if (_TimerLaunched)
            {
                return;
            }

            _TimerLaunched = true;

            Util.TaskExtensions.Forget(LaunchTimerAsync());
        }

        protected override void OnMapDispose(object sender, EventArgs eventArgs)
        {
            //stop executing the loop inside LaunchTimerAsync
            _StopPolling = true;
            // Clearing this lets a later map-ready start a fresh loop.
            _TimerLaunched = false;
        }

        private async Task LaunchTimerAsync()
        {
            var generation = ++_PollGeneration;
            // A new loop undoes any earlier stop request, so older loops must rely on the
            // generation check to exit.
            _StopPolling = false;

            //initial load of configuration
            await LoadConfigAsync();

            //enter the repeating (while) task
            do
            {
                //take time that loading the points took
                var sw = System.Diagnostics.Stopwatch.StartNew();

                //load the points
                await LoadPointsAsync();

                //stop the stopwatch
                sw.Stop();

                //wait so that each round takes at least 2s
                await Task.Delay((int)Math.Max(1, 2000 - sw.ElapsedMilliseconds));
            }
            while (!_StopPolling && generation == _PollGeneration); //repeat until polling is stopped or a newer loop has started
        }

        private async Task LoadConfigAsync()
        {
            try
            {
                // On failure, the previous stops and header texts stay as they were and polling
                // still proceeds.
                _campusbussV2Config = await ServiceFactory.Instance.ConfigService.GetCampusbussV2ConfigAsync();
            }
            catch (Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog($"Failed to fetch config: {ex.Message}", ex, LogTag.GENERAL);
                return;
            }

            // A null config or null BusStops yields null here, which becomes an empty list, so the
            // map's stops are cleared.
            var busStops = _campusbussV2Config?.BusStops?.Select(bs => new LMPointViewModel
            {
                Id = bs.BusStopId.ToString(), //used internally
                FullName = bs.BusStopName, //the name displayed to the user when tapping the marker
                Title = bs.BusStopName,
                Icon = LMPointIcon.Default,
                Layers = new List<string> { LiveBusMap.MainLayerId }, //the layer that the bus stops should be located in
                ZoomLevel = 10, //0 = world, 20=building, 10=general street level
                Latitude = bs.BusStopLocationLat,
                Longitude = bs.BusStopLocationLon,
            });

            busStops = busStops ?? new List<LMPointViewModel>();

            // A "|" in a header text becomes a line break, so "A|B" shows as two lines. When
            // LocaleStrings returns null, the three built-in disclaimer messages are used instead.
            _TimeTableHeaderTexts = LocUtil.LocaleStrings(_campusbussV2Config?.TimeTableHeaderTextsSv,
                                    _campusbussV2Config?.TimeTableHeaderTextsEn)?
                                    .Select(s => s.Replace("|", "\n"))
                                    .ToArray() ??
                                new[]
                                {
                                    CampusbussResources.Message_TimeTableDisclaimer1,
                                    CampusbussResources.Message_TimeTableDisclaimer2,
                                    CampusbussResources.Message_TimeTableDisclaimer3,
                                };

            //update the bus stops
            LiveBusMap.MainLayer.BusStops.Clear();
            // Clear then AddRange replaces the stops wholesale, so no duplicates build up across
            // config loads.
            LiveBusMap.MainLayer.BusStops.AddRange(busStops);
            LiveBusMap.Redraw();
        }

        /// <summary>
        /// The cast relies on _Map being the LiveBusMap built by BuildLiveBusMapPage.
        /// </summary>
        private LiveBusMap LiveBusMap => (LiveBusMap)_Map;

        private async Task LoadPointsAsync()
        {
            List<LiveBus> response;
            try
            {
                // A failed fetch is logged and this round is skipped. The last drawn buses stay,
                // and the loop waits and tries again.
                response = await ServiceFactory.Instance.CampusbussV2Service.GetLiveBusesAsync();
            }
            catch (Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog($"Failed to fetch live buses: {ex.Message}", ex, LogTag.GENERAL);
                return;
            }

            //if the timer have been shut down while waiting for a response
            if (_StopPolling)
            {
                // A dispose during the await must not update a torn-down map.
                return;
            }

            // Timed-out buses are dropped, so IsTimedOut is false on every view model built here,
            // while IsTimingOut passes through. The query is lazy and runs during AddRange, after
            // the Clear.
            var liveBuses = response.Where(b => !b.IsTimedOut).Select(b => new LMLiveBusViewModel
            {
                Latitude = b.Location.Latitude,
                Longitude = b.Location.Longitude,
                BusId = b.BusId,
                Direction = b.GoingTo,
                IsTimingOut = b.IsTimingOut,
                IsTimedOut = b.IsTimedOut,
            });

            //update the positions of the busses
            LiveBusMap.MainLayer.Buses.Clear();
            // The whole bus set is replaced each round rather than moving existing markers.
            LiveBusMap.MainLayer.Buses.AddRange(liveBuses);
            LiveBusMap.Redraw();
        }

        protected override async void OnPointInfoButtonTapped(object sender, EventData<LMPoint> eventArgs)
        {
            // Only bus stop markers, which are LMPointViewModel instances, open the timetable.
            // Other point types are ignored.
            if (eventArgs.Data is LMPointViewModel)
            {
                await ShowTimetablePageAsync();
            }
        }
    }
}
