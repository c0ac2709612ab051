/*
 * Provides async operations on TAL events. It fetches single events and bookings, runs searches,
 * lists today's events, the user's own events and notifications, books and unbooks exams and
 * computers, and reads and saves special needs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PriroBex.Core.Model;

namespace PriroBex.Core.Service
{
	public interface ITALService
	{
		Task<TALEvent> GetTALEventWithIdAsync (int eventId);
		Task<TALEventPreBooking> GetTALEventPreBookingWithIdAsync (int eventId);
		Task<TALEventCollection> PerformSearchAsync (string courseCode, string cityCode, string date, string dptCode, string facCode, long offset, long limit, bool cleanupBeforeSearch = false);
		Task<TALTodaysEvents> GetTodaysExamsAsync (bool forceRefresh = false);
		Task<TALMyEvents> GetMyExamsAsync (bool forceRefresh = false);
		Task<TALNotifications> GetNotificationsAsync (bool forceRefresh = false);
		/// <summary>
		/// The three prebook flags default to false and prebookMessage defaults to an empty string.
		/// A call that passes only the event therefore sets none of the pre-booking options.
		/// </summary>
		Task<TALEventBookingResult> RegisterExamAsync (TALEvent talEvent, bool prebook = false, bool prebookNotRegistered = false, bool prebookMissingPrerequisites = false, string prebookMessage = "");
		Task<TALEventUnbookingResult> UnregisterExamAsync (TALEvent talEvent);
		Task<TALEventComputerBookingResult> BookComputerAsync (int eventId);
		Task<TALEventComputerUnbookingResult> UnbookComputerAsync (int eventId);
		Task<TALSpecialNeedSemester> GetSpecialNeedSemesterForEventAsync (TALEventLight talEvent);
		Task<TALSpecialNeedSemesters> GetMySpecialNeedSemestersAsync (bool update);
		/// <summary>
		/// Generic over the event type, so it accepts a TALEventLight or any subclass of it, such
		/// as TALEventPreBooking.
		/// </summary>
		Task<TALSaveSpecialNeedsResult> SaveSpecialNeedStudentIdsForEvent<T> (T talEvent, List<int> specialNeedStudentIds) where T : TALEventLight;
	}
}
