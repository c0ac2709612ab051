/*
 * Logs at debug, info, warning and error levels, tagging each message with a LogTag that defaults
 * to GENERAL. Every level except debug also has an overload that takes an exception.
 */
using System;

namespace PriroBex.Core.Dependencies
{
    public enum LogTag
    {
        HTTP,
        SECURITY,
        GENERAL
    }

    public interface ILogService
    {
		void DLog(string message, LogTag tag = LogTag.GENERAL);
		void ILog(string message, LogTag tag = LogTag.GENERAL);
		void ILog(string message, Exception e, LogTag tag = LogTag.GENERAL);
		void WLog(string message, LogTag tag = LogTag.GENERAL);
		void WLog(string message, Exception e, LogTag tag = LogTag.GENERAL);
		void ELog(string message, LogTag tag = LogTag.GENERAL);
		void ELog(string message, Exception e, LogTag tag = LogTag.GENERAL);
    }
}
