/*
 * Gives gateways one retry after an unauthorized response: the call runs, and if it fails with a
 * 401 HttpClientException the authentication service is asked to invalidate the logon token; when
 * that succeeds the same call runs once more. Other failures pass through.
 */
using System;
using System.Threading.Tasks;
using AlbeNor.Model.API;
using AlbeNor.Model.API.Campusbuss;
using Evdevan.Campusbuss.Model;
using Evdevan.Campusbuss.Client;
using System.Net;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Xamarin.Forms;
using PriroBex.Core.Service;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using PriroBex.Core.Model;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Gateway
{
    public class GatewayBase
    {
        public GatewayBase()
        {
        }

        /// <summary>
        /// The delegate may be invoked twice, so it must tolerate being repeated. Exceptions other
        /// than HttpClientException from the first run are not caught and go straight to the
        /// caller.
        /// </summary>
        protected async Task<Result> PerformCallWithAuthenticationAsync<Result>(Func<Task<Result>> asyncCall)
        {
            try
            {
                return await asyncCall();
            }
            catch (HttpClientException e)
            {
                if (HttpClientExceptionCauses.Error_401_Unauthorized != e.Cause)
                {
                    throw e;
                }

                // Proceed with 401 unauthorized processing
                if (!await ServiceFactory.Instance.AuthenticationService.InvalidateLogonTokenAsync())
                {
                    // If invalidation reports false, the original 401 is rethrown and no retry
                    // happens.
                    throw e;
                }
            }

            // Do a final ..
            try
            {
                return await asyncCall();
            }
            catch (HttpClientException e)
            {
                if (HttpClientExceptionCauses.Error_401_Unauthorized == e.Cause)
                {
                    // A second 401 after invalidation is rethrown as UnexpectedHttpError carrying
                    // status Unauthorized, not as another 401 cause.
                    throw new HttpClientException(
                        HttpClientExceptionCauses.UnexpectedHttpError,
                        "Unexpected Http Error 401 Unauthorized, should be logged in",
                        HttpStatusCode.Unauthorized);
                }
                throw e;
            }
        }

    }
}
