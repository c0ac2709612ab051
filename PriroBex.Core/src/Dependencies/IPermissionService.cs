/*
 * Checks location and calendar permissions. The check and request methods report their outcome
 * through a completion callback, not a return value, and the calendar callback also passes a
 * string.
 */
using System;

namespace PriroBex.Core.Dependencies
{
	public interface IPermissionService
	{
		void CheckLocationPermission(CheckLocationMessages messages, Action<bool> completion);

		bool IsPreciseLocationEnabled ();
		bool IsCrudeLocationEnabled ();

		// Calendar

		bool IsCalendarPermissionDenied ();

		bool IsCalendarPermissionEnabled ();
		void RequestCalendarPermission(CheckCalendarMessages messages, Action<bool, string> completion);
	}
}
