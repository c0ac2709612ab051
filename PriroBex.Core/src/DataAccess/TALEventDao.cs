/*
 * Stores events as one JSON file per event under TAL/TALEvent/, plus two index files that record
 * only event IDs: one for the user's booked and suggested events with their pre-bookings, and one
 * for today's events. Saving a list writes each event's file first and then the index. Reading a
 * list loads the index and then each referenced event file, and it returns null if any event file
 * is absent, so callers get a complete list or nothing. An event that appears in several lists
 * shares one file. Logout cleanup targets the whole TAL directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Newtonsoft.Json;

namespace PriroBex.Core.DataAccess
{
    public class TALEventDao : FileSystemDAOBase
	{
		/// <summary>
		/// {0} is the event ID, so ID 42 maps to TAL/TALEvent/42.json, and two saves with the same
		/// ID target the same file.
		/// </summary>
		static readonly string TALEventPathFormat = "TAL/TALEvent/{0}.json";
		static readonly string TALEventsDirPath = "TAL/TALEvent/";
		static readonly string TALMyEventsPath = "TAL/TALMyEvents.json";
        static readonly string TALTodaysEventsPath = "TAL/TALTodaysEvents.json";

		// TALEvent
        #region TALEvent

		public async Task SaveEventsAsync(IEnumerable<TALEvent> talEvents)
		{
			// All events go into one batch save, which writes them in order on a single background
			// thread.
			var objectPaths = new List<ObjectPath>();
			foreach (var talEvent in talEvents) {
				objectPaths.Add(new ObjectPath{o = talEvent, path = TALEventPathWithEventId(talEvent.EventId)});
			}
			await SaveObjectsAsync<TALEvent>(objectPaths);
		}
	    
        public async Task SaveEventAsync(TALEvent talEvent)
        {
            var eventPath = TALEventPathWithEventId(talEvent.EventId);
			await SaveObjectAsync<TALEvent>(talEvent, eventPath);
        }

        public async Task<TALEvent> GetEventByIdAsync(int eventId)
        {
            var eventPath = TALEventPathWithEventId(eventId);
            return await GetObjectAsync<TALEvent>(eventPath);
        }

		public async Task<TALEventPreBooking> GetPreBookingByIdAsync(int eventId)
		{
			// Loads every event file of my events just to read the pre-bookings. If any referenced
			// event file is missing, GetMyEventsAsync returns null and so does this method. It
			// also returns null when no pre-booking has the ID.
			var preBookings = (await GetMyEventsAsync())?.PreBookedTalEvents;
			return preBookings?.FirstOrDefault(pb => pb.EventId == eventId);
		}

	    public TALEvent GetEventById(int eventId)
	    {
			var eventPath = TALEventPathWithEventId(eventId);
			return GetObject<TALEvent>(eventPath);
	    }

		string TALEventPathWithEventId(int eventId)
		{
			// Invariant culture keeps the file name independent of the device's culture settings.
			return string.Format(CultureInfo.InvariantCulture, TALEventPathFormat, eventId);
		}

		public void DeleteEventWithId(int eventId)
        {
			var eventPath = TALEventPathWithEventId(eventId);
			DeleteObject<TALEvent>(eventPath);
		}

		public async Task EnumerateTALEventsAsync(ProcessTALEventDelegate processTalEvent)
		{
			// Walks every file in the event directory, so it sees events saved through either list
			// and through single saves.
			await EnumerateDbObjects<TALEvent>(TALEventsDirPath, (TALEvent talEvent) =>
			{
				processTalEvent(talEvent);
			});
		}
        #endregion
		// TALMyEvents
        #region TALMyEvents

		public async Task<IEnumerable<int>> GetMyEventsIdsAsync()
		{
			var talMyEventIds = await GetObjectAsync<TALMyEventIds>(TALMyEventsPath);
			if (talMyEventIds == null) {
				return null;
			}

			// Union drops duplicates, so booked [1,2] and suggested [2,3] give 1, 2, 3.
			return talMyEventIds.BookedEventIds.Union(talMyEventIds.SuggestedEventIds);
		}

		public async Task SaveMyEventsAsync(TALMyEvents talMyEvents)
		{
			if (talMyEvents.SuggestedTalEvents.Any()) {
				// Event files are written before the index. If an event save throws, the index
				// write below is never reached and the previous index stays.
				await DAOFactory.Instance.TALEventDao.SaveEventsAsync(talMyEvents.SuggestedTalEvents);
			}

			if (talMyEvents.BookedTalEvents.Any()) {
				await DAOFactory.Instance.TALEventDao.SaveEventsAsync(talMyEvents.BookedTalEvents);
			}

			var talMyEventIds = new TALMyEventIds {
				BookedEventIds = talMyEvents.BookedTalEvents.Select(x => x.EventId).ToList(),
				SuggestedEventIds = talMyEvents.SuggestedTalEvents.Select(x => x.EventId).ToList(),
				PreBookedTalEvents = talMyEvents.PreBookedTalEvents ?? new List<TALEventPreBooking>()
			};

			await SaveObjectAsync<TALMyEventIds>(talMyEventIds, TALMyEventsPath);
		}

		public async Task<TALMyEvents> GetMyEventsAsync()
		{
			var myEventIds = await GetObjectAsync<TALMyEventIds>(TALMyEventsPath);
			if (myEventIds == null) {
				return null;
			}

			var suggestedTalEvents = new List<TALEvent>();
			var bookedTalEvents = new List<TALEvent>();

			// Booked IDs are loaded before suggested ones, and a null ID list is treated as empty.
			if (myEventIds.BookedEventIds != null) {
				foreach (var eventId in myEventIds.BookedEventIds) {
					var talEvent = await GetEventByIdAsync(eventId);
					if (talEvent != null) {
						bookedTalEvents.Add(talEvent);
					} else {
						ServiceFactory.Instance.LogService.WLog("GetMyEvents: Unable to fetch event with id=" + eventId.ToString() + " from database", LogTag.GENERAL);
						// Returns null instead of a partial result, so a missing index and a
						// missing event file look the same to the caller; only the log tells them
						// apart.
						return null;
					}
				}
			}

			if (myEventIds.SuggestedEventIds != null) {
				foreach (var eventId in myEventIds.SuggestedEventIds) {
					var talEvent = await GetEventByIdAsync(eventId);
					if (talEvent != null) {
						suggestedTalEvents.Add(talEvent);
					} else {
						ServiceFactory.Instance.LogService.WLog("GetMyEvents: Unable to fetch event with id=" + eventId.ToString() + " from database", LogTag.GENERAL);
						return null;
					}
				}
			}

			return new TALMyEvents {
				SuggestedTalEvents = suggestedTalEvents,
				BookedTalEvents = bookedTalEvents,
				PreBookedTalEvents = myEventIds.PreBookedTalEvents?.ToList() ?? new List<TALEventPreBooking>(),
				DataTimestamp = myEventIds.DataTimestamp,
			};
		}

		public async Task DeleteMyEventsAsync()
		{
			await DeleteObjectAsync<TALMyEventIds>(TALMyEventsPath);
		}
        #endregion
		// TALTodaysEvents
        #region TALTodaysEvents
        
        public async Task<IEnumerable<int>> GetTodaysEventsIdsAsync()
        {
            var talTodaysEventIds = await GetObjectAsync<TALEventIds>(TALTodaysEventsPath);
            if (talTodaysEventIds == null) {
                return null;
            }

			return talTodaysEventIds.EventIds;
        }

		public async Task SaveTodaysEventsAsync(TALTodaysEvents talTodaysEvents)
		{
			// An empty list skips the batch save but still writes an index with no IDs, so a later
			// read returns an empty TALTodaysEvents rather than null.
			if (talTodaysEvents.Events.Count > 0)
			{
				await DAOFactory.Instance.TALEventDao.SaveEventsAsync(talTodaysEvents.Events);
			}
			var talEventIds = new TALEventIds
			{
				EventIds = talTodaysEvents.Events.Select(x => x.EventId).ToList(),
			};

			await SaveObjectAsync<TALEventIds>(talEventIds, TALTodaysEventsPath);
		}
        
		public async Task<TALTodaysEvents> GetTodaysEventsAsync()
		{
			var todaysEventIds = await GetObjectAsync<TALEventIds>(TALTodaysEventsPath);
			if (todaysEventIds == null) {
				return null;
			}

			var todaysEvents = new List<TALEvent>();

			if (todaysEventIds.EventIds != null) {
				foreach (var eventId in todaysEventIds.EventIds) {
					var talEvent = await GetEventByIdAsync(eventId);
					if (talEvent != null) {
						todaysEvents.Add(talEvent);
					} else {
						ServiceFactory.Instance.LogService.WLog("GetTodaysEvents: Unable to fetch event with id=" + eventId.ToString() + " from database", LogTag.GENERAL);
						// All or nothing, as in GetMyEventsAsync: one missing event file makes the
						// whole result null.
						return null;
					}
				}
			}

			return new TALTodaysEvents {
				Events = todaysEvents,
				DataTimestamp = todaysEventIds.DataTimestamp,
			};
		}
        
		public async Task DeleteTodaysEventsAsync()
        {
            await DeleteObjectAsync<TALEventIds>(TALTodaysEventsPath);
        }
        #endregion
        public override async Task CleanOnLogoutAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    // TAL is the parent of every path in this class and also of the file used by
                    // TALSpecialNeedSemestersDao. Errors are reported and not rethrown.
                    DeleteDirectoryAtPath("TAL");
                }
                catch (Exception e)
                {
                    ReportUtil.Report(e);
                }
            });
        }
    }
}
