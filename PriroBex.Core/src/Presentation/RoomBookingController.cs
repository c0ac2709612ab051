/*
 * Holds the room-booking state shared by the search, booking-info and my-bookings pages. It also
 * turns service results into view models. A room or booking pick records the chosen room and seeds
 * the list of selected slots. Slot taps then grow, cut or trim that list into one run on one day.
 * BookAsync or UnbookAsync sends it to the room booking service, and the success or failure
 * handler resets the selection and navigation. Invalidation flags plus messaging-service messages
 * tell list pages to reload. Each fetch method clears its own flag once the fetch succeeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    /// <summary>
    /// Reached through Instance, so every page shares the same selection and invalidation state.
    /// </summary>
    public class RoomBookingController
    {
        /// <summary>
        /// Created lazily by Instance on first access and kept for the life of the process.
        /// </summary>
        private static RoomBookingController _Instance = null;
        /// <summary>
        /// Cache filled by GetConfig; it is reloaded only while it is still null.
        /// </summary>
        private RoomBookingConfig _config = null;

        /// <summary>
        /// Slots currently chosen in the booking info page; each entry is kept with its Selected
        /// flag set to true, and every method that adds or removes an entry also sets that flag.
        /// </summary>
        private List<StudentRoomAvailabilityViewModel> _selectedAvailabilities = new List<StudentRoomAvailabilityViewModel>();
        /// <summary>
        /// Room shown in the booking info page; its Availabilities are the slots that selection
        /// logic walks and fills.
        /// </summary>
        private StudentRoomViewModel _selectedRoom = null;
        /// <summary>
        /// Set only when an existing booking was opened; its BookingId is passed to booking and
        /// unbooking, and it stays null for a new booking.
        /// </summary>
        private StudentRoomBookingViewModel _selectedBooking = null;

        /// <summary>
        /// Set by InvalidateBookingSearchListView and cleared by a successful FindRooms or by
        /// BookingSearchListViewReloadLaunched.
        /// </summary>
        private bool _bookingSearchListViewInvalidated = false;
        /// <summary>
        /// Set when a saved filter differs from the stored one; only
        /// BookingSearchListViewReloadLaunched clears it.
        /// </summary>
        private bool _bookingSearchFilterInvalidated = false;

        /// <summary>
        /// Set by InvalidateMyBookingsListView and cleared after GetMyBookingsAsync succeeds.
        /// </summary>
        private bool _myBookingsListViewInvalidated = false;




        /// <summary>
        /// Lazily creates the single shared controller on first access and returns that same object
        /// afterwards.
        /// </summary>
        public static RoomBookingController Instance
        {
            get
            {
                if(_Instance == null)
                {
                    _Instance = new RoomBookingController();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Loads the room booking config from the config service once and serves the cached object
        /// after that; a null result is fetched again on the next call.
        /// </summary>
        protected RoomBookingConfig GetConfig()
        {
            if(_config == null)
            {
                _config = ServiceFactory.Instance.ConfigService.GetRoomBookingConfig();
            }
            return _config;
        }

        /// <summary>
        /// Pages rooms through the service; the list-view flag is cleared only after the fetch
        /// returns, so a thrown error leaves the reload request pending.
        /// </summary>
        public async Task<StudentRoomCollection> FindRooms(int offset, int limit, Location location = null)
        {
            var result = await ServiceFactory.Instance.RoomBookingService.FindRoomsAsync(offset, limit, location);
            _bookingSearchListViewInvalidated = false;
            return result;
        }

        /// <summary>
        /// Refreshes when the data is older than one minute, or older than five seconds during
        /// 22:00 to 22:29 local time. Example: data fetched 30 seconds ago refreshes at 22:10 but
        /// not at 21:50. Fetched is set in UTC by ToViewModel, which is why it is compared with
        /// UtcNow.
        /// </summary>
        public async Task<StudentRoomViewModel> RefreshIfNeededAsync(StudentRoomViewModel viewModel)
        {
            var now = DateTime.UtcNow;
            var localtime = DateTime.Now;
            // dirty caching -> just in case information is stale
            if (( now - viewModel.Fetched ).TotalMinutes > 1 || (( now - viewModel.Fetched ).TotalSeconds > 5 && localtime.Hour == 22 && localtime.Minute < 30))
            { 
                return await RefreshAsync(viewModel);
            }
            return viewModel; // do not refresh if data is still in good condition
        }

        /// <summary>
        /// Refetches the room by ExtId and updates the passed object in place rather than replacing
        /// it, so pages holding a reference see the change. Failures are logged and reported but
        /// not rethrown, and the old data is returned unchanged.
        /// </summary>
        public async Task<StudentRoomViewModel> RefreshAsync(StudentRoomViewModel viewModel)
        {
            StudentRoom refreshedRoom = null;
            try
            {
                refreshedRoom = await ServiceFactory.Instance.RoomBookingService.GetRoomAsync(viewModel.ExtId);
            }
            catch (Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog("RefreshIfNeededAsync fetched room failed for extId=" + viewModel.ExtId + ", " + ex.Message, ex, LogTag.GENERAL);
                ReportUtil.Report(ex, Severity.Warning);
            }
            
            if(refreshedRoom != null)
            {
                // Built without a booking id, so no slot here is Editable or pre-selected; only
                // availability, the short label and the fetch time are copied over.
                var refreshedViewModel = ToViewModel(refreshedRoom);
                viewModel.Availabilities = refreshedViewModel.Availabilities;
                viewModel.ShortAvailabilityLabel = refreshedViewModel.ShortAvailabilityLabel;
                viewModel.Fetched = refreshedViewModel.Fetched;
            }
            else
            {
                ServiceFactory.Instance.LogService.WLog("RefreshIfNeededAsync fetched room was null for extId=" + viewModel.ExtId, LogTag.GENERAL);
            }
            return viewModel;
        }

        public async Task DidSelectRoomAsync(StudentRoomViewModel room, INavigation navigation)
        {
            // The previous room's slots fall back to their Editable state, so only slots of an
            // opened existing booking stay marked as selected.
            _selectedAvailabilities.Clear();
            _selectedRoom?.Availabilities?.ForEach(a => a.Selected = a.Editable);
            _selectedRoom = room;
            _selectedBooking = null;

            if (room != null)
            {
                // Preselection only happens when some slot matches the search query; otherwise the
                // page opens with nothing selected.
                if ( room.Availabilities.Any(a => a.DoesMatchQuery) )
                {
                    var roomBookingConfig = GetConfig();
                    var firstAvailability = room.Availabilities.Where(a => a.DoesMatchQuery).First();
                    firstAvailability.Selected = true;
                    _selectedAvailabilities.Add(firstAvailability);

                    
                    var roomBookingFilter = await ServiceFactory.Instance.RoomBookingService.GetFilterAsync();

                    // Capped by the configured hours per day, or 4 when no config is loaded.
                    var bookingLength = Math.Min(roomBookingFilter.BookingLength, roomBookingConfig?.MaxNumberOfBookedHoursPerDay ?? 4d);
                    // i counts slots already selected; the post-increment test allows
                    // bookingLength slots in total. Example: with bookingLength 3 the loop runs
                    // twice, giving three slots. Next is null at a day boundary, so the run never
                    // crosses into another day.
                    var i = 1;
                    while (firstAvailability.Next != null
                        && firstAvailability.Next.DoesMatchQuery
                        && i++ < bookingLength)
                    {
                        firstAvailability = firstAvailability.Next;
                        firstAvailability.Selected = true;
                        _selectedAvailabilities.Add(firstAvailability);
                    }
                }

                // The info page opens even when nothing was preselected, so the student can still
                // pick slots by hand.
                var info = new RoomBookingBookingInfoPage(room);
                await navigation.PushAsync(info);
            }
            else if ( navigation.NavigationStack.Last() is RoomBookingBookingInfoPage )
            {
                // A null room is used after booking or unbooking to leave the info page, but only
                // when it is on top of the stack.
                await navigation.PopAsync();
            }
        }

        /// <summary>
        /// Opens an existing booking for editing, or leaves the info page when booking is null.
        /// </summary>
        public async Task DidSelectBookingAsync(StudentRoomBookingViewModel booking, INavigation navigation)
        {
            _selectedAvailabilities.Clear();
            _selectedRoom?.Availabilities?.ForEach(a => a.Selected = a.Editable);
            _selectedRoom = booking?.RoomViewModel;
            _selectedBooking = booking;

            if (_selectedRoom != null)
            {
                // Marks edit mode; BookDidSucceedAsync reads this flag to choose which reset path
                // to call.
                _selectedRoom.IsEditExistingBooking = true;
                // The booking's own slots come pre-selected from ToViewModel(StudentRoomBooking),
                // so the selection list starts with exactly that booking's time range.
                _selectedAvailabilities.AddRange(_selectedRoom.Availabilities.Where(a => a.Selected));
                var info = new RoomBookingBookingInfoPage(_selectedRoom);
                await navigation.PushAsync(info);
            }
            else if ( navigation.NavigationStack.Last() is RoomBookingBookingInfoPage )
            {
                await navigation.PopAsync();
            }
        }

        /// <summary>
        /// True when either the result list or the saved filter was invalidated; the search page
        /// should reload once and then call BookingSearchListViewReloadLaunched.
        /// </summary>
        public bool ShouldReloadBookingSearchListView
        {
            get => _bookingSearchListViewInvalidated || _bookingSearchFilterInvalidated;
        }

        /// <summary>
        /// Clears both flags, including the filter flag that FindRooms leaves set.
        /// </summary>
        public void BookingSearchListViewReloadLaunched()
        {
            _bookingSearchListViewInvalidated = false;
            _bookingSearchFilterInvalidated = false;
        }

        /// <summary>
        /// Sets the flag for pages that check later and sends a message for pages already
        /// listening.
        /// </summary>
        public void InvalidateBookingSearchListView()
        {
            _bookingSearchListViewInvalidated = true;
            ServiceFactory.Instance.MessagingService.SendRoomBookingInvalidateSearchListViewResultsMessage();
        }

        public void InvalidateBookingSearchFilter()
        {
            _bookingSearchFilterInvalidated = true;
            ServiceFactory.Instance.MessagingService.SendRoomBookingInvalidateSearchFilterMessage();
        }

        public bool ShouldReloadMyBookingsListView
        {
            get => _myBookingsListViewInvalidated;
        }

        public void InvalidateMyBookingsListView()
        {
            _myBookingsListViewInvalidated = true;
            ServiceFactory.Instance.MessagingService.SendRoomBookingInvalidateMyBookingsMessage();
        }

        public void SendShowMyBookingsPageMessage()
        {
            ServiceFactory.Instance.MessagingService.SendShowMyBookingsPageMessage();
        }

        /// <summary>
        /// Requires a selected room, because its IsEditExistingBooking flag is read first. Passing
        /// null clears the selection and pops the info page. Both lists are then invalidated and
        /// the my-bookings page is requested.
        /// </summary>
        public async Task BookDidSucceedAsync(INavigation navigation)
        {
            if(!_selectedRoom.IsEditExistingBooking)
            {
                await DidSelectRoomAsync(null, navigation);
            }
            else
            {
                await DidSelectBookingAsync(null, navigation);
            }
            InvalidateBookingSearchListView();
            InvalidateMyBookingsListView();
            SendShowMyBookingsPageMessage();
        }

        public void BookDidFail()
        {
            // revert changes made by UI while editing in booking info page
            // -> internal state is consistent with state of UI elements
            _selectedAvailabilities.Clear();
            _selectedRoom?.Availabilities?.ForEach(a => a.Selected = a.Editable);

            // for calculation of days with most amount of bookings -> booking info page
            _selectedRoom?.FireBookingLabelPropertyChangedEvent();
        }

        /// <summary>
        /// Unbooking ends the same way as booking: selection reset, info page closed, lists
        /// invalidated.
        /// </summary>
        public async Task UnbookDidSucceedAsync(INavigation navigation)
        {
            await BookDidSucceedAsync(navigation);
        }

        public void UnbookDidFail()
        {
            BookDidFail();
        }

        /// <summary>
        /// Books the selected slots as one time range. Errors are returned as a result marked as a
        /// client error rather than thrown. An empty selection returns its own message, and a
        /// missing room returns the generic one.
        /// </summary>
        public async Task<StudentRoomBookingResult> BookAsync()
        {
            if(_selectedRoom != null && _selectedAvailabilities.Any())
            {
                Exception bookingException = null;
                try
                {
                    var roomExtId = _selectedRoom.ExtId;
                    var roomName = _selectedRoom.Name;
                    // Start comes from the earliest slot and end from the End of the
                    // latest-starting slot. Example: slots 10:00-11:00 and 11:00-12:00 give 10:00
                    // to 12:00. This relies on the selection being one consecutive run.
                    var start = _selectedAvailabilities.OrderBy(a => a.Start).First().Start;
                    var end = _selectedAvailabilities.OrderBy(a => a.Start).Last().End;
                    // The booking id is null for a new booking and the opened booking's id when
                    // editing one.
                    var result = await ServiceFactory.Instance.RoomBookingService.BookAsync(roomExtId, _selectedBooking?.BookingId, start, end);
                    result.RoomName = roomName;
                    return result;
                }
                catch(HttpClientException ex)
                {
                    bookingException = ex;
                }
                catch(Exception ex)
                {
                    bookingException = ex;
                }

                if(bookingException != null)
                {
                    string userErrorMessage = null;
                    if(bookingException is HttpClientException httpClientEx)
                    {
                        // Lets the HTTP helper supply the user-facing message for service errors;
                        // other exceptions get the generic message.
                        HttpUtil.HandleAppProxyHttpClientException( httpClientEx, out userErrorMessage );
                    }
                    else
                    {
                        userErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError;
                    }

                    HttpUtil.HandleExceptionAfterHttpRequest(bookingException, Severity.Warning);
                    return new StudentRoomBookingResult()
                    {
                        BookRoomResultCode = BookRoomResultCode.ErrorUnknownError,
                        IsClientError = true,
                        ClientErrorMessage = userErrorMessage
                    };
                }
                return new StudentRoomBookingResult
                {
                    BookRoomResultCode = BookRoomResultCode.ErrorUnknownError,
                    IsClientError = true,
                    ClientErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError
                };
            }
            else if(!_selectedAvailabilities.Any())
            {
                // Reached when nothing is selected, whether or not a room is selected.
                return new StudentRoomBookingResult
                {
                    BookRoomResultCode = BookRoomResultCode.ErrorUnknownError,
                    IsClientError = true,
                    ClientErrorMessage = RoomBookingResources.Error_RoomBookingNoAvailabilitiesSelectedError
                };
            }
            return new StudentRoomBookingResult
            {
                BookRoomResultCode = BookRoomResultCode.ErrorUnknownError,
                IsClientError = true,
                ClientErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError
            };
        }

        /// <summary>
        /// Cancels the opened booking; both a selected room and a selected booking are required,
        /// otherwise the generic error result is returned without calling the service.
        /// </summary>
        public async Task<StudentRoomUnbookingResult> UnbookAsync()
        {
            if(_selectedRoom != null && _selectedBooking != null)
            {
                Exception unbookingException = null;
                try
                {
                    var bookingId = _selectedBooking.BookingId;
                    var roomExtId = _selectedRoom.ExtId;
                    var roomName = _selectedRoom.Name;
                    var result = await ServiceFactory.Instance.RoomBookingService.UnbookAsync(roomExtId, bookingId);
                    result.RoomName = roomName;
                    return result;
                }
                catch (HttpClientException ex)
                {
                    unbookingException = ex;
                }
                catch (Exception ex)
                {
                    unbookingException = ex;
                }

                if (unbookingException != null)
                {
                    string userErrorMessage = null;
                    if(unbookingException is HttpClientException httpClientEx)
                    {
                        HttpUtil.HandleAppProxyHttpClientException( httpClientEx, out userErrorMessage );
                    }
                    else
                    {
                        userErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError;
                    }

                    HttpUtil.HandleExceptionAfterHttpRequest(unbookingException, Severity.Warning);
                    return new StudentRoomUnbookingResult
                    {
                        UnbookRoomResultCode = UnbookRoomResultCode.ErrorUnknownError,
                        IsClientError = true,
                        ClientErrorMessage = userErrorMessage
                    };
                }
                return new StudentRoomUnbookingResult
                {
                    UnbookRoomResultCode = UnbookRoomResultCode.ErrorUnknownError,
                    IsClientError = true,
                    ClientErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError
                };
            }
            return new StudentRoomUnbookingResult
            {
                UnbookRoomResultCode = UnbookRoomResultCode.ErrorUnknownError,
                IsClientError = true,
                ClientErrorMessage = RoomBookingResources.Error_RoomBookingUnknownError
            };
        }

        /// <summary>
        /// Clears the my-bookings flag only after the fetch succeeds.
        /// </summary>
        public async Task<List<StudentRoomBooking>> GetMyBookingsAsync()
        {
            var result = await ServiceFactory.Instance.RoomBookingService.GetMyBookingsAsync();
            _myBookingsListViewInvalidated = false;
            return result;
        }

        /// <summary>
        /// Toggles a tapped slot and then reshapes the selection. The result is one consecutive run
        /// on one day, made only of bookable or own-booking slots. It holds at most
        /// MaxNumberOfBookingsPerDay slots and any gaps inside it are filled. The room is then told
        /// to refresh its booking label.
        /// </summary>
        public void DidStudentRoomAvailability(StudentRoomAvailabilityViewModel selectedSlot)
        {
            selectedSlot.Selected = !selectedSlot.Selected;
            if(selectedSlot.Selected)
            {
                var roomBookingConfig = GetConfig();

                // This limit is compared both with a slot count and, below, with an hour distance.
                var maxBookings = roomBookingConfig?.MaxNumberOfBookingsPerDay ?? 4d;
                
                // discard bookings on other days
                _selectedAvailabilities
                    .Where(a => a.Start.Date != selectedSlot.Start.Date)
                    .ForEach(a => a.Selected = false);
                _selectedAvailabilities.RemoveAll(a => a.Start.Date != selectedSlot.Start.Date);

                // discard bookings on day if none is close enough to the selected slot
                if(!_selectedAvailabilities.Any(a => Math.Abs((a.Start - selectedSlot.Start).TotalHours) < maxBookings))
                {
                    // Example with a limit of 4: a selection at 10:00 survives a tap at 13:00 (3
                    // hours away), but a tap at 15:00 (5 hours) starts a fresh selection.
                    _selectedAvailabilities.ForEach(a => a.Selected = false);
                    _selectedAvailabilities.Clear();
                }

                _selectedAvailabilities.Add(selectedSlot);

                // The tapped slot is already in the list, so these are never null here.
                var firstSelected = _selectedAvailabilities.OrderBy(a => a.Start).FirstOrDefault();
                var lastSelected = _selectedAvailabilities.OrderBy(a => a.Start).LastOrDefault();

                var bookingsToSelect = new List<StudentRoomAvailabilityViewModel>();
                // Fills the gap between the run and the tapped slot with free, unselected slots on
                // the side where the run lies. Example: with 9:00 selected, tapping 11:00 also
                // selects 10:00 if it is available.
                if ( firstSelected.Start < selectedSlot.Start && _selectedRoom != null)
                {
                    bookingsToSelect.AddRange(_selectedRoom.Availabilities
                        .Where(a => firstSelected.Start < a.Start && a.Start < selectedSlot.Start && a.Available && !a.Selected));
                }
                else if ( selectedSlot.Start < lastSelected.Start && _selectedRoom != null)
                {
                    bookingsToSelect.AddRange(_selectedRoom.Availabilities
                        .Where(a => selectedSlot.Start < a.Start && a.Start < lastSelected.Start && a.Available && !a.Selected));
                }

                bookingsToSelect.ForEach(a => a.Selected = true);
                _selectedAvailabilities.AddRange(bookingsToSelect);

                // discard non-consecutive selected bookings
                ClearNonConsecutiveSelected(selectedSlot, a => a.Previous);
                // Walking outward in both directions, the first unselected slot, or one that is
                // neither available nor this booking's own, cuts the run there. Everything beyond
                // that point is deselected.
                ClearNonConsecutiveSelected(selectedSlot, a => a.Next);

                // discard bookings if more than maxBookings are selected
                while(_selectedAvailabilities.Count > maxBookings)
                {
                    // Drops the selected slot farthest in time from the tapped one. Example with a
                    // limit of 2: 9:00, 10:00 and 11:00 selected by tapping 11:00 loses 9:00.
                    var lastAvailability = _selectedAvailabilities
                        .OrderBy(a => Math.Abs((a.Start - selectedSlot.Start).TotalMinutes))
                        .Last();

                    lastAvailability.Selected = false;
                    _selectedAvailabilities.Remove(lastAvailability);
                }
            }
            else
            {
                // A deselected slot splits the run. The side with more selected neighbours is
                // kept, and on a tie the earlier side is kept. Example: with 9:00 to 13:00
                // selected, deselecting 10:00 clears 9:00, while deselecting 12:00 clears 13:00.
                _selectedAvailabilities.Remove(selectedSlot);
                var remainingSelectedInPast = CountSelected(selectedSlot, a => a.Previous);
                var remainingSelectedInFuture = CountSelected(selectedSlot, a => a.Next);

                if (remainingSelectedInPast > 0 && remainingSelectedInPast < remainingSelectedInFuture) // discard past selected
                {
                    ClearSelected(selectedSlot, a => a.Previous);
                }
                else if (remainingSelectedInFuture > 0 && remainingSelectedInPast > 0) // discard future selected
                {
                    ClearSelected(selectedSlot, a => a.Next);
                }
                // else discard nothing, possible booking in the future ending with selectedBooking
            }


            // available bookings on a timeframe, if anything is selected
            if (_selectedAvailabilities.Any())
            {
                
                // Selects every free, unselected slot between the first and last selected start,
                // so the range sent by BookAsync has no holes.
                var start = _selectedAvailabilities.OrderBy(a => a.Start).FirstOrDefault();
                var end = _selectedAvailabilities.OrderBy(a => a.Start).LastOrDefault();

                if(_selectedRoom != null)
                {
                    foreach(var availability in _selectedRoom.Availabilities.Where(a => start.Start <= a.Start && a.Start <= end.Start && a.Available && !a.Selected))
                    {
                        // don't change already selected bookings
                        if(!availability.Selected)
                        {
                            // booking is available anyway, otherwise it wouldn't be displayed,
                            // but select anyway, because it is possible to book within the
                            // timeframe of the selected bookings
                            availability.Selected = true;
                            _selectedAvailabilities.Add(availability);
                        }
                    }
                }
            }

            // for calculation of days with most amount of bookings -> booking info page
            _selectedRoom?.FireBookingLabelPropertyChangedEvent();
        }

        /// <summary>
        /// Counts the consecutive selected neighbours reached by repeatedly applying iterate,
        /// excluding start itself; it stops at the first unselected slot or at a day boundary.
        /// </summary>
        private int CountSelected(StudentRoomAvailabilityViewModel start, Func<StudentRoomAvailabilityViewModel, StudentRoomAvailabilityViewModel> iterate)
        {
            var count = 0;
            var neighbour = iterate(start);
            while(neighbour != null && neighbour.Selected)
            {
                count++;
                neighbour = iterate(neighbour);
            }
            return count;
        }

        /// <summary>
        /// Deselects the consecutive selected run next to start in one direction and removes it
        /// from the selection list; start itself is left alone.
        /// </summary>
        private void ClearSelected(StudentRoomAvailabilityViewModel start, Func<StudentRoomAvailabilityViewModel, StudentRoomAvailabilityViewModel> iterate)
        {
            var neighbour = iterate(start);
            while(neighbour != null && neighbour.Selected)
            {
                neighbour.Selected = false;
                _selectedAvailabilities.Remove(neighbour);
                neighbour = iterate(neighbour);
            }
        }

        /// <summary>
        /// Walks every slot in one direction from start. Once a slot breaks the run, that slot and
        /// all later ones are deselected, even selected slots that follow a gap.
        /// </summary>
        private void ClearNonConsecutiveSelected(StudentRoomAvailabilityViewModel start, Func<StudentRoomAvailabilityViewModel, StudentRoomAvailabilityViewModel> iterate)
        {
            var clear = false;
            var iteratedAvailability = iterate(start);
            while(iteratedAvailability != null)
            {
                // A slot that is neither available nor editable is booked by someone else, so it
                // cannot be part of the run even when it is marked selected.
                if(!iteratedAvailability.Selected
                    || (!iteratedAvailability.Available && !iteratedAvailability.Editable))
                {
                    clear = true;
                }
                if(clear)
                {
                    // Also removes list entries whose flag was already cleared, so the list and
                    // the flags stay in step.
                    if(iteratedAvailability.Selected || _selectedAvailabilities.Contains(iteratedAvailability))
                    {
                        iteratedAvailability.Selected = false;
                        _selectedAvailabilities.Remove(iteratedAvailability);
                    }
                }
                iteratedAvailability = iterate(iteratedAvailability);
            }
        }

        /// <summary>
        /// Reads the config straight from the service and does not fill or use the cache that
        /// GetConfig keeps.
        /// </summary>
        public async Task<RoomBookingConfig> GetRoomBookingConfigAsync()
        {
            return await ServiceFactory.Instance.ConfigService.GetRoomBookingConfigAsync();
        }

        /// <summary>
        /// Returns the stored filter as a view model; on any failure, including Enum.Parse
        /// rejecting a stored name, it logs, reports and returns the default filter.
        /// </summary>
        public async Task<RoomBookingFilterViewModel> GetFilterAsync()
        {
            try
            {
                return ToViewModel(await ServiceFactory.Instance.RoomBookingService.GetFilterAsync());
            }
            catch(Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog("GetFilterAsync failed with error: " + ex.Message, ex, LogTag.GENERAL);


                ReportUtil.Report(ex, Severity.Warning);
                // The cast selects the filter overload, which builds defaults for null.
                return ToViewModel((RoomBookingFilter)null);
            }
        }

        /// <summary>
        /// Stores the filter and raises the filter invalidation only when it differs from the
        /// stored one; errors from reading or saving are logged and reported.
        /// </summary>
        public async Task SaveFilterAsync(RoomBookingFilterViewModel viewModel)
        {
            var filterHasChanged = false;
            try
            {
                if(viewModel != null)
                {
                    var filter = ToDbModel(viewModel);
                    var filterOld = await ServiceFactory.Instance.RoomBookingService.GetFilterAsync();
                    // The comparison uses RoomBookingFilter.Equals on the converted model, so the
                    // outcome depends on how that type defines equality.
                    filterHasChanged = !filter.Equals(filterOld);
                    await ServiceFactory.Instance.RoomBookingService.SaveFilterAsync(filter);
                }
            }
            catch(Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog("SaveFilterAsync failed with error: " + ex.Message, ex, LogTag.GENERAL);
                ReportUtil.Report(ex, Severity.Warning);
            }
            if(filterHasChanged)
            {
                InvalidateBookingSearchFilter();
            }
        }

        /// <summary>
        /// Converts a room into a view model. When bookingId is given, slots booked by the current
        /// user under that booking start both Editable and Selected, which is what the edit flow
        /// relies on. Fetched is stamped with the current UTC time for RefreshIfNeededAsync.
        /// </summary>
        public StudentRoomViewModel ToViewModel(StudentRoom studentRoom, int? bookingId = null)
        {
            var availabilities = studentRoom.Availabilities?.Select(a =>
            {
                // Being booked by the current user is not enough; the slot must belong to the
                // given booking, so slots of other own bookings stay fixed.
                var editAvailability = a.BookedByMe
                    && bookingId != null
                    && a.BookedByMeBookingIds.Contains(bookingId.Value);
                return new StudentRoomAvailabilityViewModel
                {
                    Available = a.Available,
                    DoesMatchQuery = a.DoesMatchQuery,
                    BookedByMe = a.BookedByMe,
                    Editable = editAvailability,
                    Selected = editAvailability,
                    Start = a.StartDateTime,
                    End = a.EndDateTime
                };
            }).ToList() ?? new List<StudentRoomAvailabilityViewModel>();

            // link consecutive availabilities
            StudentRoomAvailabilityViewModel previous = null;
            // Neighbours are linked in list order, so Previous and Next follow the order the
            // service returns. The selection walks stop at day boundaries because slots on
            // different days are never linked.
            foreach(var availability in availabilities)
            {
                if (previous != null)
                {
                    // only link availabilities on the same day
                    if (previous.Start.Date == availability.Start.Date)
                    {
                        previous.Next = availability;
                        availability.Previous = previous;
                    }
                }
                previous = availability;
            }

            // Size is parsed as an invariant-culture integer. Example: "12" gives the name plus "
            // (12p)", while blank, zero, negative or non-numeric sizes add nothing.
            var numberFormat = NumberFormatInfo.InvariantInfo;
            var sizePostfix = "";
            if(!string.IsNullOrWhiteSpace(studentRoom.Size)
                && int.TryParse(studentRoom.Size, NumberStyles.Integer, numberFormat, out int size)
                && size > 0)
            {
                sizePostfix = $" ({size}p)";
            }

            return new StudentRoomViewModel
            {
                ExtId = studentRoom.ExtId,
                Name = studentRoom.Name,
                NameSizeLabel = studentRoom.Name + sizePostfix,
                LocationLabel = $"{studentRoom.Building}, Campus {studentRoom.Campus}",
                Size = studentRoom.Size,
                Comment = studentRoom.Comment,
                MapUrl = studentRoom.MapUrl,
                ShortAvailabilityLabel = ComputeShortAvailabilityLabel(studentRoom.Availabilities),
                Availabilities = availabilities,
                DoesNotMatchQuery = studentRoom.DoesNotMatchQuery,
                Fetched = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Builds the short label shown in the room list from the first run of matching slots, or
        /// of available slots when none match the query. It gives a time range today, a tomorrow
        /// label, or a day count.
        /// </summary>
        private string ComputeShortAvailabilityLabel(List<RoomAvailabilityTimespan> availabilities)
        {
            // No available slot at all gives "-", even when some slot matches the query.
            if(availabilities == null || !availabilities.Any(a => a.Available))
            {
                return "-";
            }

            var roomBookingConfig = GetConfig();

            // Falls back to all available slots when nothing matches, so the label can still show
            // the next free time.
            var availabilitiesMatchQuery = availabilities.Any(a => a.DoesMatchQuery)
                ? availabilities.Where(a => a.DoesMatchQuery)
                : availabilities.Where(a => a.Available);
            var firstAvailability = availabilitiesMatchQuery.First();
            var firstStartTime = firstAvailability.StartDateTime;
            var daysToStartDate = firstAvailability.DaysToStartDate;
            var end = firstAvailability.EndDateTime;
            // Counts slots in the run and stops at the configured hours per day, default 4.
            // Example: 10-11, 11-12, 12-13 and 13-14 end at 14:00, because the end is extended
            // before the check. The run also ends at the first slot that does not start exactly at
            // the current end.
            var i = 1;
            foreach(var availability in availabilitiesMatchQuery.Skip(1))
            {
                if(availability.StartDateTime != end) { break; }

                end = availability.EndDateTime;

                //restrict result 'hours booked per day'
                if(++i >= (roomBookingConfig?.MaxNumberOfBookedHoursPerDay ?? 4d)) { break; }
            }

            if(daysToStartDate < 1)
            {
                // Shows the start hour followed by a fixed ":15" and the full end time. Example: a
                // run from 10:00 to 14:00 gives "10:15-14:00".
                return $"{firstStartTime:HH}:15-{end:HH:mm}";
            }
            if(daysToStartDate == 1)
            {
                // A fallback slot that does not match the query shows only the tomorrow label,
                // without times.
                if(!firstAvailability.DoesMatchQuery)
                {
                    return RoomBookingResources.Label_Tomorrow;
                }
                return $"{RoomBookingResources.Label_Tomorrow} {firstStartTime:HH}-{end:HH}";
            }
            
            return string.Format(RoomBookingResources.Label_InXDaysFormat, daysToStartDate);
        }

        /// <summary>
        /// Builds the my-bookings row, with labels from the booking's own times and the room view
        /// model.
        /// </summary>
        public StudentRoomBookingViewModel ToViewModel(StudentRoomBooking booking)
        {
            var viewModel = new StudentRoomBookingViewModel();

            viewModel.BookingId = booking.BookingId;

            viewModel.RoomName = booking.Room?.Name;
            viewModel.LocationLabel = $"{booking.Room?.Building}, Campus {booking.Room?.Campus}";

            viewModel.DateLabel = DateTimeUtil.ToShortWeekDayDateString(booking.StartDateTime, false) ?? "";
            viewModel.TimespanLabel = $"{booking.StartDateTime:HH:mm}-{booking.EndDateTime:HH:mm}";
            
            // Passing BookingId marks this booking's slots as editable and selected, which is what
            // DidSelectBookingAsync seeds the selection from.
            viewModel.RoomViewModel = this.ToViewModel(booking.Room, booking.BookingId);

            return viewModel;
        }

        /// <summary>
        /// Turns the stored filter into a view model. Null gives a filter that shows only available
        /// rooms. Missing day or time names become Today and Now, a non-positive length becomes 1,
        /// and missing lists become empty.
        /// </summary>
        static RoomBookingFilterViewModel ToViewModel(RoomBookingFilter filter)
        {
            if(filter == null)
            {
                return new RoomBookingFilterViewModel
                {
                    ShowOnlyAvailableRooms = true,
                };
            }

            // Enum.Parse throws on a name that is not defined; GetFilterAsync catches that and
            // returns the default filter.
            var viewModel = new RoomBookingFilterViewModel
            {
                DayFilter = filter.DayFilter != null ? (RoomBookingFilterDay)Enum.Parse(typeof(RoomBookingFilterDay), filter.DayFilter) : RoomBookingFilterDay.Anyday,
                SpecifiedStartDate = filter.SpecifiedStartDate,
                TimeFilter = filter.TimeFilter != null ? (RoomBookingFilterTime)Enum.Parse(typeof(RoomBookingFilterTime), filter.TimeFilter) : RoomBookingFilterTime.Anytime,
                SpecifiedStartTime = filter.SpecifiedStartTime,
                BookingLength = filter.BookingLength > 0 ? filter.BookingLength : 1,
                FilteredCampuses = filter.FilteredCampuses ?? new List<string>(),
                FilteredBuildings = filter.FilteredBuildings ?? new List<string>(),
                ShowOnlyAvailableRooms = filter.ShowOnlyAvailableRooms,
                ShowRoomsNearMe = filter.ShowRoomsNearMe,
                SearchTerm = filter.SearchTerm
            };
            return viewModel;
        }

        /// <summary>
        /// Stores the enums by name, so ToViewModel can parse them back. The start time is kept
        /// only for the Specified time filter and is -1 otherwise, so changes to an unused time do
        /// not count as a filter change.
        /// </summary>
        static RoomBookingFilter ToDbModel(RoomBookingFilterViewModel filter)
        {
            var roomBookingFilter = new RoomBookingFilter
            {
                DayFilter = filter.DayFilter.ToString(),
                SpecifiedStartDate = filter.SpecifiedStartDate,
                TimeFilter = filter.TimeFilter.ToString(),
                SpecifiedStartTime = filter.TimeFilter == RoomBookingFilterTime.Specified ? filter.SpecifiedStartTime : -1,
                BookingLength = filter.BookingLength,
                FilteredCampuses = filter.FilteredCampuses,
                FilteredBuildings = filter.FilteredBuildings,
                ShowOnlyAvailableRooms = filter.ShowOnlyAvailableRooms,
                ShowRoomsNearMe = filter.ShowRoomsNearMe,
                SearchTerm = filter.SearchTerm
            };
            return roomBookingFilter;
        }
    }
}
