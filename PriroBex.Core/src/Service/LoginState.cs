/*
 * The possible states of a login, from Unknown to LoggedIn.
 */
namespace PriroBex.Core.Service
{
    public enum LoginState
    {
        Unknown,
        Failed,
        NotLoggedIn,
        RenewLogonToken,
        LoggedIn
    }
}
