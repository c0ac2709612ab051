/*
 * Queues user tokens for revocation in secure storage as one comma-separated UTF-8 string and
 * revokes them one at a time through the mobile auth gateway. RevokeTokenAsync appends a token and
 * starts a drain. TryRevokePendingTokens takes the first queued token, revokes it, removes it from
 * storage and starts another pass while tokens remain. One semaphore guards every
 * read-modify-write of the stored string, but it is not held during the network call, so tokens
 * can be appended while a revocation is in flight.
 */
using System;
using System.Linq;
using PriroBex.Core.Dependencies;
using System.Threading;
using System.Threading.Tasks;
using PriroBex.Core.Gateway;
using Xamarin.Forms;
using PriroBex.Core.Http;
using PriroBex.Core.Util;

namespace PriroBex.Core.Service
{
	public class TokenRevokationService
	{
		private const string PendingUserTokensStorageKey = "se.evdevan.prirobex.student.PendingRevokeUserTokens";
		/// <summary>
		/// Tokens must not contain this separator, or parsing the queue would split them into
		/// pieces.
		/// </summary>
		private const string TokenSeparator = ",";

		private SemaphoreSlim PendingTokensLock = new SemaphoreSlim (1);

		public TokenRevokationService () {
		}

		public async Task RevokeTokenAsync (string usertoken) {
			try{
				await PendingTokensLock.WaitAsync();
				string pendingTokens = "";
				// A missing key counts as an empty queue.
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var pendingTokenBytes = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					pendingTokens = System.Text.Encoding.UTF8.GetString (pendingTokenBytes, 0, pendingTokenBytes.Length);
				}

				// Add token
				if (string.IsNullOrWhiteSpace (pendingTokens)) {
					pendingTokens = usertoken;
				} else {
					pendingTokens = pendingTokens + TokenSeparator + usertoken;
				}
				// Example: a stored "a" plus token "b" gives "a,b", while an empty or
				// whitespace-only store is replaced by the token alone.
				byte[] rUserTokenByteArr = System.Text.Encoding.UTF8.GetBytes (pendingTokens);
				SecureStorage.Store(PendingUserTokensStorageKey, rUserTokenByteArr);
			}finally{
				PendingTokensLock.Release();
			}
				// The drain starts after the lock is released and is not awaited, so the caller
				// returns once the token is stored.
				PriroBex.Core.Util.TaskExtensions.Forget(TryRevokePendingTokens());
		}

		public async Task TryRevokePendingTokens () {
			bool hasMore = false;
			// The token is read under the lock, but the gateway call below runs outside it.
			string tokenToRevoke = await GetNextTokenToRevokeFromStorageAsync ();
			if (tokenToRevoke != null) {
				try{
					ServiceFactory.Instance.LogService.DLog ("TryRevokePendingTokens: Trying to revoke token...", LogTag.SECURITY);
					await GatewayFactory.Instance.MobileAuthGateway.RevokeAsync (tokenToRevoke);
					// The token leaves storage only after the gateway call returns, so if it
					// throws, the token stays queued for a later drain.
					hasMore = await DidRevokeTokenAsync (tokenToRevoke);
				}catch(Exception e){
					throw e;
				}
			}else{
				ServiceFactory.Instance.LogService.DLog ("TryRevokePendingTokens: No token to revoke", LogTag.SECURITY);
			}

			if(hasMore){
				// Each pass handles one token, so three queued tokens take three chained passes.
				PriroBex.Core.Util.TaskExtensions.Forget(TryRevokePendingTokens());
			}
		}

		private async Task<string> GetNextTokenToRevokeFromStorageAsync () {
			string tokenToRevoke = null;
			try{
				await PendingTokensLock.WaitAsync();
				string pendingTokens = "";
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var pendingTokenBytes = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					pendingTokens = System.Text.Encoding.UTF8.GetString (pendingTokenBytes, 0, pendingTokenBytes.Length);

					// Example: "a,b,c" yields "a", "a" alone yields "a", and an empty string
					// yields null.
					int index = pendingTokens.IndexOf (TokenSeparator);
					if (index >= 0) {
						tokenToRevoke = pendingTokens.Substring (0, index);
					} else if (!string.IsNullOrEmpty (pendingTokens)) {
						tokenToRevoke = pendingTokens;
					}
				}
			}finally{
				PendingTokensLock.Release();
			}
			return tokenToRevoke;
		}

		private async Task<bool> DidRevokeTokenAsync (string tokenToRevoke) {
			bool hasMore = false;
			try{
				await PendingTokensLock.WaitAsync();
				string pendingTokens = "";
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var pendingTokenBytes = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					pendingTokens = System.Text.Encoding.UTF8.GetString (pendingTokenBytes, 0, pendingTokenBytes.Length);

					var currentPendingTokens = pendingTokens.Split (new string[]{ TokenSeparator }, StringSplitOptions.RemoveEmptyEntries);
					// Every copy of the revoked token is removed, so a token queued twice is
					// dropped in one pass.
					var newPendingTokens = currentPendingTokens.Where (x => !x.Equals (tokenToRevoke));
					ServiceFactory.Instance.LogService.DLog ("pendingTokens:" + currentPendingTokens.Length.ToString () + " , newPendingTokens: " + newPendingTokens.Count().ToString(), LogTag.SECURITY);
					// Counts the tokens still stored, including any appended during the network
					// call.
					hasMore = newPendingTokens.Count () > 0;
					pendingTokens = string.Join (TokenSeparator, newPendingTokens);
					pendingTokenBytes = System.Text.Encoding.UTF8.GetBytes (pendingTokens);
					SecureStorage.Store(PendingUserTokensStorageKey, pendingTokenBytes);
				}
			}finally{
				PendingTokensLock.Release();
			}
			return hasMore;
		}
			

		/// <summary>
		/// Resolved from the dependency service on every access rather than cached.
		/// </summary>
		private ISecureStorage SecureStorage 
		{
			get {return DependencyService.Get<ISecureStorage>(); }
		}

	}
}
