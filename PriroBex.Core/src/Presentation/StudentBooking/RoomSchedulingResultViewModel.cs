/*
 * View models behind a study-room result list: each StudentRoomViewModel holds display text for
 * one room plus its StudentRoomAvailabilityViewModel time slots, and works out labels, font sizes
 * and colours from those values on every read. The booking span is never stored. BookingStart,
 * BookingEnd and BookingLabel recompute it from whichever slots have Selected set. A slot raises
 * change notifications for its own Selected and BackgroundColor, but the room raises BookingLabel
 * only when FireBookingLabelPropertyChangedEvent is called, so code that toggles slots must call
 * it afterwards. Instances of certain subclasses reuse the room class to show a load-more button
 * instead of a room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PriroBex.Core.Model;
using Xamarin.Forms;
using System.ComponentModel;
using System.Globalization;

namespace PriroBex.Core.Presentation.StudentBooking
{
    public class StudentRoomViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Fetched { get; set; }

        public string ExtId { get; set; }

        public string Name { get; set; }

        public string NameSizeLabel { get; set; }

        public string LocationLabel { get; set; }

        public string Size { get; set; }

        /// <summary>
        /// Size is text. Blank or non-integer text gives an empty label, and zero or a negative
        /// number gives the missing-size label. Text such as "12" is parsed and put into the size
        /// format as 12.
        /// </summary>
        public string SizeLabel
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Size))
                {
                    return "";
                }

                int size;
                if (!int.TryParse(Size, NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
                {
                    return "";
                }

                if (size <= 0)
                {
                    return RoomBookingResources.Label_RoomSizeMissing;
                }

                return string.Format(RoomBookingResources.Label_RoomSizeFormat, size.ToString(CultureInfo.InvariantCulture));
            }
        }

        public string ShortAvailabilityLabel { get; set; }

        /// <summary>
        /// A null label counts as length 0. Labels of up to 12 characters use the medium named
        /// size, and labels of 13 or more use small.
        /// </summary>
        public double ShortAvailabilityLabelFontSize
        {
            get
            {
                if ((ShortAvailabilityLabel?.Length ?? 0) <= 12)
                {
                    return Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                }
                else
                {
                    return Device.GetNamedSize(NamedSize.Small, typeof(Label));
                }
            }
        }

        public bool DoesNotMatchQuery { get; set; }

        public Color TextColor
        {
            get
            {
                if (DoesNotMatchQuery)
                {
                    return EvdevanColors.GrayedTextColor;
                }
                else
                {
                    return EvdevanColors.DefaultTextColor;
                }
            }
        }

        public string Comment { get; set; }

        static readonly Regex SimpleUrlRegex = new Regex(@"(?:http:|https:)//[^\s]+[\w]");

        public bool HasMapUrl
        {
            get { return !string.IsNullOrEmpty(MapUrl) && SimpleUrlRegex.IsMatch(MapUrl); }
        }

        public string MapUrl { get; set; }

        /// <summary>
        /// When this list is null, BookingStart and BookingEnd both return null.
        /// </summary>
        public List<StudentRoomAvailabilityViewModel> Availabilities { get; set; }

        /// <summary>
        /// Will be null if nothing has been chosen
        /// </summary>
        public DateTime? BookingStart
        {
            // Gives the earliest Start among the selected slots, or null when the list is null or
            // nothing is selected.
            get
            {
                return Availabilities?.Where(a => a.Selected).OrderBy(a => a.Start).FirstOrDefault()?.Start;
            }
        }

        /// <summary>
        /// Will be null if nothing has been chosen
        /// </summary>
        public DateTime? BookingEnd
        {
            // Gives the End of the selected slot with the latest Start, so the span also covers
            // any unselected slots lying between two selected ones.
            get
            {
                return Availabilities?.Where(a => a.Selected).OrderBy(a => a.Start).LastOrDefault()?.End;
            }
        }

        public string BookingLabel
        {
            get
            {
                // Both ends come from the same selection, so they are either both set or both
                // null. With a selection, the text combines the book or rebook action with the
                // span's start hour and end time. Without one, only the book action is shown.
                var start = BookingStart;
                var end = BookingEnd;
                if (start != null && end != null)
                {
                    return string.Format("{0} {1:HH}:15-{2:HH:mm}",
                        IsEditExistingBooking ? PriroBexResources.Action_Rebook : PriroBexResources.Action_Book, start.Value, end.Value);
                }
                else
                {
                    return PriroBexResources.Action_Book;
                }
            }
        }

        public bool HasComment
        {
            get { return !string.IsNullOrEmpty(Comment); }
        }

        public bool CanShowMoreInfo
        {
            get { return !IsShowMoreButton; }
            set { }
        }

        public bool IsNotShowMoreButton
        {
            get { return !IsShowMoreButton; }
        }

        /// <summary>
        /// This is true only for StudentRoomViewModelInternSpecial instances, and the
        /// CanShowMoreInfo and IsNotShowMoreButton getters return its negation.
        /// </summary>
        public bool IsShowMoreButton
        {
            get { return this is StudentRoomViewModelInternSpecial; }
        }

        /// <summary>
        /// StudentRoomViewModelLoadMoreFailed is checked before StudentRoomViewModelLoadingMore,
        /// and any other instance gets the plain load-more text.
        /// </summary>
        public string ShowMoreButtonText
        {
            get
            {
                if (this is StudentRoomViewModelLoadMoreFailed)
                {
                    return PriroBexResources.Action_LoadMoreResultsFailed;
                }
                else if (this is StudentRoomViewModelLoadingMore)
                {
                    return PriroBexResources.Label_LoadMoreResultsIsLoading;
                }
                else
                {
                    return PriroBexResources.Action_LoadMoreResults;
                }
            }
        }

        public bool IsEditExistingBooking { get; set; }

        /// <summary>
        /// This is the only place BookingLabel is announced, because selection changes are raised
        /// on the slot and not on the room.
        /// </summary>
        public void FireBookingLabelPropertyChangedEvent()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BookingLabel"));
        }
    }


    /// <summary>
    /// One time slot of a room. The room's booking span and label are worked out from which of its
    /// slots have Selected set.
    /// </summary>
    public class StudentRoomAvailabilityViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public StudentRoomAvailabilityViewModel Previous { get; set; }
        public StudentRoomAvailabilityViewModel Next { get; set; }

        public bool Available { get; set; }
        public bool DoesMatchQuery { get; set; }
        public bool BookedByMe { get; set; }
        public bool Editable { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// Unavailable slots that are not editable ignore Selected: they are green when BookedByMe
        /// and red otherwise. Available slots and editable unavailable slots are blue when selected
        /// and gray when not.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                if (!Available)
                {
                    if (Editable)
                    {
                        return Selected ? EvdevanColors.EVDEVAN_PRIMARY_BLUE : EvdevanColors.EVDEVAN_SECONDARY_GRAY;
                    }

                    return BookedByMe ? EvdevanColors.EVDEVAN_PRIMARY_GREEN : EvdevanColors.EVDEVAN_SECONDARY_RED;
                }

                return Selected ? EvdevanColors.EVDEVAN_PRIMARY_BLUE : EvdevanColors.EVDEVAN_SECONDARY_GRAY;
            }
        }

        private bool _selected = false;

        public bool Selected
        {
            get
            {
                return _selected;
            }

            // Notifications go out only on a real change, and BackgroundColor is raised too
            // because its getter reads Selected. Setting the same value twice raises nothing.
            set
            {
                // check for changes
                bool hasChange = (_selected != value);

                _selected = value;

                // only fire event if necessary
                if (hasChange && PropertyChanged != null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BackgroundColor"));
                }
            }
        }
    }
}
