/*
 * Holds the user's schedule URL as a single settable string.
 */
namespace PriroBex.Core.Model
{
	public class ScheduleUserPreferences
	{
		public string ScheduleUrl { get; set; }
	}
}
