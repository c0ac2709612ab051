/*
 * Shows the nearest schedule events as a list, switching among loading, error, empty and list
 * layouts. Each time the page appears, and when the try-again button is pressed, LoadAsync fetches
 * the schedule and narrows it to the earliest window of days that has events. It then adds one
 * ScheduleEventView per event. On a failure, HttpUtil supplies the message shown in the error
 * layout. ScheduleEventViewModel wraps one event and formats its time range with a suffix relative
 * to the settings service's current time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public partial class SchemaEventsListPage : DetailPageBase
    {
        public SchemaEventsListPage() : base(true)
        {
            InitializeComponent();

            var tryAgainButton = new Button() { Text = PriroBexResources.Action_TryAgain, HorizontalOptions = LayoutOptions.Center, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) };
            // The button is disabled while its load runs, so repeated taps cannot start
            // overlapping loads from it.
            tryAgainButton.Clicked += async (sender, e) =>
            {
                tryAgainButton.IsEnabled = false;
                await LoadAsync();
                tryAgainButton.IsEnabled = true;
            };
            _ErrorViewTryAgainButtonLayout.Children.Add(tryAgainButton);
            // The loading layout stays visible until the first LoadAsync call, started from
            // OnAppearing, switches it.
            this.ChangeVisibleView(VisibleView.LoadingView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load is started without being awaited, and the schedule is fetched again on
            // every appearance.
            LoadAsync().Forget();
        }

        private enum VisibleView
        {
            None,
            LoadingView,
            NoResultsView,
            ErrorView,
            ListView
        };
        /// <summary>
        /// At most one of the four layouts is visible at a time; VisibleView.None hides all of
        /// them.
        /// </summary>
        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = (visibleView == VisibleView.LoadingView);
            _ErrorViewLayout.IsVisible = (visibleView == VisibleView.ErrorView);
            _ListViewLayout.IsVisible = (visibleView == VisibleView.ListView);
            _NoResultsLayout.IsVisible = (visibleView == VisibleView.NoResultsView);
        }
                
        private async Task LoadAsync()
        {
            this.ChangeVisibleView(VisibleView.LoadingView);
            Exception fault = null;
            try
            {
                var scheduleEvents = await ServiceFactory.Instance.ScheduleService.GetScheduleAsync();

                if (scheduleEvents != null && scheduleEvents.Count > 0)
                {
                    // Only show the closest events, e.g. today, tomorrow, in two days.
                    var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                    var filteredEvents = new List<SchemaCalEvent>();
                    // The window widens one day at a time, starting at two, until some event falls
                    // inside it. Events before today always match because their day difference is
                    // negative. Example: today is Monday and the earliest events are on Thursday,
                    // so i=2 finds nothing and i=3 keeps everything up to Thursday. Events without
                    // a start are dropped. If no event has a start, the loop never runs and the
                    // list ends up empty.
                    for (int i = 2; filteredEvents.Count == 0 && scheduleEvents.Any(x => x.Start.HasValue); i++)
                    {
                        filteredEvents = scheduleEvents.Where(x => x.Start.HasValue && (x.Start.Value.Date - now.Date).TotalDays <= i).ToList();
                    }
                    scheduleEvents = filteredEvents;
                }

                // Old rows are cleared only on the success path; after a fault they remain but are
                // hidden behind the error layout.
                _RootListViewLayout.Children.Clear();
                if (scheduleEvents != null && scheduleEvents.Count > 0)
                {
                    foreach (var scheduleEvent in scheduleEvents)
                    {
                        _RootListViewLayout.Children.Add(new ScheduleEventView(scheduleEvent));
                    }
                    this.ChangeVisibleView(VisibleView.ListView);
                }
                else
                {                    
                    this.ChangeVisibleView(VisibleView.NoResultsView);
                }
            }
            catch (HttpClientException ex)
            {
                fault = ex;
            }
            catch (Exception ex)
            {
                fault = ex;
            }
            // Both catch blocks only record the exception, so error handling runs once, outside
            // the try.
            if (fault != null)
            {
                // This is the default message; for HTTP client faults
                // HandleAppProxyHttpClientException may replace it through the out parameter.
                // HandleExceptionAfterHttpRequest runs for every fault.
                var errorMessage = SchemaResources.Error_WhileFetchingScheduleData;
                if (fault is HttpClientException)
                {
                    HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException, out errorMessage);
                }
                HttpUtil.HandleExceptionAfterHttpRequest(fault);

                _ErrorViewLayoutErrorLabel.Text = errorMessage;
                this.ChangeVisibleView(VisibleView.ErrorView);
            }
        }
    }

    /// <summary>
    /// Read-only display wrapper around one calendar event; Time is recomputed from the current
    /// time on every read.
    /// </summary>
    public class ScheduleEventViewModel
    {
        private SchemaCalEvent _CalEvent;

        internal ScheduleEventViewModel(SchemaCalEvent calEvent)
        {
            _CalEvent = calEvent;
        }

        public string Time
        {
            get
            {
                var start = _CalEvent.Start;
                var end = _CalEvent.End;
                var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;

                var diffString = "";
                if (start.HasValue && end.HasValue)
                {
                    var startDate = start.Value;
                    var endDate = end.Value;

                    // diff is positive before the start, and diffTo is non-negative until the end;
                    // together they choose the suffix below.
                    var diff = startDate - now;
                    var diffTo = endDate - now;

                    // The event hasn't started yet.
                    if (diff.TotalMinutes > 0)
                    {
                        // Event is today. Show how many minutes it is for start.
                        if (startDate.Date == now.Date)
                        {
                            // It's max 90 minutes until the event.
                            if (diff.TotalMinutes <= 90)
                            {
                                // Minutes are rounded up, so 29.5 minutes remaining shows as 30.
                                diffString = $" {string.Format(SchemaResources.Label_ScheduleEventTimeDiffMinutesFormat, (int)Math.Ceiling(diff.TotalMinutes))}";
                            }
                            else
                            {
                                // Example: at 10:00 with a start of 12:05, that is 125 minutes,
                                // shown as 2 hours and 5 minutes.
                                diffString = $" {string.Format(SchemaResources.Label_ScheduleEventTimeDiffHoursMinutesFormat, (int)Math.Ceiling(diff.TotalMinutes) / 60, (int)Math.Ceiling(diff.TotalMinutes) % 60)}";
                            }
                        }
                        // Event is tomorrow. Show that instead of date;
                        else if ((startDate.Date - now.Date).TotalDays <= 1)
                        {
                            diffString = $" {SchemaResources.Label_ScheduleEventTimeDiffTomorrow}";
                        }
                        else
                        {
                            // Starts two or more days ahead get the invariant yyyy-MM-dd date in
                            // parentheses.
                            diffString = $" ({startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)})";
                        }
                    }
                    // Event is ongoing.
                    else if (diffTo.TotalMinutes >= 0)
                    {
                        diffString = $" {SchemaResources.Label_ScheduleEventTimeDiffOngoing}";
                    }
                }

                // If start or end is missing, or the event has already ended, the suffix stays
                // empty and only the event's own time strings are shown.
                return $"{_CalEvent.StartTime} - {_CalEvent.EndTime}{diffString}";
            }
        }
        public string Location
        {
            get
            {
                return _CalEvent.Location;
            }
        }
        public string TimeAndLocation
        {
            get
            {
                // Time and Location are joined by four spaces; a null Location leaves the trailing
                // spaces.
                return $"{Time}    {Location}";
            }
        }
        public string Summary
        {
            get
            {
                return _CalEvent.Summary;
            }
        }
        public string Description
        {
            get
            {
                return _CalEvent.Description;
            }
        }
    }
}
