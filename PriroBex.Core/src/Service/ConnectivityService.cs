/*
 * Pings the server through the config gateway and keeps the last successful ping for 30 seconds,
 * so repeated checks inside that window make no request. A one-slot semaphore serialises callers,
 * so a waiting caller usually finds a fresh cache and returns at once. Failures are logged and
 * most of them become a ConnectionLost HttpClientException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PriroBex.Core.Gateway;
using AlbeNor.Model.API;
using PriroBex.Core.Http;
using PriroBex.Core.Dependencies;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace PriroBex.Core.Service {
	public class ConnectivityService {

		private PingDTO pingDto;
		private DateTime? lastConnectivityCheck;

		public ConnectivityService ()
		{
		}

		private SemaphoreSlim checkConnectivityAsyncLock = new SemaphoreSlim (1);

		public async Task CheckConnectivityAsync(){
			try{
				await checkConnectivityAsyncLock.WaitAsync();
				// Example: a cached ping taken 20 s ago returns without a request, while one taken
				// 31 s ago triggers a new ping.
				if (pingDto == null || !lastConnectivityCheck.HasValue || DateTime.Now.Subtract(lastConnectivityCheck.Value).TotalSeconds > 30){
					try{
						PingDTO dto = await GatewayFactory.Instance.ConfigGateway.GetPingAsync ();
						// The cache and timestamp change only on success, so after a failure the
						// next call retries at once.
						lastConnectivityCheck = DateTime.Now;
						pingDto = dto;
					}catch(HttpClientException e){
						switch (e.Cause) {
						case HttpClientExceptionCauses.Timeout:
							Xamarin.Forms.DependencyService.Get<ILogService>().ILog("CheckConnectivityAsync timed out", LogTag.GENERAL);
							throw new HttpClientException(HttpClientExceptionCauses.ConnectionLost);
						// Unexpected HTTP errors keep their original cause instead of being mapped
						// to ConnectionLost.
						case HttpClientExceptionCauses.UnexpectedHttpError:
							Xamarin.Forms.DependencyService.Get<ILogService>().WLog("CheckConnectivityAsync got UnexpectedHttpError, " + e.Message, LogTag.GENERAL);
							throw e;
						default:
							DependencyService.Get<ILogService>().WLog("CheckConnectivityAsync failed: ", e, LogTag.GENERAL);
							throw new HttpClientException(HttpClientExceptionCauses.ConnectionLost);
						}
					}catch(Exception e){
						// Exceptions thrown from the HttpClientException handler above do not
						// reach this sibling catch; only other exception types are mapped here.
						DependencyService.Get<ILogService>().WLog("CheckConnectivityAsync failed: ", e, LogTag.GENERAL);
						throw new HttpClientException(HttpClientExceptionCauses.ConnectionLost);
					}
				}
			}finally{
				checkConnectivityAsyncLock.Release ();
			}
		}
	}
}
