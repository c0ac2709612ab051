/*
 * Turns one campus bus departure into display values for a list row: route, stop, direction, a
 * time text, and styling that grays out and dims departures that are gone or more than a minute
 * past. The time text and styling getters read the current time from
 * ServiceFactory.Instance.SettingsService on each call, so values change as time passes without
 * rebuilding the view model. A null departure is allowed, and every getter then returns null, an
 * empty string, false or the default styling. The constructor flag only drives the show-more
 * button bindings.
 */
using PriroBex.Core.Model;
using System.Collections.Generic;
using System.Globalization;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.Campusbuss
{
    public class DepartureViewModel
    {
        private readonly CampusbussDeparture _Departure;
        private readonly bool _IsShowMore;
        /// <summary>
        /// isShowMore defaults to false and is read back only through IsShowMoreButton and its
        /// inverse.
        /// </summary>
        public DepartureViewModel(CampusbussDeparture departure, bool isShowMore=false)
        {
            _Departure = departure;
            _IsShowMore = isShowMore;
        }

        public string RouteId
        {
            get
            {
                if (_Departure == null)
                {
                    return null;
                }

                return _Departure.RouteId;
            }
        }

        public bool HasGone
        {
            get { return _Departure != null && _Departure.HasGone; }
        }

        public string TimeInfo
        {
            get
            {
                if (_Departure == null)
                {
                    return "";
                }

                // Without an estimated time, the departure's own TimeUntilDepOrArr text is
                // returned unchanged and no countdown is computed.
                if (!_Departure.EstimatedDateTime.HasValue)
                {
                    return _Departure.TimeUntilDepOrArr;
                }

                var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                var timeUntil = _Departure.EstimatedDateTime.Value - now;
                // Adding 0.5 before the later int cast rounds to the nearest minute: 4 min 40 s is
                // 4.67 + 0.5 = 5.17, shown as 5.
                var minutesUntil = timeUntil.TotalMinutes + 0.5;
                // The escaped colon in HH\:mm with invariant culture gives a 24-hour clock with a
                // literal colon, such as 17:05.
                var departureTimeText = _Departure.EstimatedDateTime.Value.ToString(@"HH\:mm", CultureInfo.InvariantCulture);

                // HasGone is checked first, so a departed bus shows the departed text whatever the
                // minute count is.
                if (_Departure.HasGone)
                {
                    return string.Format(CampusbussResources.TimeFormat_BusDepartedOnFormat, departureTimeText);
                }
                // A value below 1 means under half a minute remains, and this also covers
                // estimated times already past that are not flagged as gone.
                if (minutesUntil < 1)
                {
                    return string.Format(CampusbussResources.TimeFormat_BusIsLeavingNowFormat, departureTimeText);
                }
                // Below 21 means under 20.5 real minutes, so the countdown shows 1 to 20 minutes;
                // later departures show only the clock time.
                if (minutesUntil < 21)
                {
                    return string.Format(CampusbussResources.TimeFormat_BusIsLeavingInMinFormat, (int)minutesUntil, departureTimeText);
                }

                return departureTimeText;
            }
        }

        public string From
        {
            get
            {
                if (_Departure == null)
                {
                    return "";
                }

                return _Departure.BusStopName;
            }
        }

        public string Direction
        {
            get
            {
                if (_Departure == null)
                {
                    return "";
                }

                return _Departure.LastStopOrDirection;
            }
        }

        /// <summary>
        /// The text is grayed when the departure is gone, or when its estimated time plus one
        /// minute is before now; an estimate of 10:00 grays after 10:01.
        /// </summary>
        public Color FontColor
        {
            get
            {
                if (_Departure != null)
                {
                    if (_Departure.HasGone)
                    {
                        return EvdevanColors.GrayedTextColor;
                    }

                    var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                    if (_Departure.EstimatedDateTime.HasValue)
                    {
                        if (_Departure.EstimatedDateTime.Value.AddMinutes(1) < now)
                        {
                            return EvdevanColors.GrayedTextColor;
                        }
                    }
                }

                // A new Label's TextColor supplies the platform's default label text color for
                // departures that are still current.
                return new Xamarin.Forms.Label().TextColor;
            }
        }

        /// <summary>
        /// Opacity uses the same test as FontColor, dimming gone or overdue departures to 0.4.
        /// </summary>
        public double Opacity
        {
            get
            {
                if (_Departure != null)
                {
                    if (_Departure.HasGone)
                    {
                        return 0.4;
                    }

                    var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
                    if (_Departure.EstimatedDateTime.HasValue)
                    {
                        if (_Departure.EstimatedDateTime.Value.AddMinutes(1) < now)
                        {
                            return 0.4;
                        }
                    }
                }

                return 1.0;
            }
        }

        public double LabelFontSize
        {
            get
            {
                // The Medium named size is used unless UserPrefScaleHelper reports a positive
                // scale, which switches to the smaller Small size.
                if (!UserPrefScaleHelper.HasPositiveScale)
                {
                    return Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                }
                return Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        public bool CanShowMoreInfo { get { return _Departure != null; } }

        public List<CampusbussTrafficInformation> TrafficInformation
        {
            get
            {
                if (_Departure == null)
                {
                    return null;
                }

                return _Departure.TrafficInformation;
            }
        }
        /// <summary>
        /// Exposes the inverse of the constructor flag so a view can bind visibility to either
        /// state without a converter.
        /// </summary>
        public bool IsNotShowMoreButton { get {return !IsShowMoreButton; } }
        public bool IsShowMoreButton { get { return _IsShowMore; } }
    }
}
