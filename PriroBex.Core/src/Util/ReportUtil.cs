using System;
using System.Runtime.CompilerServices;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;

namespace PriroBex.Core.Util
{
    public static class ReportUtil
    {
        /// <summary>
        /// Logs an exception with its severity and the place it was reported from; the Caller attributes fill
        /// in the calling method, file and line.
        /// </summary>
        public static void Report(this Exception exception, Severity severity = Severity.Error, [CallerMemberName] string location = "",
             [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var logService = ServiceFactory.Instance.LogService;
            var message = string.Format("{0} in {1} ({2}:{3})", severity, location, sourceFilePath, sourceLineNumber);
            switch (severity)
            {
                case Severity.Debug:
                    logService.DLog(message + ": " + exception);
                    break;
                case Severity.Info:
                    logService.ILog(message, exception);
                    break;
                case Severity.Warning:
                    logService.WLog(message, exception);
                    break;
                default:
                    logService.ELog(message, exception);
                    break;
            }
        }

        /// <summary>Queues a request of the campus-bus client for the request log sent to the backend.</summary>
        public static void ReportCBClient(string url, int statusCode, long elapsedMilliseconds, Exception exception)
        {
            ServiceFactory.Instance.ReportService.ReportRequestAsync(url, statusCode, elapsedMilliseconds, exception).Forget();
        }

        /// <summary>Queues a location lookup for the request log sent to the backend.</summary>
        public static void ReportLocationUsage(string caller, bool success, long elapsedMilliseconds, int timeout)
        {
            ServiceFactory.Instance.ReportService.ReportLocationAsync(caller, success, elapsedMilliseconds, timeout).Forget();
        }
    }
}
