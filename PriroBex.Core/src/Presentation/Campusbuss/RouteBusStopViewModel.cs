/*
 * Formats one stop along a bus route for a list row: stop name, estimated clock time, graying for
 * passed stops, and a highlight background for the selected stop. Color and time text read the
 * current time from the settings service on each call. A null stop yields empty text and the
 * default color.
 */
using System.Globalization;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.Campusbuss
{
    public class RouteBusStopViewModel
    {
        private bool _Selected;
        private readonly RouteCampusbussStop _RouteBusStop;
        
        public RouteBusStopViewModel(RouteCampusbussStop routeBusStop, bool selected)
        {
            _RouteBusStop = routeBusStop;
            _Selected = selected;
        }

        public string BusStopName
        {
            get
            {
                if (_RouteBusStop == null)
                {
                    return "";
                }

                return _RouteBusStop.BusStopName;
            }
        }

        public Color FontColor
        {
            get
            {
                if (_RouteBusStop != null)
                {
                    if (_RouteBusStop.HasGone)
                    {
                        return EvdevanColors.GrayedTextColor;
                    }

                    var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                    if (_RouteBusStop.EstimatedDateTime.HasValue)
                    {
                        // A stop counts as passed, and is grayed, when its estimated time plus one
                        // minute is before now.
                        if (_RouteBusStop.EstimatedDateTime.Value.AddMinutes(1) < now)
                        {
                            return EvdevanColors.GrayedTextColor;
                        }
                    }
                }

                return new Xamarin.Forms.Label().TextColor;
            }
        }

        public string TimeInfo
        {
            get
            {
                // With no estimated time the text is empty; there is no fallback text and no
                // minute countdown here.
                if (_RouteBusStop == null || !_RouteBusStop.EstimatedDateTime.HasValue)
                {
                    return "";
                }

                var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                var departureTimeText = _RouteBusStop.EstimatedDateTime.Value.ToString(@"HH\:mm", CultureInfo.InvariantCulture);
                // Passed stops get the departed format around the time; other stops show just
                // HH:mm.
                if (_RouteBusStop.HasGone)
                {
                    return string.Format(CampusbussResources.TimeFormat_BusDepartedOnFormat, departureTimeText);
                }


                return departureTimeText;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                // Unselected rows are transparent; the selected row is tinted with the primary
                // blue at 20% of its alpha.
                if (!_Selected)
                {
                    return Color.Transparent;
                }
                return EvdevanColors.EVDEVAN_PRIMARY_BLUE.MultiplyAlpha(0.2);
            }
        }
    }
}
