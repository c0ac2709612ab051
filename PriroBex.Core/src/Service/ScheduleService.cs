/*
 * Keeps a student's schedule selections ("my criteria") in step between the local store and the
 * server, runs course event and student group searches, and caches the downloaded calendar.
 * Gateway search results are converted into Schema view objects and marked Selected or
 * HalfSelected against the criteria held in the local store. Edited criteria are turned back into
 * criterion DTOs and uploaded, either forced or through a delayed background save. The unforced
 * save only calls the server when the working copy differs from the stored server copy, and a
 * successful save is followed by fetching the schedule URL into user preferences. One semaphore
 * serialises all access to the stored criteria, and separate semaphores guard the calendar cache,
 * the URL fetch and the URL save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Gateway;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using AlbeNor.Model.API.Cal;
using AlbeNor.Model.API.Schema;

using SBCampus = AlbeNor.Model.API.Schema.SBCampus;
using SBCriterionDTO = AlbeNor.Model.API.Schema.SBCriterionDTO;
using SBCriteriaDTO = AlbeNor.Model.API.Schema.SBCriteriaDTO;
using SBCriterionCourseEventDTO = AlbeNor.Model.API.Schema.SBCriterionCourseEventDTO;
using SBCriterionStudentGroupDTO = AlbeNor.Model.API.Schema.SBCriterionStudentGroupDTO;
using SBStudentGroupDTO = AlbeNor.Model.API.Schema.SBStudentGroupDTO;

namespace PriroBex.Core.Service
{
	public class ScheduleService
	{
		#region schedule

		/// <summary>
		/// Time of the last successful download, read from the settings service clock; null until
		/// the first download and again after logout, which forces GetScheduleAsync to download.
		/// </summary>
		DateTime? _ScheduleDataTimestamp;
		/// <summary>
		/// Last downloaded calendar, handed to callers as this same list instance while it is
		/// fresh, or as a fallback when a download fails.
		/// </summary>
		List<SchemaCalEvent> _ScheduleData = new List<SchemaCalEvent>();
		/// <summary>
		/// Serialises reads and writes of the two cache fields above between GetScheduleAsync and
		/// CleanOnLogoutAsync.
		/// </summary>
		SemaphoreSlim _ScheduleDataLock = new SemaphoreSlim (1);

		#endregion

		/// <summary>
		/// Async mutex with a count of one around every read or write of the stored criteria;
		/// SemaphoreSlim is not reentrant, so code that already holds it must call only helpers
		/// that do not wait on it again.
		/// </summary>
		readonly SemaphoreSlim MyCriteriaLock = new SemaphoreSlim (1);
		/// <summary>
		/// Lets only one schedule URL request run at a time.
		/// </summary>
		SemaphoreSlim GetScheduleUrlLock = new SemaphoreSlim (1);
		/// <summary>
		/// Serialises the load, change and write of user preferences in SaveScheduleUrlAsync.
		/// </summary>
		SemaphoreSlim SaveScheduleUrlLock = new SemaphoreSlim (1);

		#region Data lifecycle

		/// <summary>
		/// Resets the schedule controller first and then clears the cache under its lock, so a
		/// concurrent GetScheduleAsync sees either the old data or an empty cache without a
		/// timestamp, and the next call downloads afresh.
		/// </summary>
		public async Task CleanOnLogoutAsync()
		{
			// reset Schedule controller
			await ScheduleController.Instance.CleanOnLogoutAsync ();

			// reset _ScheduleData
			try {
				await _ScheduleDataLock.WaitAsync ();
				_ScheduleDataTimestamp = null;
				// A new list is assigned rather than the old one cleared, so lists already
				// returned by GetScheduleAsync keep their content.
				_ScheduleData = new List<SchemaCalEvent> ();
			} finally {
				_ScheduleDataLock.Release ();
			}
		}

		#endregion

		#region Search course events

		/// <summary>
		/// Runs one paged search and marks each hit against the stored criteria: Selected when the
		/// stored course event with the same ExtID is selected, HalfSelected when any stored
		/// student group selects it explicitly or implicitly. A null response yields an empty
		/// collection with HasMore false.
		/// </summary>
		public async Task<SchemaCourseEventCollection> SearchCourseEvents (string searchTerm, long offset, long limit)
		{
			var  searchResponseDto = await PerformSearchCourseEventsInternalAsync (searchTerm, offset, limit);

			SchemaCourseEventCollection courseEventCollection = new SchemaCourseEventCollection ();
			var courseEvents = new List<SchemaCourseEventWithGroups> ();
			bool hasMore = false;
			if (searchResponseDto != null) {
				// A response with null results is treated as an empty page, but the HasMore check
				// still reads its metadata.
				var searchResults = searchResponseDto.results != null ? searchResponseDto.results.ToList () : new List<SBCourseEventWithGroupsDTO> ();
				courseEvents = SBCourseEventDTOsToSchemaCourseEvents<SBCourseEventWithGroupsDTO, SchemaCourseEventWithGroups> (searchResults, null);

				// update selected status on search result
				var allCourseEvents = await GetMyCourseEventsAsync();

				// Get all user selected groups
				var usedStudentGroups = await GetMyStudentGroupsAsync ();
				// With no stored course events every result keeps the flags set by conversion,
				// which are false because null criteria were passed.
				if (allCourseEvents != null) {
					foreach (SchemaCourseEventWithGroups courseEvent in courseEvents) {
						SchemaCourseEventWithGroups selectedCourseInSearchResult = allCourseEvents.Where (ce => ce.ExtID.Equals (courseEvent.ExtID)).FirstOrDefault ();
						courseEvent.Selected = selectedCourseInSearchResult != null && selectedCourseInSearchResult.Selected;
						courseEvent.HalfSelected = usedStudentGroups != null && usedStudentGroups.Exists (g => g.IsCourseEventSelectedOrImplicitelySelected (courseEvent));
					}
				}

				// should return a boolean in the DTO
				hasMore = searchResponseDto.metadata.resultset.count == limit;
			} 
			// HasMore is true only when the page holds exactly limit items, e.g. limit 20 and 20
			// results gives true and 19 gives false.
			courseEventCollection.CourseEvents = courseEvents;
			courseEventCollection.HasMore = hasMore;

			return courseEventCollection;

		}

		/// <summary>
		/// Runs the connectivity check before the gateway call; anything either of them throws
		/// reaches the caller of the search unchanged.
		/// </summary>
		private async Task<GenericRestResponseDTO<SBCourseEventWithGroupsDTO, object>> PerformSearchCourseEventsInternalAsync (string searchTerm, long offset, long limit)
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync ();
			return await GatewayFactory.Instance.ScheduleGateway.PeformSearchCourseEventsAsync (searchTerm, offset, limit);
		}
		#endregion

		#region Search student groups

		/// <summary>
		/// Same flow as SearchCourseEvents with the roles swapped: a group is Selected when the
		/// stored group with its ExtID is selected, and HalfSelected when any stored course event
		/// selects it explicitly or implicitly.
		/// </summary>
		public async Task<SchemaStudentGroupCollection> SearchStudentGroups (string searchTerm, long offset, long limit)
		{
			var searchResponseDto = await PerformSearchStudentGroupsInternalAsync (searchTerm, offset, limit);

			SchemaStudentGroupCollection studentGroupCollection = new SchemaStudentGroupCollection ();
			List<SchemaStudentGroupWithCourseEvents> studentGroups = new List<SchemaStudentGroupWithCourseEvents> ();
			bool hasMore = false;
			if (searchResponseDto != null) {
				var searchResults = searchResponseDto.results != null ? searchResponseDto.results.ToList () : new List<SBStudentGroupWithCourseEventsDTO> ();
				studentGroups = SBStudentGroupDTOsToSchemaStudentGroups<SBStudentGroupWithCourseEventsDTO, SchemaStudentGroupWithCourseEvents> (searchResults, null);

				// update selected status on search result
				var allCourseEvents = await GetMyCourseEventsAsync();

				// Get all user selected groups
				var usedStudentGroups = await GetMyStudentGroupsAsync ();

				// Flags are only set when stored groups exist; with none, every result stays
				// unselected even if course events are stored.
				if (usedStudentGroups != null) {
					foreach (SchemaStudentGroupWithCourseEvents studentGroup in studentGroups) {
						SchemaStudentGroupWithCourseEvents selectedGroup = usedStudentGroups.Where (ce => ce.ExtID.Equals (studentGroup.ExtID)).FirstOrDefault ();
						studentGroup.Selected = selectedGroup != null && selectedGroup.Selected;
						studentGroup.HalfSelected = allCourseEvents != null && allCourseEvents.Exists (c => c.IsStudentGroupSelectedOrImplicitelySelected (studentGroup));
					}
				}


				// should return a boolean in the DTO
				var topMostGroups = studentGroups.Count (g => !g.IsSubGroup);
				// Only top-level groups count toward the page size, e.g. limit 20 with 20
				// top-level groups and 5 subgroups gives 25 results and HasMore true.
				hasMore = topMostGroups == limit;
			} 
			studentGroupCollection.StudentGroups = studentGroups;
			studentGroupCollection.HasMore = hasMore;
			return studentGroupCollection;

		}

		private async Task<GenericRestResponseDTO<SBStudentGroupWithCourseEventsDTO, object>> PerformSearchStudentGroupsInternalAsync (string searchTerm, long offset, long limit)
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync ();
			return await GatewayFactory.Instance.ScheduleGateway.PeformSearchStudentGroupsAsync (searchTerm, offset, limit);
		}
		#endregion

		#region My criteria

		/// <summary>
		/// Holds the criteria lock only for the one DAO read, so the searches read course events
		/// and student groups in two separate lock sessions; returns null when nothing is stored.
		/// </summary>
		private async Task<List<SchemaCourseEventWithGroups>> GetMyCourseEventsAsync()
		{
			try {
				await MyCriteriaLock.WaitAsync ();
				var myCriteria = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaAsync ();
				return myCriteria != null ? myCriteria.CourseEvents : null;
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Student group counterpart of GetMyCourseEventsAsync, with the same locking and null
		/// result.
		/// </summary>
		private async Task<List<SchemaStudentGroupWithCourseEvents>> GetMyStudentGroupsAsync()
		{
			try {
				await MyCriteriaLock.WaitAsync ();
				var myCriteria = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaAsync ();
				return myCriteria != null ? myCriteria.StudentGroups : null;
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Raised with null EventArgs after a background save has changed the criteria on the
		/// server.
		/// </summary>
		public event EventHandler<EventArgs> MyCriteriaUpdated;

		/// <summary>
		/// Prefers the stored criteria and only synchronises with the server when none are stored;
		/// it calls the body variant because this method already holds the non-reentrant lock.
		/// </summary>
		public async Task<SchemaMyCriteria> GetMyCriteriaFromDbOrDownloadAsync ()
		{
			try {
				await MyCriteriaLock.WaitAsync ();

				SchemaMyCriteria myCriteria = null;
				if (DAOFactory.Instance.ScheduleDao.HasMyCriteria ()) {
					myCriteria = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaAsync ();
				} else {
					myCriteria = await SynchronizeMyCriteriaBodyAsync ();
				}
				return myCriteria;
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Writes only the local working copy; the stored server copy is untouched, so a later
		/// SaveMyCriteriaAsync sees the difference and uploads it.
		/// </summary>
		public async Task SaveMyCriteriaToDbAsync (SchemaMyCriteria myCriteria)
		{
			try {
				await MyCriteriaLock.WaitAsync ();

				await DAOFactory.Instance.ScheduleDao.SaveMyCriteriaAsync (myCriteria);	
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Locked public entry point to the synchronisation logic below.
		/// </summary>
		public async Task<SchemaMyCriteria> SynchronizeMyCriteriaAsync ()
		{
			try {
				await MyCriteriaLock.WaitAsync ();

				return await SynchronizeMyCriteriaBodyAsync ();
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Must run with MyCriteriaLock held. With nothing stored it downloads, and download
		/// failures propagate. With stored criteria, ShouldRefreshObject chooses between reusing
		/// them and downloading; whenever LastModified has a value the stored copy is returned and
		/// a background save is started instead of a download.
		/// </summary>
		private async Task<SchemaMyCriteria> SynchronizeMyCriteriaBodyAsync ()
		{
			SchemaMyCriteria myCriteria = null;

			SchemaMyCriteria myCriteriaFromDb = null;
			if (DAOFactory.Instance.ScheduleDao.HasMyCriteria ()) {
				myCriteriaFromDb = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaAsync ();
			}
			if (myCriteriaFromDb == null) {
				myCriteria = await DownloadAndSaveMyCriteriaAsync ();
			} else {
				if (myCriteriaFromDb.ShouldRefreshObject ()) {
					// the saved criteria is sync'ed with the server
					if (myCriteriaFromDb.LastModified.HasValue) {
						myCriteria = myCriteriaFromDb;
						// Not awaited: the save waits 800 ms and then waits on MyCriteriaLock,
						// which this call chain still holds, so awaiting it here would deadlock.
						TrySaveCriteriaAsync ().Forget ();
					} else {
						try {
							myCriteria = await DownloadAndSaveMyCriteriaAsync ();
						} catch (HttpClientException e) {
							// Connection, timeout, unknown and unexpected HTTP failures are logged
							// as a warning and fall back to the stored criteria; every other cause
							// is rethrown to the caller.
							switch (e.Cause) {
							case HttpClientExceptionCauses.ConnectionLost:
							case HttpClientExceptionCauses.Timeout:
							case HttpClientExceptionCauses.Unknown:
							case HttpClientExceptionCauses.UnexpectedHttpError:
								HttpUtil.HandleExceptionAfterHttpRequest (e, Severity.Warning);
								myCriteria = myCriteriaFromDb;
								break;
							default:
								throw e;
							}
						}
					}
				} else { // if the saved selections is not saved on the server, save them
					// Without LastModified no save is started and the stored copy is returned as
					// is.
					if (myCriteriaFromDb.LastModified.HasValue) {
						TrySaveCriteriaAsync ().Forget ();
					}

					myCriteria = myCriteriaFromDb;
				}
			}
			return myCriteria;
		}

		/// <summary>
		/// Downloads the criteria and stores the converted result both as working copy and as
		/// server copy, so both sides of CountDiffWith start from the same object. Callers must
		/// hold MyCriteriaLock; the URL save takes its own lock, so no semaphore is waited on
		/// twice.
		/// </summary>
		private async Task<SchemaMyCriteria> DownloadAndSaveMyCriteriaAsync ()
		{
			var myCriteriaDto = await DownloadMyCriteriaAsync ();

			SchemaMyCriteria myCriteria = SBStudentGroupAndCourseEventsDTOToSchemaMyCriteria (myCriteriaDto);

			await DAOFactory.Instance.ScheduleDao.SaveMyCriteriaAsync (myCriteria);

			await DAOFactory.Instance.ScheduleDao.SaveMyCriteriaFromServerAsync (myCriteria);

			// the schedule URL comes with the same response
			if (!string.IsNullOrEmpty (myCriteriaDto.ScheduleUrlKey)) {
				// Uses the same format as GetScheduleUrlAsync, putting the key after the proxy
				// base.
				await SaveScheduleUrlAsync (String.Format (scheduleUrlFormat, proxyBaseUrl, myCriteriaDto.ScheduleUrlKey));
			}

			return myCriteria;
		}

		/// <summary>
		/// Uploads the working copy when it differs from the stored server copy or when force is
		/// set, then replaces both stored copies with the server's answer. Returns false only in
		/// the unforced no-difference case, and a null working copy counts as zero differences.
		/// With force and no stored criteria the DTO is sent with Criteria null.
		/// </summary>
		public async Task<bool> SaveMyCriteriaAsync (bool force = false)
		{
			try {
				await MyCriteriaLock.WaitAsync ();
				var myCriteriaFromDb = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaAsync ();
				var myCriteriaFromServer = await DAOFactory.Instance.ScheduleDao.GetMyCriteriaFromServerAsync ();
				// E.g. one course deselected since the last upload gives a non-zero count and an
				// upload; a count of zero with force false returns before any network call.
				if ((myCriteriaFromDb != null ? myCriteriaFromDb.CountDiffWith (myCriteriaFromServer) : 0) == 0 && !force) {//nothing to save
					return false;
				} else {
					var criteriaDto = new SBCriteriaDTO {
						Criteria = BuildCriteriaFromViewModel (myCriteriaFromDb)
					};
					await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync ();
					var myCriteriaDto = await GatewayFactory.Instance.ScheduleGateway.SaveMyCriteriaAsync (criteriaDto);

					// rebuild local objects
					SchemaMyCriteria myCriteria = SBStudentGroupAndCourseEventsDTOToSchemaMyCriteria (myCriteriaDto);
					// Storing the server's answer as both copies resets the difference to zero
					// from the server's view, including any selections the server added or
					// dropped.
					await DAOFactory.Instance.ScheduleDao.SaveMyCriteriaAsync (myCriteria);
					await DAOFactory.Instance.ScheduleDao.SaveMyCriteriaFromServerAsync (myCriteria);
					return true;
				}
			} finally {
				MyCriteriaLock.Release ();
			}
		}

		/// <summary>
		/// Produces one criterion per selected course event and one per selected student group,
		/// skipping entries that yield no criterion. Returns null for null input and an empty list
		/// when nothing is selected. The converters it calls can set Selected to true on the passed
		/// objects.
		/// </summary>
		public List<SBCriterionDTO> BuildCriteriaFromViewModel (SchemaMyCriteria myCriteria)
		{
			if (myCriteria == null) {
				return null;
			}

			var criteria = new List<SBCriterionDTO> ();

			// for all selected subjects, create a criterion DTO
			if (myCriteria.CourseEvents != null) {
				foreach (var courseEvent in myCriteria.CourseEvents) {
					SBCriterionDTO criterion = SchemaCourseEventWithGroupsToSBCriterionDTO (courseEvent);
					if (criterion != null) {// can be null
						criteria.Add (criterion);
					}
				}
			}

			// for all selected student groups, create a criterion DTO
			if (myCriteria.StudentGroups != null) {
				foreach (var studentGroup in myCriteria.StudentGroups) {
					var criterion = SchemaStudentGroupWithCourseEventsToSBCriterionDTO (studentGroup);
					if (criterion != null) {// can be null
						criteria.Add (criterion);
					}
				}
			}

			return criteria;
		}

		/// <summary>
		/// Connectivity check, then gateway call; failures of either propagate to the callers.
		/// </summary>
		private async Task<SBStudentGroupAndCourseEventsDTO> DownloadMyCriteriaAsync ()
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync ();
			return await GatewayFactory.Instance.ScheduleGateway.GetMyCriteriaStudentGroupsAndCourseEventsAsync ();
		}

		/// <summary>
		/// Returns at once; errors are logged inside TrySaveCriteriaAsync rather than thrown.
		/// </summary>
		public void TrySaveCriteria()
		{
			TrySaveCriteriaAsync ().Forget ();
		}

		/// <summary>
		/// Each call waits 800 ms and then runs an unforced save, so a burst of changes is uploaded
		/// by whichever call's delay ends after them, and later calls find no difference and return
		/// false. Only a real change raises MyCriteriaUpdated and starts a URL fetch; every
		/// exception is logged and swallowed.
		/// </summary>
		private async Task TrySaveCriteriaAsync()
		{
			try {
				// we don't want to send a server request after every selection/deselection
				// instead, we can wait for a short while and then save all the selection/deselections in one server request
				await Task.Delay (800);

				var changed = await SaveMyCriteriaAsync (force: false);
				// if there were changes, raise event
				if (changed && MyCriteriaUpdated != null) {
					MyCriteriaUpdated.Invoke (this, null);
				}

				if (changed) {
					// Started without awaiting, after SaveMyCriteriaAsync has already released the
					// criteria lock.
					TryFetchUrl ();
				}
			} catch (Exception e) {
				ServiceFactory.Instance.LogService.WLog ($"TrySaveCriteriaAsync failed with error: {e.Message}", e, LogTag.GENERAL);
			}
		}

		#endregion

		#region Schedule URL

		/// <summary>
		/// Returns at once; TryFetchUrlAsync logs its own failures.
		/// </summary>
		public void TryFetchUrl ()
		{
			TryFetchUrlAsync ().Forget ();
		}

		/// <summary>
		/// A null URL from GetScheduleUrlAsync is still saved, replacing any stored URL with null.
		/// </summary>
		private async Task TryFetchUrlAsync ()
		{
			try {
				var url = await GetScheduleUrlAsync ();
				await SaveScheduleUrlAsync (url);
			} catch (Exception e) {
				ServiceFactory.Instance.LogService.WLog ($"TryFetchUrlAsync failed with error: {e.Message}", e, LogTag.GENERAL);
			}
		}

		/// <summary>
		/// With force true SaveMyCriteriaAsync returns true whenever it returns, so the URL is
		/// fetched unless the save throws. Save errors still propagate to the caller; only errors
		/// from fetching or storing the URL are swallowed.
		/// </summary>
		public async Task SaveCriteriaAndFetchUrlSilentAsync ()
		{
			bool changed = await SaveMyCriteriaAsync (force: true);
			if (changed) {
				try {
					var scheduleUrl = await GetScheduleUrlAsync ();
					await SaveScheduleUrlAsync (scheduleUrl);
				} catch (Exception) {
					// don't throw an user visible exception
				}
			}
		}

		/// <summary>
		/// Every failure propagates here, and the returned URL, which can be null, has already been
		/// stored.
		/// </summary>
		public async Task<string> SaveCriteriaAndFetchUrlAsync ()
		{
			await SaveMyCriteriaAsync (force: true);
			var scheduleUrl = await GetScheduleUrlAsync ();
			await SaveScheduleUrlAsync (scheduleUrl);
			return scheduleUrl;
		}

		#endregion

		#region Schedule URL & Download, data access

		/// <summary>
		/// Placeholder 0 takes the base address and placeholder 1 the key or URL part returned by
		/// the server.
		/// </summary>
		const string scheduleUrlFormat = "{0}scheduleproxy/v1/ical/{1}";
		const string proxyBaseUrl = "https://schedule-proxy.example/api/";

		/// <summary>
		/// Asks the gateway for the schedule URL part and wraps it in the proxy format, or returns
		/// null when the gateway returns null. No connectivity check runs before this call, unlike
		/// the search and criteria calls.
		/// </summary>
		private async Task<string> GetScheduleUrlAsync ()
		{

			try {
				await GetScheduleUrlLock.WaitAsync ();

				SBGetScheduleUrlResponse scheduleUrlResponse = await GatewayFactory.Instance.ScheduleGateway.GetScheduleUrlAsync (true);
				if (scheduleUrlResponse != null) {
					return String.Format (scheduleUrlFormat, proxyBaseUrl, scheduleUrlResponse.ScheduleUrl);

				}
				return null;
			} finally {
				GetScheduleUrlLock.Release ();
			}
		}

		/// <summary>
		/// Loads or creates the preferences, sets the URL and writes them back under its own lock.
		/// A null or empty URL is stored as well but leaves HasBuiltSchema unchanged; this method
		/// only ever sets it to true.
		/// </summary>
		private async Task SaveScheduleUrlAsync (string scheduleUrl)
		{

			try {
				await SaveScheduleUrlLock.WaitAsync ();

				ScheduleUserPreferences preferences;
				if (DAOFactory.Instance.ScheduleDao.HasUserPreferences ()) {
					preferences = await DAOFactory.Instance.ScheduleDao.GetUserPreferencesAsync ();
				} else {
					preferences = new ScheduleUserPreferences ();
				}
				preferences.ScheduleUrl = scheduleUrl;
				await DAOFactory.Instance.ScheduleDao.SaveUserPreferencesAsync (preferences);


				// Once we have an URL, the user can switch to build shedule mode
				if (!string.IsNullOrEmpty (scheduleUrl)) {
					ServiceFactory.Instance.FeatureService.HasBuiltSchema = true;
				}

			} finally {
				SaveScheduleUrlLock.Release ();
			}
		}

		#endregion

		#region Schedule proxy functionality

		/// <summary>
		/// Passes the URL straight to the gateway with no connectivity check or locking.
		/// </summary>
		public async Task<TryScheduleProxyResult> TryScheduleProxy (string url)
		{
			return await GatewayFactory.Instance.ScheduleGateway.TryScheduleProxyWithUrl (url);
		}

		#endregion

		#region Prefs

		/// <summary>
		/// Synchronous read of the stored URL; returns null when no preferences exist or the DAO
		/// returns none.
		/// </summary>
		public string GetScheduleUrlFromDb()
		{
			ScheduleUserPreferences preferences = null;
			if (DAOFactory.Instance.ScheduleDao.HasUserPreferences ()) {
				preferences = DAOFactory.Instance.ScheduleDao.GetUserPreferences ();
			}

			if (preferences == null) {
				return null;
			}
			return preferences.ScheduleUrl;
		}

		#endregion

		#region Read My Schedule

		/// <summary>
		/// Serves the in-memory calendar while it is under 10 minutes old, otherwise downloads.
		/// When the download fails, data under 2 hours old is returned after an info log, else the
		/// exception is rethrown. E.g. 5 minutes old is returned as is; 60 minutes old triggers a
		/// download and returns the old data if it fails; 150 minutes old rethrows the failure.
		/// Both ages are measured from now, read once before the download.
		/// </summary>
		public async Task<List<SchemaCalEvent>> GetScheduleAsync ()
		{
			try {
				await _ScheduleDataLock.WaitAsync ();

				var now = ServiceFactory.Instance.SettingsService.CurrentDateTime;
				if (_ScheduleDataTimestamp.HasValue) {
					// If data is normal aged:
					// Don't download again and return _ScheduleData
					if ((now - _ScheduleDataTimestamp.Value).TotalMinutes < 10) {
						return _ScheduleData;
					}
				}

				try {
					_ScheduleData = await DownloadScheduleAsync ();
					// The timestamp is taken after the download completes and only on success, so
					// after failed attempts the old time stays and the 2-hour window keeps
					// running.
					_ScheduleDataTimestamp = ServiceFactory.Instance.SettingsService.CurrentDateTime;
					return _ScheduleData;
				} catch (Exception e) {
					// If exception occurs, but data is young:
					// Don't propagate exception, #just log
					// End return _ScheduleData
					if (_ScheduleDataTimestamp.HasValue) {
						if ((now - _ScheduleDataTimestamp.Value).TotalHours < 2) {
							ServiceFactory.Instance.LogService.ILog ("Failed to download schedule", e, LogTag.GENERAL);							
							return _ScheduleData;
						}
					}
					throw e;
				}


			} finally {
				_ScheduleDataLock.Release ();
			}
		}

		/// <summary>
		/// Maps each calendar event to a SchemaCalEvent with start, end, location, summary and
		/// description; a null response or result list gives an empty list, which GetScheduleAsync
		/// then caches like any other result.
		/// </summary>
		private async Task<List<SchemaCalEvent>> DownloadScheduleAsync ()
		{
			GenericRestResponseDTO<CalEvent,object> scheduleResponse = await GatewayFactory.Instance.ScheduleGateway.GetScheduleAsync (false);
			List<SchemaCalEvent> schedule = new List<SchemaCalEvent> ();
			if (scheduleResponse != null && scheduleResponse.results != null) {
				foreach (CalEvent calEvent in scheduleResponse.results) {
					schedule.Add (new SchemaCalEvent () {
						Start = calEvent.StartDateTime (),
						End = calEvent.EndDateTime (),
						Location = calEvent.Location,
						Summary = calEvent.Summary,
						Description = calEvent.Description
					});
				}
			}
			return schedule;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Builds the local criteria from a server response. Course events are kept only when their
		/// status is Linked or Proposed or when a course-first saved criterion names them; all
		/// student groups are kept. A null DTO gives empty lists.
		/// </summary>
		private SchemaMyCriteria SBStudentGroupAndCourseEventsDTOToSchemaMyCriteria (SBStudentGroupAndCourseEventsDTO myCriteriaDto)
		{
			var courseEvents = new List<SchemaCourseEventWithGroups> ();
			if (myCriteriaDto != null && myCriteriaDto.CourseEvents != null) {
				List<string> selectedCourseExtIds = new List<string> ();
				if (myCriteriaDto.SavedCriteria != null) {
					// Takes the ExtId of the first course event of each course-first criterion;
					// SchemaCourseEventWithGroupsToSBCriterionDTO builds such criteria with
					// exactly one course event.
					selectedCourseExtIds = myCriteriaDto.SavedCriteria
						                                        .Where (x => 
							x.IsGroupFirst == false
					)
						                                        .Select (x => 
							x.CriterionCourseEvents.First ().ExtId
					)
						                                        .ToList ();
				}
				var courseEventDtos = myCriteriaDto.CourseEvents
					                                   .Where (x => ((x.Status != null) && (SBCourseEventStatus.Linked.Equals (x.Status) || SBCourseEventStatus.Proposed.Equals (x.Status))) || selectedCourseExtIds.Contains (x.ExtID))
					                                   .ToList ();
				// SavedCriteria is passed so each kept course event gets its Selected flag from
				// the matching criteria.
				courseEvents = SBCourseEventDTOsToSchemaCourseEvents<SBCourseEventWithGroupsDTO, SchemaCourseEventWithGroups> (courseEventDtos, myCriteriaDto.SavedCriteria);
			}

			var studentGroups = new List<SchemaStudentGroupWithCourseEvents> ();
			if (myCriteriaDto != null && myCriteriaDto.StudentGroups != null) {
				studentGroups = SBStudentGroupDTOsToSchemaStudentGroups<SBStudentGroupWithCourseEventsDTO, SchemaStudentGroupWithCourseEvents> (myCriteriaDto.StudentGroups, myCriteriaDto.SavedCriteria);
			}

			foreach (var courseEvent in courseEvents) {
				// half selected flag is set here, because it is not part of the DTO result from the server
				courseEvent.HalfSelected = studentGroups.Exists (g => g.IsCourseEventSelectedOrImplicitelySelected (courseEvent));
			}
			foreach (var studentGroup in studentGroups) {
				// Runs after every course event and group is built, so each group's own update
				// sees complete data.
				studentGroup.UpdateHalfSelected ();
			}

			return new SchemaMyCriteria { CourseEvents = courseEvents, StudentGroups = studentGroups };
		}

		/// <summary>
		/// Converts each DTO and adds it as U; a conversion that returns null or a type other than
		/// U adds a null entry. A null DTO list gives an empty list. parentGroup is passed on to
		/// pick leaf creation and group-scoped criteria matching.
		/// </summary>
		private List<U> SBCourseEventDTOsToSchemaCourseEvents<T, U> (IList<T> courseEventDtos, List<SBCriterionDTO> criteria, SchemaStudentGroup parentGroup = null) where T : SBCourseEventDTO where U : SchemaCourseEvent
		{
			var courseEvents = new List<U> ();
			if (courseEventDtos != null) {
				foreach (var courseEventDto in courseEventDtos) {
					U courseEvent = SBCourseEventDTOToSchemaCourseEvent (courseEventDto, criteria, parentGroup) as U;
					courseEvents.Add (courseEvent);
				}
			}
			return courseEvents;
		}

		/// <summary>
		/// Without parentGroup the course event is matched against course criteria by its ExtID;
		/// with parentGroup a criterion must pair that group's ExtID with this course's ExtID.
		/// Labels join code and name with a space, e.g. code X1 and name Physics give X1 Physics.
		/// </summary>
		private SchemaCourseEvent SBCourseEventDTOToSchemaCourseEvent (SBCourseEventDTO courseEventDto, List<SBCriterionDTO> criteria, SchemaStudentGroup parentGroup = null)
		{
			if (courseEventDto == null) {
				return null;
			}

			// construct the 'display' labels
			string courseLabelSV = courseEventDto.CourseCode + " " + courseEventDto.CourseNameSv;
			string courseLabelEN = courseEventDto.CourseCode + " " + courseEventDto.CourseNameEn;

			// treat courses with a valid registration (status is set)
			// as 'selected' and lock the UI to denote this state
			// before it applies to both subjects and groups, hence
			// the handling is in this common code
			bool isCourseFromRegistrations = 
				               (courseEventDto.Status != null 
				                   && (SBCourseEventStatus.Linked.Equals (courseEventDto.Status)
				               || SBCourseEventStatus.Proposed.Equals (courseEventDto.Status)));
			
			// look for matching criteria
			bool selected = false;
			// With null criteria, as in search results, the object starts unselected and the
			// search methods set the flags afterwards.
			if (criteria != null) {
				if (parentGroup == null) {
					foreach (var criterion in criteria) {
						// selected course
						if (criterion.IsCriterionCourseEventWithExtId (courseEventDto.ExtID)) {
							selected = true;
							break;
						}
					}
				} else {
					foreach (var criterion in criteria) {
						// selected group course
						if (criterion.IsCriterionStudentGroupCourseEvent (parentGroup.ExtID, courseEventDto.ExtID)) {
							selected = true;
							break;
						}
					}
				}
			}


			// construct object
			SchemaCourseEvent courseEvent = null;
			// The DTO type, not parentGroup, decides the class: a with-groups DTO always becomes
			// SchemaCourseEventWithGroups, and any other becomes a leaf linked to parentGroup,
			// which can be null.
			if (courseEventDto is SBCourseEventWithGroupsDTO) {//top level course event
				courseEvent = new SchemaCourseEventWithGroups ();
			} else {//course event on leaf level
				courseEvent = new SchemaCourseEventLeaf ();
				((SchemaCourseEventLeaf)courseEvent).ParentStudentGroup = parentGroup;
			}

			courseEvent.ExtID = courseEventDto.ExtID;
			courseEvent.CourseCode = courseEventDto.CourseCode;
			courseEvent.CourseNameSV = courseEventDto.CourseNameSv;
			courseEvent.CourseNameEN = courseEventDto.CourseNameEn;
			courseEvent.Semester = courseEventDto.Semester;
			courseEvent.Campus = CampusToString (courseEventDto.Campus);
			courseEvent.CommentSV = courseEventDto.CommentSv;
			courseEvent.CommentEN = courseEventDto.CommentEn;
			courseEvent.StartWeek = courseEventDto.StartWeek;
			courseEvent.EndWeek = courseEventDto.EndWeek;
			courseEvent.CourseTime = courseEventDto.CourseTime;
			courseEvent.Form = courseEventDto.Form;
			courseEvent.Pace = courseEventDto.Pace;
			courseEvent.SemesterOrder = courseEventDto.SemesterOrder;
			courseEvent.Turn = courseEventDto.Turn;
			courseEvent.HasBookings = courseEventDto.HasBookings;

			courseEvent.CourseLabelSV = courseLabelSV;
			courseEvent.CourseLabelEN = courseLabelEN;
			courseEvent.IsCourseFromRegistrations = isCourseFromRegistrations;
			courseEvent.Selected = selected;

			// subjects can contain groups
			if (courseEventDto is SBCourseEventWithGroupsDTO) {
				var courseEventWithGroupsDto = courseEventDto as SBCourseEventWithGroupsDTO;
				var courseEventWithGroups = courseEvent as SchemaCourseEventWithGroups;
				// Recurses into the group converter with this course as parent, so its groups
				// become leaves matched by course-scoped criteria from the same list.
				var studentGroups = SBStudentGroupDTOsToSchemaStudentGroups<SBStudentGroupDTO, SchemaStudentGroup> (courseEventWithGroupsDto.StudentGroups, criteria, courseEventWithGroups);

				courseEventWithGroups.StudentGroups = studentGroups;
				courseEventWithGroups.HasGroups = courseEventWithGroups.StudentGroups != null && courseEventWithGroups.StudentGroups.Count > 0;
			}
			return courseEvent;
		}

		/// <summary>
		/// Converts the DTOs, then links parents and children by GroupId and ParentGroupId within
		/// this one list; a parent missing from the list leaves ParentStudentGroup null. The
		/// linking compares every pair, so n groups cost n squared checks.
		/// </summary>
		private List<U> SBStudentGroupDTOsToSchemaStudentGroups<T, U> (IList<T> studentGroupDtos, List<SBCriterionDTO> criteria, SchemaCourseEvent parentCourse = null)
			where T : SBStudentGroupDTO where U : SchemaStudentGroup
		{
			var studentGroups = new List<U> ();
			if (studentGroupDtos != null) {
				foreach (var studentGroupDto in studentGroupDtos) {
					var studentGroup = SBStudentGroupDTOToSchemaStudentGroup (studentGroupDto, criteria, parentCourse) as U;
					studentGroups.Add (studentGroup);
				}

				// establish links between parent and child groups - not sure this code is really needed
				foreach (var studentGroup in studentGroups) {
					studentGroup.ParentStudentGroup = studentGroups.FirstOrDefault (g => g.GroupId == studentGroup.ParentGroupId);
					studentGroup.ChildStudentGroups = studentGroups.Where (g => g.ParentGroupId == studentGroup.GroupId).ToList<SchemaStudentGroup> ();
				}
			}
			return studentGroups;
		}

		/// <summary>
		/// Top-level groups match group criteria by ExtId, and groups under a course match criteria
		/// pairing that course with the group. Labels put the name first and the code after a
		/// comma, e.g. Group A, G1, and fall back to the code alone when the name is empty.
		/// </summary>
		private SchemaStudentGroup SBStudentGroupDTOToSchemaStudentGroup (SBStudentGroupDTO studentGroupDto, List<SBCriterionDTO> criteria, SchemaCourseEvent parentCourse = null)
		{

			// construct object
			SchemaStudentGroup studentGroup = null;
			if (studentGroupDto is SBStudentGroupWithCourseEventsDTO) {//group on top level
				studentGroup = new SchemaStudentGroupWithCourseEvents ();
			} else {//group on leaf level (not sure if this one really exists. If not, SBStudentGroupDTO can be used instead in the places where it's called)
				studentGroup = new SchemaStudentGroupLeaf ();
				((SchemaStudentGroupLeaf)studentGroup).ParentCourseEvent = parentCourse;
			}

			// look for matching criteria
			bool selected = false;
			if (criteria != null) {
				if (parentCourse == null) {//group on top level
					foreach (var criterion in criteria) {
						// selected group
						if (criterion.IsCriterionStudentGroupWithExtId (studentGroupDto.ExtId)) {
							selected = true;
							break;
						}
					}
				} else {//group on leaf level
					foreach (var criterion in criteria) {
						// selected course group
						if (criterion.IsCriterionCourseEventStudentGroup (parentCourse.ExtID, studentGroupDto.ExtId)) {
							selected = true;
							break;
						}
					}
				}
			}

			studentGroup.ExtID = studentGroupDto.ExtId;
			studentGroup.GroupCode = studentGroupDto.GroupCode;
			studentGroup.GroupNameEN = studentGroupDto.GroupNameEn;
			studentGroup.GroupNameSV = studentGroupDto.GroupNameSv;
			studentGroup.GroupLabelEN = !string.IsNullOrEmpty (studentGroupDto.GroupNameEn)
				                        ? $"{studentGroupDto.GroupNameEn}, {studentGroupDto.GroupCode}"
				                        : studentGroupDto.GroupCode;
			studentGroup.GroupLabelSV = !string.IsNullOrEmpty (studentGroupDto.GroupNameSv)
				                        ? $"{studentGroupDto.GroupNameSv}, {studentGroupDto.GroupCode}"
				                        : studentGroupDto.GroupCode;
			studentGroup.IsSubGroup = studentGroupDto.IsSubGroup;
			studentGroup.IsRegisteredOnProgram = studentGroupDto.IsRegisteredOnProgram;
			studentGroup.Selected = selected;
			studentGroup.GroupId = studentGroupDto.GroupId;
			studentGroup.ParentGroupId = studentGroupDto.ParentGroupId;

			// for top level groups, we can have course events attached. Leaf level groups don't
			if (studentGroupDto is SBStudentGroupWithCourseEventsDTO) {
				var studentGroupWithCourseEventsDto = studentGroupDto as SBStudentGroupWithCourseEventsDTO;
				var studentGroupWithCourseEvents = studentGroup as SchemaStudentGroupWithCourseEvents;
				var courseEvents = new List<SchemaCourseEvent> ();
				if (studentGroupWithCourseEventsDto.CourseEvents != null) {
					courseEvents = SBCourseEventDTOsToSchemaCourseEvents<SBCourseEventDTO, SchemaCourseEvent> (studentGroupWithCourseEventsDto.CourseEvents, criteria, studentGroupWithCourseEvents);
				}
				int nrOfSelectedSubjects = courseEvents.Count (ce => ce.Selected);
				// A selected group with no selected course event gets all its course events
				// selected; this pairs with SchemaStudentGroupWithCourseEventsToSBCriterionDTO,
				// which sends a group with every course selected as a criterion without course
				// events.
				if (studentGroup.Selected && nrOfSelectedSubjects == 0) {
					// if the group has been selected previously from the criteria list
					// then select all subjects (#chk)
					foreach (var courseEvent in courseEvents) {
						courseEvent.Selected = true;
					}
				}
				studentGroupWithCourseEvents.CourseEvents = courseEvents;
			}

			return studentGroup;
		}

		/// <summary>
		/// Builds a course-first criterion, or null when neither the course event nor any of its
		/// groups is selected. E.g. 3 groups with 2 selected gives a criterion listing those 2; all
		/// 3 selected, or no groups at all, gives an empty group list.
		/// </summary>
		private SBCriterionDTO SchemaCourseEventWithGroupsToSBCriterionDTO (SchemaCourseEventWithGroups courseEventWithGroups)
		{
			var criterionStudentGroups = new List<SBCriterionStudentGroupDTO> ();
			bool groupSelected = false;
			bool groupSelectedFromAll = true;
			if (courseEventWithGroups.StudentGroups != null) {
				foreach (var studentGroup in courseEventWithGroups.StudentGroups) {
					groupSelectedFromAll = groupSelectedFromAll && studentGroup.Selected;
					if (studentGroup.Selected) {
						groupSelected = true;
						var criterionStudentGroup = new SBCriterionStudentGroupDTO {
							ExtId = studentGroup.ExtID,
							DisplayNameEn = studentGroup.GroupLabelEN,
							DisplayNameSv = studentGroup.GroupLabelSV,
							GroupCode = studentGroup.GroupCode,
							IsSubGroup = studentGroup.IsSubGroup
						};
						criterionStudentGroups.Add (criterionStudentGroup);
					}
				}
			}

			// the course event is not selected, and there are no child student groups selected
			// just return null
			// restriction: on group level, the only parameter that can be selected is a group
			if (!courseEventWithGroups.Selected) {
				if (!groupSelected) {
					return null;
				}
				// A selected group marks the course event itself as selected on the working-copy
				// object; BuildCriteriaFromViewModel does not write that back to the store.
				courseEventWithGroups.Selected = true;
			}

			// if all groups are selected, ignore them, since the criterion contains a course event without groups
			// so all groups are selected by default. This ensures correct behaviour also if new student groups are added later
			if (groupSelectedFromAll) {
				criterionStudentGroups.Clear ();
			}

			var courseEvent = new SBCriterionCourseEventDTO {
				ExtId = courseEventWithGroups.ExtID,
				DisplayNameSv = courseEventWithGroups.CourseNameSV,
				DisplayNameEn = courseEventWithGroups.CourseNameEN
			};
			var courseEvents = new List<SBCriterionCourseEventDTO> ();
			courseEvents.Add (courseEvent);

			var criterionDto = new SBCriterionDTO {
				IsGroupFirst = false,
				CriterionCourseEvents = courseEvents,
				CriterionStudentGroups = criterionStudentGroups
			};
			return criterionDto;
		}

		/// <summary>
		/// Group-first counterpart: null when neither the group nor any course event is selected, a
		/// selected course event marks the group selected, and the course list is emptied when
		/// every course event is selected or there are none. E.g. 4 courses with 1 selected send
		/// just that 1.
		/// </summary>
		private SBCriterionDTO SchemaStudentGroupWithCourseEventsToSBCriterionDTO (SchemaStudentGroupWithCourseEvents studentGroupWithCourseEvents)
		{
			var criterionCourseEvents = new List<SBCriterionCourseEventDTO> ();
			bool subjectSelected = false;
			bool allCoursesSelected = true;
			if (studentGroupWithCourseEvents.CourseEvents != null) {
				foreach (var courseEvent in studentGroupWithCourseEvents.CourseEvents) {
					allCoursesSelected = allCoursesSelected && courseEvent.Selected;
					if (courseEvent.Selected) {
						subjectSelected = true;
						var criterionCourseEvent = new SBCriterionCourseEventDTO {
							ExtId = courseEvent.ExtID,
							DisplayNameSv = courseEvent.CourseNameSV,
							DisplayNameEn = courseEvent.CourseNameEN
						};
						criterionCourseEvents.Add (criterionCourseEvent);
					}
				}
			}

			// the group is not selected, and there are no child subjects selected
			// just return null
			// restriction: on top-level, the only parameter that can be selected is a group
			if (!studentGroupWithCourseEvents.Selected) {
				if (!subjectSelected) {
					return null;
				}
				studentGroupWithCourseEvents.Selected = true;
			}

			// if all subjects are selected, ignore them, since the criterion contains a group
			// so if all subjects are selected by default. This ensures correct behaviour also if new subjects are added later
			if (allCoursesSelected) {
				criterionCourseEvents.Clear ();
			}

			var studentGroup = new SBCriterionStudentGroupDTO {
				ExtId = studentGroupWithCourseEvents.ExtID,
				DisplayNameEn = studentGroupWithCourseEvents.GroupLabelEN,
				DisplayNameSv = studentGroupWithCourseEvents.GroupLabelSV,
				GroupCode = studentGroupWithCourseEvents.GroupCode,
				IsSubGroup = studentGroupWithCourseEvents.IsSubGroup
			};
			var criterionStudentGroups = new List<SBCriterionStudentGroupDTO> ();
			criterionStudentGroups.Add (studentGroup);

			var criterionDto = new SBCriterionDTO {
				IsGroupFirst = true,
				CriterionCourseEvents = criterionCourseEvents,
				CriterionStudentGroups = criterionStudentGroups
			};
			return criterionDto;
		}

		/// <summary>
		/// Maps the five known campus values to long display labels; any other value gives the
		/// unknown-campus label.
		/// </summary>
		private string CampusToString (SBCampus campus)
		{
			if (SBCampus.Valla.Equals (campus)) {
				return PriroBexResources.Label_CampusVallaLong;
			} else if (SBCampus.US.Equals (campus)) {
				return PriroBexResources.Label_CampusUSLong;
			} else if (SBCampus.Norrkoping.Equals (campus)) {
				return PriroBexResources.Label_CampusNorrkopingLong;
			} else if (SBCampus.Malmsten.Equals (campus)) {
				return PriroBexResources.Label_CampusMalmstenLong;
			} else if (SBCampus.Vadstena.Equals (campus)) {
				return PriroBexResources.Label_CampusVadstenaLong;
			} 
			return PriroBexResources.Label_CampusUnknownLong;
		}

		#endregion
	}
}
