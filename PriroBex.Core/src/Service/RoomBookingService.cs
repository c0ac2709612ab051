/*
 * Finds, books and unbooks study rooms through the room booking gateway, and loads or saves the
 * search filter through the DAO. FindRoomsAsync calls FindRoomsInternalAsync, which reads the
 * stored or default filter and picks one of three gateway queries: free-text search, search near a
 * position, or search by campuses and buildings. For the near search without a supplied position,
 * the device position comes from GetLocationCachedAsync and GetLocationAsync, and the last
 * position found is kept in two fields shared across calls. Every gateway call except GetRoomAsync
 * first awaits the connectivity check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Gateway;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using Plugin.Geolocator;
using Xamarin.Forms;
using AlbeNor.Model.API.StudentRoomBooking;

namespace PriroBex.Core.Service
{
	public class RoomBookingService
	{
		/// <summary>
		/// Last position found and when it was found; read by GetLocationCachedAsync to skip a
		/// fresh lookup or to fall back after a failed one.
		/// </summary>
		private Location _LastLocation;
		private DateTime _LastLocationDT;

		/// <summary>
		/// Converts the internal result into a StudentRoomCollection; with no API result the
		/// collection is empty, and if the API results list is null, Rooms ends up null.
		/// </summary>
		public async Task<StudentRoomCollection> FindRoomsAsync(int offset, int limit, Location location)
		{
			FindRoomsInternalResult coreResult = await FindRoomsInternalAsync(offset, limit, location);
			var apiResult = coreResult?.ApiResult;
			var roomCollection = new StudentRoomCollection();
			List<StudentRoom> rooms = new List<StudentRoom>();
			if (apiResult != null)
			{
				rooms = apiResult.results?.Select(r => r.ToStudentRoom()).ToList();
				var rs = apiResult.metadata.resultset;
				// More pages exist when this page ends before the total; e.g. offset 20, count 10,
				// total 35 gives 30 < 35, so HasMore is true.
				roomCollection.HasMore = (rs.offset + rs.count < rs.totalResultCount);
				roomCollection.NoRoomsForLocationTooFarAway = apiResult.metadata?.customResult?.FindRoomsResultCode == FindRoomsResultCode.ErrorNoRoomsForLocationTooFarAway;
				// Hands back the position actually used, so a caller can pass it in again when
				// paging instead of looking it up again.
				roomCollection.Location = coreResult.Location;
			}
			roomCollection.Rooms = rooms;

			return roomCollection;
		}

		/// <summary>
		/// Throws FailedToGetLocationException when a near search needs a position and none can be
		/// had.
		/// </summary>
		private async Task<FindRoomsInternalResult> FindRoomsInternalAsync(int offset, int limit, Location location)
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();

			var config = await ServiceFactory.Instance.ConfigService.GetRoomBookingConfigAsync();

			var filter = await GetFilterAsync();
			if (filter == null)
			{
				return new FindRoomsInternalResult
				{
					ApiResult = new GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult>(new List<StudentRoomDTO>())
				};
			}

			var buildings = filter.FilteredBuildings;
			// A campus counts as fully matched when none of its buildings is in the building
			// filter, or all of them are. E.g. campus A with buildings X and Y: filter [X] skips
			// A, while [X, Y] or [] adds it. A partly selected campus is thus left to the building
			// list alone.
			var campusesFullyMatched = new List<string>();
			foreach (var campus in filter.FilteredCampuses)
			{
				var buildingInCampus = config.Buildings.Where(b => b.CampusName == campus);
				if (buildingInCampus.Any(b => buildings.Contains(b.Name)))
				{
					if (!buildingInCampus.All(b => buildings.Contains(b.Name)))
					{
						continue;
					}
				}
				campusesFullyMatched.Add(campus);
			}

			// The date is passed only for the Specified day filter; any other day filter sends
			// null.
			string dayFilter = null;
			if (filter.DayFilter == RoomBookingFilterDay.Specified.ToString())
			{
				dayFilter = filter.SpecifiedStartDate;
			}

			GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult> apiResult;
			if (!string.IsNullOrEmpty(filter.SearchTerm))
			{
				// Changes only this loaded filter object, so the availability filter below is
				// skipped for text searches; the stored filter is not saved here.
				filter.ShowOnlyAvailableRooms = false; // For UX sanity
				apiResult = await GatewayFactory.Instance.RoomBookingGateway.GetRoomsAsync(
					filter.SearchTerm,
					dayFilter,
					filter.BookingLength,
					filter.SpecifiedStartTime,
					offset,
					limit);
			}
			else if (filter.ShowRoomsNearMe)
			{
				if (location == null)
				{
					// Allows 5 s on iOS and 8 s elsewhere, and reuses a position found within the
					// last 15 s.
					var normalTimeout = Device.RuntimePlatform == Device.iOS ? 5000 : 8000;
					GetLocationResult locationResult = await GetLocationCachedAsync(normalTimeout, 15);
					if (locationResult.Location == null)
					{
						// Falls back to a generic message when no specific error was set, e.g.
						// when no location permission is granted and no recent cached position
						// exists.
						throw new FailedToGetLocationException(locationResult.ErrorMessage ?? RoomBookingResources.Error_GetLocationReturnedAnErrorError);
					}
					location = locationResult.Location;
				}
				apiResult = await GatewayFactory.Instance.RoomBookingGateway.GetRoomsAsync(
					location.Latitude,
					location.Longitude,
					dayFilter,
					filter.BookingLength,
					filter.SpecifiedStartTime,
					offset,
					limit);
			}
			else
			{
				apiResult = await GatewayFactory.Instance.RoomBookingGateway.GetRoomsAsync(
					campusesFullyMatched,
					buildings,
					dayFilter,
					filter.BookingLength,
					filter.SpecifiedStartTime,
					offset,
					limit);
			}

			// Removes rooms the API flagged as not matching the query, applied after the gateway
			// call, so a page may hold fewer than limit rooms.
			if (filter.ShowOnlyAvailableRooms)
			{
				apiResult.results = apiResult.results
					.Where(r => !r.DoesNotMatchQuery)
					.ToList();
			}

			return new FindRoomsInternalResult { ApiResult = apiResult, Location = location };
		}

		public async Task<StudentRoom> GetRoomAsync(string extId)
		{
			StudentRoomDTO roomDto = await GatewayFactory.Instance.RoomBookingGateway.GetRoomAsync(extId);
			return roomDto?.ToStudentRoom();
		}

		/// <summary>
		/// A cached position younger than cacheDelaySeconds is reused without a lookup. On a failed
		/// or missing lookup, a cached position under 15 minutes old is still returned, while
		/// Success stays false and ErrorMessage keeps the failure message.
		/// </summary>
		private async Task<GetLocationResult> GetLocationCachedAsync(int timeout, double cacheDelaySeconds)
		{
			bool isCrudeLocationEnabled = ServiceFactory.Instance.PermissionService.IsCrudeLocationEnabled();
			bool isPreciseLocationEnabled = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled();
			// Starts as true when either permission is granted; only a thrown lookup sets it to
			// false.
			bool didSucceed = isCrudeLocationEnabled || isPreciseLocationEnabled;

			var now = DateTime.Now;

			Location location = null;

			string error = null;
			if (isCrudeLocationEnabled || isPreciseLocationEnabled)
			{
				if (_LastLocation != null)
				{
					// Measured from the start of this call, not from after the lookup.
					var diff = now - _LastLocationDT;
					if (diff.TotalSeconds < cacheDelaySeconds)
					{
						location = _LastLocation;
					}
				}
				if (location == null)
				{
					try
					{
						ServiceFactory.Instance.LogService.DLog("Trying to find location, timeout=" + timeout + "ms", LogTag.GENERAL);
						location = await GetLocationAsync(timeout);
						if (location != null)
						{
							_LastLocation = location;
							// Only non-null positions refresh the cache, so a null result leaves
							// the older entry in place for the fallback below.
							_LastLocationDT = DateTime.Now;
						}
					}
					catch (TaskCanceledException)
					{
						ServiceFactory.Instance.LogService.WLog("Failed to find location: Timeout", LogTag.GENERAL);
						didSucceed = false;
						error = RoomBookingResources.Error_GetLocationTookTooLongError;
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.WLog("Failed to find location: " + ex.Message, ex, LogTag.GENERAL);
						didSucceed = false;
						error = RoomBookingResources.Error_GetLocationReturnedAnErrorError;
					}
				}
			}

			// With no cached position, MaxValue makes the 15-minute test fail, so nothing is
			// substituted.
			var cachedDiffMinutes = _LastLocation == null ? double.MaxValue : (now - _LastLocationDT).TotalMinutes;
			if (location == null && _LastLocation != null && cachedDiffMinutes < 15)
			{
				location = _LastLocation;
			}

			return new GetLocationResult()
			{
				Location = location,
				Success = didSucceed,
				ErrorMessage = error,
			};
		}

		private async Task<PriroBex.Core.Model.Location> GetLocationAsync(int timeout = 4000)
		{
			var isPreciseLocationPermissionEnabled = ServiceFactory.Instance.PermissionService.IsPreciseLocationEnabled();

			// https://github.com/jamesmontemagno/GeolocatorPlugin
			var locator = CrossGeolocator.Current;
			// The plugin's desired accuracy is in metres: 100 with precise permission, 1000 with
			// only crude permission.
			locator.DesiredAccuracy = isPreciseLocationPermissionEnabled ? 100 : 1000;
			var sw = Stopwatch.StartNew();
			Plugin.Geolocator.Abstractions.Position position;
			try
			{
				position = await locator.GetPositionAsync(timeout, null, false);
				sw.Stop();
				ReportUtil.ReportLocationUsage("RoomBooking", true, sw.ElapsedMilliseconds, timeout);
			}
			catch (Exception)
			{
				// Usage is reported on failure too, with the elapsed time so far, before the
				// exception is rethrown to GetLocationCachedAsync.
				ReportUtil.ReportLocationUsage("RoomBooking", false, sw.ElapsedMilliseconds, timeout);
				throw;
			}
			ServiceFactory.Instance.LogService.DLog($"Position lat/lon={0d.ToString(CultureInfo.InvariantCulture)},{0d.ToString(CultureInfo.InvariantCulture)} acc={position.Accuracy} took {sw.ElapsedMilliseconds}ms", LogTag.GENERAL);
			return new PriroBex.Core.Model.Location(position.Latitude, position.Longitude);
		}

		public async Task<StudentRoomBookingResult> BookAsync(string roomExtId, int? bookingId, DateTime start, DateTime end)
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();

			// Times are sent as invariant local wall-clock text without offset, e.g.
			// "yyyy-MM-ddTHH:mm:ss".
			var bookingDto = new StudentRoomBookingDTO
			{
				BookingId = bookingId, // If null, a new booking. If given, means: Update!
				RoomExtId = roomExtId,
				StartDateTimeString = start.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss", CultureInfo.InvariantCulture),
				EndDateTimeString = end.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss", CultureInfo.InvariantCulture),
				Comment = ""
			};

			var response = await GatewayFactory.Instance.RoomBookingGateway.BookAsync(bookingDto);
			// Returns null when the response, its metadata or the custom result is missing.
			var bookResult = response?.metadata?.customResult?.ToStudentRoomBookingResult();
			return bookResult;
		}

		public async Task<StudentRoomUnbookingResult> UnbookAsync(string roomExtId, int? bookingId)
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();

			var bookingDto = new StudentRoomBookingDTO
			{
				BookingId = bookingId,
				RoomExtId = roomExtId
			};

			var response = await GatewayFactory.Instance.RoomBookingGateway.UnbookAsync(bookingDto);
			// Returns null when the response, its metadata or the custom result is missing.
			var unbookResult = response?.metadata?.customResult?.ToStudentRoomUnbookingResult();
			return unbookResult;
		}

		public async Task<List<StudentRoomBooking>> GetMyBookingsAsync()
		{
			await ServiceFactory.Instance.ConnectivityService.CheckConnectivityAsync();
			var bookings = await GatewayFactory.Instance.RoomBookingGateway.GetBookingsAsync();
			// Null when the gateway returns no list.
			var result = bookings?.Select(r => r.ToStudentRoomBooking()).ToList();
			return result;
		}

		/// <summary>
		/// Returns the stored filter when one exists; otherwise builds a default that is not saved
		/// until SaveFilterAsync is called.
		/// </summary>
		public async Task<RoomBookingFilter> GetFilterAsync()
		{
			RoomBookingFilter result = null;
			if (DAOFactory.Instance.RoomBookingDao.HasRoomBookingFilter())
			{
				result = await DAOFactory.Instance.RoomBookingDao.GetRoomBookingFilterAsync();
			}
			if (result == null)
			{
				var config = await ServiceFactory.Instance.ConfigService.GetRoomBookingConfigAsync();

				result = new RoomBookingFilter
				{
					DayFilter = RoomBookingFilterDay.Anyday.ToString(),
					TimeFilter = RoomBookingFilterTime.Anytime.ToString(),
					SpecifiedStartTime = config?.BookingNotAfterHourOfDay ?? -1,
					BookingLength = 1,
					FilteredCampuses = new List<string>(),
					FilteredBuildings = new List<string>(),
					ShowOnlyAvailableRooms = true
				};
			}
			else
			{
				DateTime specifiedDate;
				// A stored date that fails to parse as yyyy-MM-dd is left as it is.
				if (RoomBookingFilterDay.Specified.ToString() == result.DayFilter &&
						DateTime.TryParseExact(result.SpecifiedStartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out specifiedDate))
				{
					var today = DateTime.Now.Date;
					if (specifiedDate < today)
					{
						// Previously (typically) browsed date has past - reset to the default: "Anyday"
						result.DayFilter = RoomBookingFilterDay.Anyday.ToString();
						result.SpecifiedStartDate = null;
					}
				}
			}
			return result;
		}

		public async Task SaveFilterAsync(RoomBookingFilter filter)
		{
			await DAOFactory.Instance.RoomBookingDao.SaveRoomBookingFilterAsync(filter);
		}
	}

	/// <summary>
	/// Just a wrapper for remotely effecting results pertaining to the location (GetLocationResult excepted since it is lower level)
	/// </summary>
	class FindRoomsInternalResult
	{
		/// <summary>
		/// Raw gateway response, with results already narrowed when only available rooms are shown.
		/// </summary>
		public GenericRestResponseDTO<StudentRoomDTO, FindRoomsResult> ApiResult { get; set; }
		/// <summary>
		/// Position used for a near search; null for the other search kinds.
		/// </summary>
		public Location Location { get; set; }
	}

	/// <summary>
	/// Just a wrapper for remotely effecting results pertaining to the location (FindRoomsInternalResult excepted since it is higher level)
	/// </summary>
	class GetLocationResult
	{
		public Location Location { get; set; }
		/// <summary>
		/// False when no location permission is granted or the lookup threw, even if a cached
		/// position is returned.
		/// </summary>
		public bool Success { get; set; }
		/// <summary>
		/// Set only when the lookup threw; null otherwise.
		/// </summary>
		public string ErrorMessage { get; set; }
	}
}
