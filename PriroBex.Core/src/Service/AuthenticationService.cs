/*
 * Tracks whether the user is signed in. It keeps a long-lived user token as UTF-8 bytes in
 * platform secure storage and a short-lived logon token only in memory. InitLogginAsync holds a
 * one-slot semaphore while PerformInitLogginAsync reads storage, renews an empty logon token
 * through the auth gateway and confirms the outcome with the config service's whoami call. Sign-in
 * saves the gateway's tokens. Sign-out revokes and deletes the user token, then clears other
 * services and data stores.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Xamarin.Forms;

using PriroBex.Core.Dependencies;
using PriroBex.Core.Gateway;
using PriroBex.Core.Http;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Util;

namespace PriroBex.Core.Service
{
	public class AuthenticationService
	{
		/// <summary>
		/// The stored value is the UTF-8 bytes of the user token.
		/// </summary>
		public const string UserTokenStorageKey = "se.evdevan.prirobex.student.UserToken";
		
        /// <summary>
        /// One slot: serializes changes to _LoginState and _LogonToken. SemaphoreSlim is not
        /// reentrant, so code that holds it must not wait on it again.
        /// </summary>
        private SemaphoreSlim LoginStateLock = new SemaphoreSlim(1);

        private string _LogonToken = null;
        private LoginState _LoginState = LoginState.Unknown;

		public AuthenticationService ()
		{
		}
        
        /// <summary>
        /// Answers from cached state without waiting on the lock. LoggedIn and RenewLogonToken
        /// count as signed in and NotLoggedIn does not; any other state falls back to whether a
        /// user token is stored.
        /// </summary>
        public bool IsLoggedIn() {
            if (this._LoginState == LoginState.LoggedIn) {
                return true;
            }
            if (this._LoginState == LoginState.RenewLogonToken) {
                return true;
            }
            if (this._LoginState == LoginState.NotLoggedIn) {
                return false;
            }

            return SecureStorage.Contains(AuthenticationService.UserTokenStorageKey);
        }

		public async Task<Boolean> IsLoggedInAsync() {
            return await InitLogginAsync();
		}

        private async Task<Boolean> InitLogginAsync(Boolean preventLoop = false) {
            try
            {
                await LoginStateLock.WaitAsync();
                return await PerformInitLogginAsync(preventLoop);
            } finally {
                LoginStateLock.Release();
            }
        }

		/// <summary>
		/// Callers must hold LoginStateLock. Outcomes are built in locals; _LogonToken is written
		/// before the whoami call and _LoginState last, except on the 401 path, which returns
		/// early. Example: a stored user token and no cached logon token lead to a renewal, then
		/// whoami. If whoami reports unauthenticated and preventLoop is false, one
		/// invalidate-and-renew pass runs with preventLoop true, so the recursion stops there.
		/// </summary>
		private async Task<Boolean> PerformInitLogginAsync(Boolean preventLoop = false) {
            var newLoginState = LoginState.Unknown;
            var isLoggedIn = false;
            // Starting from the cached token means a renewal happens only when none is held.
            var logonToken = this._LogonToken;
            var getWhoami = false;
			if (SecureStorage.Contains (AuthenticationService.UserTokenStorageKey) == false) {
                logonToken = null;
                newLoginState = LoginState.NotLoggedIn;
                isLoggedIn = false;
                getWhoami = true;
			} else {
				var tokenData = SecureStorage.Retrieve (UserTokenStorageKey);
				var userToken = Encoding.UTF8.GetString (tokenData, 0, tokenData.Length);
				if (String.IsNullOrWhiteSpace (userToken)) {
                    logonToken = null;
                    newLoginState = LoginState.NotLoggedIn;
                    isLoggedIn = false;
                    getWhoami = true;
				} else if (String.IsNullOrWhiteSpace (logonToken)) {
					try {
                        logonToken = await RenewLogonTokenAsync(userToken);
                        newLoginState = LoginState.LoggedIn;
                        isLoggedIn = true;
                        getWhoami = true;
					} catch (Exception e) {
                        // A 401 means the stored user token is rejected, so the user is signed
                        // out. LogoutFromBackendAsync is used because LogoutAsync would wait on
                        // the lock already held here.
                        if(e is HttpClientException && (e as HttpClientException).Cause == HttpClientExceptionCauses.Error_401_Unauthorized) {
                            await LogoutFromBackendAsync();
                            return false;
                        } 
                        ServiceFactory.Instance.LogService.WLog("IsLoggedInAsync: RenewLogonTokenAsync failed", e, LogTag.SECURITY);
				        HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);

						// Other renewal failures keep the user counted as signed in, with state
						// Failed, and skip whoami.
						logonToken = null;
                        newLoginState = LoginState.Failed;
						isLoggedIn = true;
						getWhoami = false;
					}
				} else {
                    isLoggedIn = true;
                    getWhoami = true;
                }
			}

            this._LogonToken = logonToken;
			if (getWhoami) {
				try {
                    var whoami = await ServiceFactory.Instance.ConfigService.GetWhoamiAsync(getWhoami);
					if (isLoggedIn && whoami.IsAuthenticated == false && preventLoop == false) {
						// Token could be invalid, lets try to revoke and renew it
						isLoggedIn = await InvalidateLogonTokenInternalAsync();
					}
                    // Reached only when whoami returned. If it throws, state becomes Failed and
                    // the flag computed above is still returned.
                    newLoginState = isLoggedIn ? LoginState.LoggedIn : LoginState.NotLoggedIn;
				} catch(Exception e) {
                    ServiceFactory.Instance.LogService.WLog("IsLoggedInAsync: GetWhoamiAsync failed", e, LogTag.SECURITY);
					HttpUtil.HandleExceptionAfterHttpRequest(e, Severity.Warning);
                    newLoginState = LoginState.Failed;
				}
			}

            this._LoginState = newLoginState;
            return isLoggedIn;
		}

        public String LogonToken {
            get {
                return this._LogonToken;
            }
        }


		/// <summary>
		/// The gateway exchanges adfsToken for both tokens. On a null result nothing is saved, and
		/// the check resolves from whatever storage already holds. SetupOnLogin follows the check
		/// so the rebuilt feature service sees the new state.
		/// </summary>
		public async Task ContinueLoginAsync(string adfsToken) {
			var authorizeResult = await GatewayFactory.Instance.MobileAuthGateway.Authorize (adfsToken);
			if (authorizeResult != null) {
				SaveTokens (authorizeResult.UserToken, authorizeResult.LogonToken);
			}

			await InitLogginAsync();
            ServiceFactory.Instance.SetupOnLogin();
		}

		/// <summary>
		/// Only the user token is persisted; after a restart the logon token is renewed from it.
		/// </summary>
		private void SaveTokens(String userToken, String logonToken) {
			this._LogonToken = logonToken;

			SecureStorage.Store (UserTokenStorageKey, Encoding.UTF8.GetBytes (userToken));
		}

        /// <summary>
        /// Runs under the lock from the 401 path. A NotLoggedIn state skips backend logout. The
        /// cleanup is queued on the main thread and not awaited, so this method returns before it
        /// finishes.
        /// </summary>
        private async Task LogoutFromBackendAsync ()
        {
            var successOnLogoutFromBackend = false;
            if (this._LoginState == LoginState.LoggedIn || 
                this._LoginState == LoginState.Unknown ||
                this._LoginState == LoginState.RenewLogonToken ||
                this._LoginState == LoginState.Failed) {
				successOnLogoutFromBackend = await LogoutInternalAsync (); 
			}
			
			if (successOnLogoutFromBackend) {
				Device.BeginInvokeOnMainThread (async () => {
                    await ((App)Application.Current).NotifyUserWasLoggedOutAsync();
					UserDialogs.Instance.ShowLoading (PriroBexResources.Label_LogoutPleaseWait);
					try {
                        await ServiceFactory.Instance.CleanOnLogoutAsync();
                        await DAOFactory.Instance.CleanOnLogoutAsync();
                    } catch(Exception e) {
                        ReportUtil.Report(e, Severity.Warning);
					} finally {
						UserDialogs.Instance.HideLoading ();
                        ServiceFactory.Instance.MessagingService.SendUserDidLogoutMessage ();
					}
				});
			}
        }

        /// <summary>
        /// Only LogoutInternalAsync runs under the lock. Cleanup, hiding the dialog and the logout
        /// message run even when revocation fails, and any exception is reported rather than
        /// thrown.
        /// </summary>
        public async Task LogoutAsync ()
        {
            try {
                try {
                    UserDialogs.Instance.ShowLoading (PriroBexResources.Label_LogoutPleaseWait);
                    try {
                        await this.LoginStateLock.WaitAsync();
                        await this.LogoutInternalAsync();
                    } finally {
                        this.LoginStateLock.Release();
                    }

                    await ServiceFactory.Instance.CleanOnLogoutAsync();
                    await DAOFactory.Instance.CleanOnLogoutAsync();    
                } finally {
                    UserDialogs.Instance.HideLoading ();
                    ServiceFactory.Instance.MessagingService.SendUserDidLogoutMessage ();
                }
            } catch(Exception e) {
                ReportUtil.Report(e, Severity.Warning);
			}
		}

		/// <summary>
		/// Returns true only after a non-blank user token was revoked and deleted and the cached
		/// whoami invalidated. In-memory state is cleared before revoking, so a failed revoke
		/// leaves NotLoggedIn in memory while the token stays stored.
		/// </summary>
		private async Task<Boolean> LogoutInternalAsync()
		{
			try {
				if (SecureStorage.Contains (AuthenticationService.UserTokenStorageKey)) {
					var tokenData = SecureStorage.Retrieve (AuthenticationService.UserTokenStorageKey);
					var userToken = Encoding.UTF8.GetString (tokenData, 0, tokenData.Length);
					if (String.IsNullOrWhiteSpace (userToken) == false) {
                        this._LogonToken = null;
                        this._LoginState = LoginState.NotLoggedIn;
						await ServiceFactory.Instance.TokenRevokationService.RevokeTokenAsync (userToken);

						// Only remove the token if it has been successfully revoked, else keep it to try to revoke it later
						SecureStorage.Delete (AuthenticationService.UserTokenStorageKey);
                        await ServiceFactory.Instance.ConfigService.InvalidateWhoami();
						return true;
					}
				}
			} catch (Exception e) {
				ReportUtil.Report (e, Severity.Warning);
            }
            return false;
		}

        /// <summary>
        /// The lock is released before InitLogginAsync because that call takes it again. The final
        /// check, with preventLoop true, renews the logon token when a user token is stored.
        /// </summary>
        public async Task<Boolean> InvalidateLogonTokenAsync() {
            try {
                await this.LoginStateLock.WaitAsync();

                if (this._LoginState != LoginState.NotLoggedIn) {
                    this._LogonToken = null;
                    this._LoginState = LoginState.RenewLogonToken;
                }
            } finally {
                this.LoginStateLock.Release();
            }
            return await InitLogginAsync(true);
        }

        /// <summary>
        /// Lock-free variant for PerformInitLogginAsync, which already holds the lock.
        /// </summary>
        protected async Task<Boolean> InvalidateLogonTokenInternalAsync() {
            if (this._LoginState != LoginState.NotLoggedIn) {
                this._LogonToken = null;
                this._LoginState = LoginState.RenewLogonToken;
            }
            return await PerformInitLogginAsync(true);
        }

        
        public async Task<String> RenewLogonTokenAsync(String userToken) {
            var tokenResult = await GatewayFactory.Instance.MobileAuthGateway.Token (userToken);
            // A null gateway result yields null rather than an exception.
            return tokenResult == null ? null : tokenResult.LogonToken;
        }

        /// <summary>
        /// Resolved through DependencyService on every access.
        /// </summary>
        private ISecureStorage SecureStorage {
            get {
                return DependencyService.Get<ISecureStorage> ();
            }
        }
	}
}
