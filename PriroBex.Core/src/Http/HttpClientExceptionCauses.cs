/*
 * Classifies why an HTTP request failed, from a lost connection to an outdated app.
 */
namespace PriroBex.Core.Http
{
    public enum HttpClientExceptionCauses
    {
        ConnectionLost,
        Error_401_Unauthorized,
        Timeout,
        Cancelled,
        OutdatedApp,
        Unknown,
        UnexpectedHttpError
    }
}
