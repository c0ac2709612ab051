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
		private const string TokenSeparator = ",";

		private SemaphoreSlim ToRevokeTokenStore = new SemaphoreSlim (1);

		public TokenRevokationService () {
		}

		public async Task RevokeTokenAsync (string usertoken) {
			try{
				await ToRevokeTokenStore.WaitAsync();
				string rTokens = "";
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var ut = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					rTokens = System.Text.Encoding.UTF8.GetString (ut, 0, ut.Length);
				}

				// Add token
				if (string.IsNullOrWhiteSpace (rTokens)) {
					rTokens = usertoken;
				} else {
					rTokens = rTokens + TokenSeparator + usertoken;
				}
				byte[] rUserTokenByteArr = System.Text.Encoding.UTF8.GetBytes (rTokens);
				SecureStorage.Store(PendingUserTokensStorageKey, rUserTokenByteArr);
			}finally{
				ToRevokeTokenStore.Release();
			}
				PriroBex.Core.Util.TaskExtensions.Forget(TryRevokePendingTokens());
		}

		public async Task TryRevokePendingTokens () {
			bool hasMore = false;
			string tokenToRevoke = await GetNextTokenToRevokeFromStorageAsync ();
			if (tokenToRevoke != null) {
				try{
					ServiceFactory.Instance.LogService.DLog ("TryRevokePendingTokens: Trying to revoke token...", LogTag.SECURITY);
					await GatewayFactory.Instance.MobileAuthGateway.RevokeAsync (tokenToRevoke);
					hasMore = await DidRevokeTokenAsync (tokenToRevoke);
				}catch(Exception e){
					throw e;
				}
			}else{
				ServiceFactory.Instance.LogService.DLog ("TryRevokePendingTokens: No token to revoke", LogTag.SECURITY);
			}

			if(hasMore){
				PriroBex.Core.Util.TaskExtensions.Forget(TryRevokePendingTokens());
			}
		}

		private async Task<string> GetNextTokenToRevokeFromStorageAsync () {
			string tokenToRevoke = null;
			try{
				await ToRevokeTokenStore.WaitAsync();
				string rTokens = "";
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var ut = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					rTokens = System.Text.Encoding.UTF8.GetString (ut, 0, ut.Length);

					int index = rTokens.IndexOf (TokenSeparator);
					if (index >= 0) {
						tokenToRevoke = rTokens.Substring (0, index);
					} else if (!string.IsNullOrEmpty (rTokens)) {
						tokenToRevoke = rTokens;
					}
				}
			}finally{
				ToRevokeTokenStore.Release();
			}
			return tokenToRevoke;
		}

		private async Task<bool> DidRevokeTokenAsync (string tokenToRevoke) {
			bool hasMore = false;
			try{
				await ToRevokeTokenStore.WaitAsync();
				string rTokens = "";
				if (SecureStorage.Contains (PendingUserTokensStorageKey)) {
					//ISecureStorage -> byte[]
					var ut = SecureStorage.Retrieve (PendingUserTokensStorageKey); 
					rTokens = System.Text.Encoding.UTF8.GetString (ut, 0, ut.Length);

					var currentPendingTokens = rTokens.Split (new string[]{ TokenSeparator }, StringSplitOptions.RemoveEmptyEntries);
					var newPendingTokens = currentPendingTokens.Where (x => !x.Equals (tokenToRevoke));
					ServiceFactory.Instance.LogService.DLog ("pendingTokens:" + currentPendingTokens.Length.ToString () + " , newPendingTokens: " + newPendingTokens.Count().ToString(), LogTag.SECURITY);
					hasMore = newPendingTokens.Count () > 0;
					rTokens = string.Join (TokenSeparator, newPendingTokens);
					ut = System.Text.Encoding.UTF8.GetBytes (rTokens);
					SecureStorage.Store(PendingUserTokensStorageKey, ut);
				}
			}finally{
				ToRevokeTokenStore.Release();
			}
			return hasMore;
		}
			

		private ISecureStorage SecureStorage 
		{
			get {return DependencyService.Get<ISecureStorage>(); }
		}

	}
}
