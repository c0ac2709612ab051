/*
 * A test double for TALService. It runs the real save of special-needs student ids and then
 * rewrites the result to cycle through seven outcomes, one per call. The returned event is edited
 * so its ids and permissions match the faked code. When the event is a concrete TALEvent, it is
 * then saved through the TAL event DAO, so later reads see the faked outcome.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using PriroBex.Core.Model;
using PriroBex.Core.DataAccess;

namespace PriroBex.Core.Service
{
	public class TestTALService : TALService, ITALService
	{
		public TestTALService ()
		{
		}

		/// <summary>
		/// Static, so every instance shares one cycle, and the counter is never reset while the
		/// process runs.
		/// </summary>
		private static int callCount = 0;

		public override async Task<TALSaveSpecialNeedsResult> SaveSpecialNeedStudentIdsForEvent <T> (T talEvent, List<int> specialNeedStudentIds) {
			TALSaveSpecialNeedsResult result = await base.SaveSpecialNeedStudentIdsForEvent<T>(talEvent, specialNeedStudentIds);
			// Post-increment means the first call gets case 0, the seventh gets case 6 and the
			// eighth wraps back to 0.
			switch (TestTALService.callCount++ % 7) {
			case 0:
				result.ResultCode = TALSaveSpecialNeedsResultCode.Saved;
				break; 
			case 1:
				result.ResultCode = TALSaveSpecialNeedsResultCode.WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved;
				// The saved ids are replaced only when some exist, so an empty list stays empty.
				if (result.TalEvent.SavedSpecialNeedStudentIds.Count() > 0) {
					result.TalEvent.SavedSpecialNeedStudentIds = new int[] {1950};
				}
				break;
			case 2:
				result.ResultCode = TALSaveSpecialNeedsResultCode.ErrorExaminationIsClosedForBooking;
				if (result.TalEvent.SavedSpecialNeedStudentIds.Count() > 0) {
					result.TalEvent.SavedSpecialNeedStudentIds = new int[] {1950};
				}
				result.TalEvent.CanSeeSpecialNeeds = true;
				result.TalEvent.CanEditSpecialNeeds = false;
				break;
			case 3:
				result.ResultCode = TALSaveSpecialNeedsResultCode.ErrorExaminationIsCancelled;
				result.TalEvent.SavedSpecialNeedStudentIds = new int[] { };
				// IsCancelled exists only on the concrete TALEvent type, so other event types skip
				// this flag.
				if (result.TalEvent is TALEvent) {
					(result.TalEvent as TALEvent).IsCancelled = true;
				}
				result.TalEvent.CanSeeSpecialNeeds = false;
				result.TalEvent.CanEditSpecialNeeds = false;
				break;
			case 4:
				result.ResultCode = TALSaveSpecialNeedsResultCode.ErrorNoBooking;
				result.TalEvent.SavedSpecialNeedStudentIds = new int[] { };
				result.TalEvent.CanSeeSpecialNeeds = false;
				result.TalEvent.CanEditSpecialNeeds = false;
				break;
			case 5:
				result.ResultCode = TALSaveSpecialNeedsResultCode.ErrorNoSpecialNeedsTimePeriod;
				result.TalEvent.SavedSpecialNeedStudentIds = new int[] { };
				result.TalEvent.CanSeeSpecialNeeds = false;
				result.TalEvent.CanEditSpecialNeeds = false;
				break;
			case 6:
				result.ResultCode = TALSaveSpecialNeedsResultCode.InternalError;
				result.TalEvent.SavedSpecialNeedStudentIds = new int[] {1950};
				break;
			}

			// Only concrete TALEvent instances are persisted, and any other event type keeps the
			// faked changes in memory only.
			if (result.TalEvent != null && result.TalEvent is TALEvent) {
				await DAOFactory.Instance.TALEventDao.SaveEventAsync(result.TalEvent as TALEvent);
			}
				
			return result;
		
		}

	}
}
