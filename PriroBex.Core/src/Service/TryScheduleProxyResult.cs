/*
 * Outcome of a schedule proxy attempt, with connectivity errors kept apart from temporary ones.
 */
namespace PriroBex.Core.Service
{
    public enum TryScheduleProxyResult
    {
        Success = 0,
        ConnectivityError = 1,
        TemporaryError = 2,
        UnknownError = 3
    }
}
