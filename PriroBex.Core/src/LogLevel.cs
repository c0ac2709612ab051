/*
 * Logging levels numbered 0 (DEBUG) to 5, with NONE as the highest value.
 */
namespace PriroBex.Core
{
	public enum LogLevel
	{
		DEBUG,
		INFO,
		WARN,
		ERROR,
		FATAL,
		NONE
	}
}
