/*
 * Exam service that fetches exam events from the gateway, converts the API DTOs into model objects
 * and caches them through the DAO. Today's exams, my exams and special-need semesters are read
 * from the DAO cache unless the read is forced or the cache is stale; notifications are cached in
 * memory only. Booking, unbooking and special-need actions return the changed exam and clear the
 * cache of my exams, so the next read fetches again. MapCode maps API result codes to client
 * enums, and an unknown or missing code falls back to InternalError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AlbeNor.Model.API.TAL;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Gateway;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation;
using PriroBex.Core.Util;
using TALSpecialNeed = PriroBex.Core.Model.TALSpecialNeed;

namespace PriroBex.Core.Service
{
    public class TALService : ITALService
    {
        /// <summary>
        /// In-memory notifications; null means the next GetNotificationsAsync loads them, and
        /// SaveActionResultAsync sets it to null.
        /// </summary>
        TALNotifications _Notifications;

        /// <summary>
        /// Resolved through the factories on each use rather than stored.
        /// </summary>
        TALv2Gateway Gateway => GatewayFactory.Instance.TALGateway;
        TALEventDao Dao => DAOFactory.Instance.TALEventDao;

        public TALService()
        {
        }

        public async Task<TALEvent> GetTALEventWithIdAsync(int eventId)
        {
            return await Dao.GetEventByIdAsync(eventId);
        }

        public async Task<TALEventPreBooking> GetTALEventPreBookingWithIdAsync(int eventId)
        {
            try
            {
                // Reads my exams, cached unless stale, and finds the pre-booking by event id; any
                // failure is reported as a warning and returns null, the same result as not found.
                return (await GetMyExamsAsync()).PreBookedTalEvents.FirstOrDefault(p => p.EventId == eventId);
            }
            catch (Exception ex)
            {
                ex.Report(Severity.Warning);
                return null;
            }
        }

        public async Task<TALEventCollection> PerformSearchAsync(string courseCode, string cityCode, string date, string dptCode, string facCode, long offset, long limit, bool cleanupBeforeSearch = false)
        {
            if (cleanupBeforeSearch)
            {
                // Drop expired search results, keeping the events that my and today's exams refer to.
                var keep = ((await Dao.GetMyEventsIdsAsync()) ?? new int[0]).Union((await Dao.GetTodaysEventsIdsAsync()) ?? new int[0]).ToList();
                // Ids are collected during the enumeration and deleted only after it has finished,
                // so the store isn't changed while it is being walked.
                var obsolete = new List<int>();
                await Dao.EnumerateTALEventsAsync(e => { if (e.ShouldRefreshObject() && !keep.Contains(e.EventId)) obsolete.Add(e.EventId); });
                obsolete.ForEach(Dao.DeleteEventWithId);
            }
            // Found events are saved to the DAO before they are returned.
            var response = await Gateway.PeformSearchAsync(courseCode, cityCode, date, dptCode, facCode, offset, limit);
            var events = await SaveEventsAsync(response.results);
            // HasMore compares the results covered so far with the server's total: offset 20, 10
            // events and a total of 35 gives 30 < 35, so true; a missing total counts as 0, which
            // gives false.
            return new TALEventCollection { Events = events, HasMore = offset + events.Count < (response.metadata?.resultset?.totalResultCount ?? 0) };
        }

        public async Task<TALTodaysEvents> GetTodaysExamsAsync(bool forceRefresh = false)
        {
            // forceRefresh skips the cache read, but the fresh result is still saved.
            var cached = forceRefresh ? null : await Dao.GetTodaysEventsAsync();
            if (cached != null && !cached.ShouldRefreshObject())
            {
                return cached;
            }
            // A null results list becomes an empty list through ToTALEvents.
            var todaysEvents = new TALTodaysEvents { Events = ToTALEvents((await Gateway.GetTodaysExams()).results) };
            await Dao.SaveTodaysEventsAsync(todaysEvents);
            return todaysEvents;
        }

        public async Task<TALMyEvents> GetMyExamsAsync(bool forceRefresh = false)
        {
            // The same cache pattern as today's exams; the booking actions delete this cache to
            // force a refetch.
            var cached = forceRefresh ? null : await Dao.GetMyEventsAsync();
            if (cached != null && !cached.ShouldRefreshObject())
            {
                return cached;
            }
            // Null lists in the DTO become empty lists, so callers can enumerate all three without
            // null checks.
            var dto = await Gateway.GetMyExams();
            var myEvents = new TALMyEvents
            {
                BookedTalEvents = ToTALEvents(dto.BookedExams),
                SuggestedTalEvents = ToTALEvents(dto.SuggestedExams),
                PreBookedTalEvents = dto.PreBookings?.Select(ToTALEventPreBooking).ToList() ?? new List<TALEventPreBooking>()
            };
            await Dao.SaveMyEventsAsync(myEvents);
            return myEvents;
        }

        public async Task<TALNotifications> GetNotificationsAsync(bool forceRefresh = false)
        {
            // A fetch happens when it is forced, when nothing is loaded or the value was cleared
            // by a booking action, or when the value is stale.
            if (forceRefresh || _Notifications == null || _Notifications.ShouldRefreshObject())
            {
                // The notification events are also saved through the DAO, so they can be looked up
                // by id later.
                _Notifications = new TALNotifications { Notifications = await SaveEventsAsync((await Gateway.GetNotifications()).results) };
            }
            return _Notifications;
        }

        public async Task<TALEventBookingResult> RegisterExamAsync(TALEvent talEvent, bool prebook = false, bool prebookNotRegistered = false, bool prebookMissingPrerequisites = false, string prebookMessage = "")
        {
            // The pre-book type follows the first true flag, in the order prebook,
            // prebookNotRegistered, prebookMissingPrerequisites; when none is true it stays null.
            var booking = new TALExamBookingDTO
            {
                eventId = talEvent.EventId,
                courseCode = talEvent.CourseCode,
                testCode = talEvent.TestCode,
                TalPreBookType = prebook ? TALPreBookType.MaxPlats : prebookNotRegistered ? TALPreBookType.NotRegistered : prebookMissingPrerequisites ? TALPreBookType.MissingPrerequisites : null,
                TalPreBookMessage = prebookMessage
            };
            // A null type makes this a normal booking, and any type makes it a pre-booking.
            var response = booking.TalPreBookType == null ? await Gateway.BookExamAsync(booking) : await Gateway.PrebookExamAsync(booking);
            var result = response.metadata?.customResult;
            var exam = response.results?.FirstOrDefault();
            // The same returned exam becomes both a cached TALEvent and a pre-booking. Several API
            // names collapse into one client code and the rest parse by name. Suggestions are
            // saved to the DAO, while limiting exams are only converted.
            return new TALEventBookingResult
            {
                TALEvent = await SaveActionResultAsync(exam),
                TALEventPreBooking = exam == null ? null : ToTALEventPreBooking(exam),
                ResultCode = MapCode(result?.BookingResultCode, TALEventBookingResultCode.InternalError,
                    ("ErrorAlreadyBooked", TALEventBookingResultCode.ErrorAlreadyBookedWithOtherCodes),
                    ("ErrorAlreadyPrebooked", TALEventBookingResultCode.ErrorAlreadyBookedWithOtherCodes),
                    ("ErrorStudentDoesNotExistInLadok", TALEventBookingResultCode.ErrorContactAdministration),
                    ("ErrorExaminationDoesNotExist", TALEventBookingResultCode.ErrorContactAdministration),
                    ("ErrorBookedResultcode", TALEventBookingResultCode.ErrorContactAdministration),
                    ("ErrorBookedNotAllowed", TALEventBookingResultCode.ErrorContactAdministration)),
                Registered = result?.Registered ?? false,
                SuggestedTALEvents = await SaveEventsAsync(result?.OtherExamSuggestions),
                LimitingTALEvents = ToTALEvents(result?.LimitingExams)
            };
        }

        public async Task<TALEventUnbookingResult> UnregisterExamAsync(TALEvent talEvent)
        {
            // The unbooked exam is cached through SaveActionResultAsync, which also clears my
            // exams and the notifications.
            var response = await Gateway.UnbookExamAsync(talEvent.EventId);
            return new TALEventUnbookingResult
            {
                TALEvent = await SaveActionResultAsync(response.results?.FirstOrDefault()),
                ResultCode = MapCode(response.metadata?.customResult?.UnbookingResultCode, TALEventUnbookingResultCode.InternalError,
                    ("ErrorExaminationDoesNotExist", TALEventUnbookingResultCode.ErrorContactAdministration),
                    ("ErrorAlreadyUnbooked", TALEventUnbookingResultCode.ErrorContactAdministration),
                    ("ErrorUnbookedNotAllowed", TALEventUnbookingResultCode.ErrorContactAdministration),
                    ("ConfirmUnbookStudent", TALEventUnbookingResultCode.ErrorContactAdministration))
            };
        }

        public async Task<TALEventComputerBookingResult> BookComputerAsync(int eventId)
        {
            var response = await Gateway.BookComputerAsync(eventId);
            // No renamed codes here, so the API code either parses by name or falls back to
            // InternalError.
            return new TALEventComputerBookingResult
            {
                TALEvent = await SaveActionResultAsync(response.results?.FirstOrDefault()),
                ResultCode = MapCode(response.metadata?.customResult?.ComputerBookingResultCode, TALEventComputerBookingResultCode.InternalError)
            };
        }

        public async Task<TALEventComputerUnbookingResult> UnbookComputerAsync(int eventId)
        {
            var response = await Gateway.UnbookComputerAsync(eventId);
            return new TALEventComputerUnbookingResult
            {
                TALEvent = await SaveActionResultAsync(response.results?.FirstOrDefault()),
                ResultCode = MapCode(response.metadata?.customResult?.ComputerUnbookingResultCode, TALEventComputerUnbookingResultCode.InternalError)
            };
        }

        public async Task<TALSpecialNeedSemester> GetSpecialNeedSemesterForEventAsync(TALEventLight talEvent)
        {
            // An event without candidate ids matches no semester.
            var possibleIds = talEvent.PossibleSpecialNeedStudentIds ?? new int[0];
            var semesters = await DAOFactory.Instance.TALSpecialNeedSemestersDao.GetTALSpecialNeedSemestersAsync();
            // Reads only the cached semesters, with no gateway call, and returns the first
            // semester that has a special need whose student id is among the event's candidates,
            // or null.
            return semesters?.SpecialNeedSemesters?.FirstOrDefault(s => s.SpecialNeeds.Any(n => possibleIds.Contains(n.SpecialNeedStudentId)));
        }

        public async Task<TALSpecialNeedSemesters> GetMySpecialNeedSemestersAsync(bool update)
        {
            var semestersDao = DAOFactory.Instance.TALSpecialNeedSemestersDao;
            // update set to true skips the cache and forces a fetch.
            var cached = update ? null : await semestersDao.GetTALSpecialNeedSemestersAsync();
            if (cached != null && !cached.ShouldRefreshObject())
            {
                return cached;
            }
            // Null result or special-need lists become empty lists, so the cached object is always
            // fully populated.
            var response = await Gateway.GetMySpecialNeedTermins();
            var semesters = new TALSpecialNeedSemesters
            {
                SpecialNeedSemesters = response.results?.Select(t => new TALSpecialNeedSemester
                {
                    Label = t.LABEL,
                    StartDate = t.STARTDATE,
                    EndDate = t.ENDDATE,
                    SpecialNeeds = t.SpecialNeeds?.Select(n => new TALSpecialNeed
                    {
                        Label = n.LABEL,
                        EnText = n.ENTEXT,
                        SvText = n.SVTEXT,
                        StartDate = n.STARTDATE,
                        EndDate = n.ENDDATE,
                        HasExtraText = n.HASEXTRATEXT,
                        ExtraText = n.EXTRATEXT,
                        MasterSpecialNeedId = n.MASTERSPECIALNEEDID,
                        SpecialNeedId = n.SPECIALNEEDID,
                        SpecialNeedStudentId = n.SPECIALNEEDSTUDENTID,
                        OrderNr = n.ORDERNR
                    }).ToList() ?? new List<TALSpecialNeed>()
                }).ToList() ?? new List<TALSpecialNeedSemester>()
            };
            await semestersDao.SaveTALSpecialNeedSemestersAsync(semesters);
            return semesters;
        }

        public virtual async Task<TALSaveSpecialNeedsResult> SaveSpecialNeedStudentIdsForEvent<T>(T talEvent, List<int> specialNeedStudentIds) where T : TALEventLight
        {
            var dto = new TALSaveExamSpecialNeedsDTO
            {
                eventId = talEvent.EventId,
                specialNeedsForExamination = specialNeedStudentIds.Select(id => new TALExamSpecialNeedDTO { SPECIALNEEDSTUDENTID = id }).ToList()
            };
            // Pre-bookings use their own gateway call and are not saved as events; only the cache
            // of my exams is cleared, and the notifications stay as they are.
            if (talEvent is TALEventPreBooking)
            {
                var preBookingResponse = await Gateway.SaveSpecialNeedsForPreBookEventId(dto);
                var preBooking = preBookingResponse.results?.FirstOrDefault();
                await Dao.DeleteMyEventsAsync();
                return new TALSaveSpecialNeedsResult
                {
                    TalEvent = preBooking == null ? null : ToTALEventPreBooking(preBooking),
                    ResultCode = MapCode(preBookingResponse.metadata?.customResult?.SaveExamSpecialNeedsResultCode, TALSaveSpecialNeedsResultCode.InternalError)
                };
            }
            // Booked events go through SaveActionResultAsync, which caches the returned exam and
            // clears both caches.
            var response = await Gateway.SaveSpecialNeedsForEventId(dto);
            return new TALSaveSpecialNeedsResult
            {
                TalEvent = await SaveActionResultAsync(response.results?.FirstOrDefault()),
                ResultCode = MapCode(response.metadata?.customResult?.SaveExamSpecialNeedsResultCode, TALSaveSpecialNeedsResultCode.InternalError)
            };
        }

        /// <summary>
        /// Caches the exam returned by a booking action; my exams and the notifications are reloaded on next use.
        /// </summary>
        async Task<TALEvent> SaveActionResultAsync(TALExamDTO exam)
        {
            // The caches are cleared before the null check, so an action that returns no exam
            // still forces my exams and the notifications to reload.
            _Notifications = null;
            await Dao.DeleteMyEventsAsync();
            if (exam == null)
            {
                return null;
            }
            var talEvent = ToTALEvent(exam);
            await Dao.SaveEventAsync(talEvent);
            return talEvent;
        }

        /// <summary>
        /// A null sequence saves and returns an empty list.
        /// </summary>
        async Task<List<TALEvent>> SaveEventsAsync(IEnumerable<TALExamDTO> exams)
        {
            var events = ToTALEvents(exams);
            await Dao.SaveEventsAsync(events);
            return events;
        }

        /// <summary>
        /// API result codes with the client's name map by name, the others through renamed; anything else is the fallback.
        /// </summary>
        static T MapCode<T>(object apiCode, T fallback, params (string Name, T Code)[] renamed) where T : struct
        {
            // ErrorAlreadyPrebooked goes through renamed to ErrorAlreadyBookedWithOtherCodes, a
            // name that matches an enum member parses directly, and null or an unmatched name
            // gives the fallback.
            var name = apiCode?.ToString();
            // Renamed entries are checked first, so they win over an enum member with the same
            // name.
            foreach (var r in renamed)
            {
                if (r.Name == name)
                {
                    return r.Code;
                }
            }
            return Enum.TryParse(name, out T code) ? code : fallback;
        }

        static List<TALEvent> ToTALEvents(IEnumerable<TALExamDTO> exams)
        {
            return exams?.Select(ToTALEvent).ToList() ?? new List<TALEvent>();
        }

        static TALEvent ToTALEvent(TALExamDTO dto)
        {
            // FillTALEventLight fills the fields shared with pre-bookings, and the fields that
            // only TALEvent has are set here. The register warning for a bookable event names its
            // end date, or uses the "until today" label when the end equals the current date
            // string; an event bookable only later gets its start date, and any other event gets
            // null.
            var talEvent = FillTALEventLight(dto, new TALEvent
            {
                DateString = dto.DATUM,
                FormatedDateString = FormatDate(dto.DATUM),
                TimeFrom = dto.TIMEFROM?.ToString(CultureInfo.InvariantCulture),
                TimeTo = dto.TIMETO?.ToString(CultureInfo.InvariantCulture),
                StudentInfo = dto.STUDENTINFO,
                IsCancelled = dto.isCancelled,
                RegistrationStartDate = dto.STARTDATE,
                RegistrationEndDate = dto.ENDDATE,
                FormatedRegistrationStartDate = FormatDate(dto.STARTDATE),
                FormatedRegistrationEndDate = FormatDate(dto.ENDDATE),
                IsBookableInFuture = dto.isBookableInFuture,
                IsUnbookable = dto.IsUnbookable,
                IsPnrBooked = dto.isPnrBooked ?? false,
                IsCachable = dto.IsCachable,
                IsFinal = dto.ISFINAL,
                OtherRoomsList = dto.AssignedRooms?.Select(r => new TALEventRoom(r.Room, r.IsPremises)).ToList(),
                LocalizedRegisterWarning = dto.IsBookable
                    ? (dto.ENDDATE == ServiceFactory.Instance.SettingsService.CurrentDateString ? PriroBexResources.Label_TalEventRegisterUntilToday : LocUtil.Format(PriroBexResources.Label_TalEventRegisterUntilFormat, FormatDate(dto.ENDDATE)))
                    : dto.isBookableInFuture ? LocUtil.Format(PriroBexResources.Label_TalEventRegisterFromFormat, FormatDate(dto.STARTDATE)) : null
            });
            // Special needs are visible only for exams the student has booked that are not
            // cancelled and that offer candidate ids; editing them also requires IsUnbookable.
            talEvent.CanSeeSpecialNeeds = talEvent.IsPnrBooked && !talEvent.IsCancelled && talEvent.PossibleSpecialNeedStudentIds.Length > 0;
            talEvent.CanEditSpecialNeeds = talEvent.CanSeeSpecialNeeds && talEvent.IsUnbookable;
            return talEvent;
        }

        static TALEventPreBooking ToTALEventPreBooking(TALExamLightDTO dto)
        {
            var preBooking = FillTALEventLight(dto, new TALEventPreBooking());
            // For a pre-booking, seeing and editing depend only on whether candidate ids exist.
            preBooking.CanSeeSpecialNeeds = preBooking.CanEditSpecialNeeds = preBooking.PossibleSpecialNeedStudentIds.Length > 0;
            return preBooking;
        }

        static T FillTALEventLight<T>(TALExamLightDTO dto, T talEvent) where T : TALEventLight
        {
            talEvent.EventId = dto.EVENTID;
            talEvent.CourseCode = dto.COURSECODE;
            talEvent.CourseNameSV = dto.KURSBENAMNS;
            talEvent.CourseNameEN = dto.KURSBENAMNE;
            // Each label joins code and name, so code X1 with name N gives "X1: N".
            talEvent.CourseLabelSV = $"{dto.COURSECODE}: {dto.KURSBENAMNS}";
            talEvent.CourseLabelEN = $"{dto.COURSECODE}: {dto.KURSBENAMNE}";
            talEvent.TestCode = dto.TESTCODE;
            talEvent.TestNameSV = dto.PROVBENAMNS;
            talEvent.TestNameEN = dto.PROVBENAMNE;
            talEvent.TestPoints = dto.PROVPOANG;
            talEvent.Locality = dto.LOCALITY;
            talEvent.IsBookable = dto.IsBookable;
            talEvent.IsDigitalExamination = dto.IsDigitalExamination;
            // Null id arrays become empty arrays, so callers can read Length without a null check.
            talEvent.PossibleSpecialNeedStudentIds = dto.PnrPossibleSpecialNeedStudentIdResult ?? new int[0];
            talEvent.SavedSpecialNeedStudentIds = dto.PnrSavedSpecialNeedStudentIdResult ?? new int[0];
            talEvent.CanRequestComputer = dto.CanRequestComputer;
            talEvent.ShowRequestComputer = dto.ShowRequestComputer;
            talEvent.IsPnrRequestingComputer = dto.IsPnrRequestingComputer;
            return talEvent;
        }

        /// <summary>
        /// yyyyMMdd (the API's date format) to yyyy-MM-dd; other text is returned as it is.
        /// </summary>
        static string FormatDate(string date)
        {
            // Eight digits in yyyyMMdd become yyyy-MM-dd; null, empty or any other format returns
            // the input unchanged.
            return DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : date;
        }
    }
}
