/*
 * Implements the request-tracker callback, writing each finished request's name and duration
 * through the injected log service under the HTTP tag.
 */
using Evdevan.Campusbuss.Client;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Gateway
{
    internal class  CampusbussClientLogger : ICampusbussClientRequestTracker
    {
        ILogService Log;

        public CampusbussClientLogger(ILogService log)
        {
            Log = log;
        }

        public void DidCompleteRequest(string name, long timeElapsedMs)
        {
            // For name "Stops" and 42, this logs "CampusbussClient::DidCompleteRequest, Stops, 42
            // ms".
            Log.DLog($"CampusbussClient::DidCompleteRequest, {name}, {timeElapsedMs} ms", LogTag.HTTP);
        }
    }
}
