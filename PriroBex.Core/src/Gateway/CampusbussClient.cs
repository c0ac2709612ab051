/*
 * Supplies the HTTP layer for the shared bus client. It builds the base client from
 * CampusbussConfig, converting each configured stop with ToCBBusStop, and logs request timings
 * through the log service. The async fetch performs a GET with a fixed user agent, reports url,
 * status, duration and fault, then deserializes the JSON. Transport failures become
 * CampusbussReachabilityException and unreadable JSON becomes CampusbussContractException.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;
using Evdevan.Campusbuss.Model;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using PriroBex.Core.Model;

namespace PriroBex.Core.Gateway
{
    class CampusbussClient : Evdevan.Campusbuss.Client.CampusbussClient
    {
        private const string UserAgent =
            "EvdeVan-appen/1.0 (+https://support.campusapp.example/itsupport/app)";

        /// <summary>
        /// config.BusStops must not be null, because Select throws on a null source before the base
        /// constructor runs.
        /// </summary>
        public CampusbussClient(CampusbussConfig config)
            : base(config.OstgoFindUrlFormat,
                   config.OstgoGetLineStopsUrlFormat,
                   config.OstgoDeparturesUrlFormat, 
                   config.BusLineId,
                   config.BusStops.Select(x => x.ToCBBusStop()).ToList()) 
        {
            // Reads ServiceFactory.Instance.LogService at construction, so the service factory
            // must be ready first.
            RequestTracker = new CampusbussClientLogger(
                ServiceFactory.Instance.LogService);
        }

        protected override T GetJsonData<T>(string url)
        {
            throw new NotImplementedException();
        }

        protected override async Task<T> GetJsonDataAsync<T>(string url)
        {
            var jsonResponse = string.Empty;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // Stays -1 when the request fails with anything other than an HttpClientException.
            var statusCode = -1;
            Exception fault = null;

            try
            {

                jsonResponse = await SimpleHttpClient.Instance.
                    PerformGetAsync(new Uri(url), null, userAgent: UserAgent,
                                    timeout: 16);
                // Any successful return is recorded as 200, and the actual status is not read
                // here.
                statusCode = 200;
            }
            catch(Exception e)
            {
                fault = e;
                // For an HttpClientException, its inner exception, when present, is reported as
                // the fault along with the status code, but the thrown exception still wraps the
                // original.
                if(fault is HttpClientException)
                {
                    var hce = (HttpClientException)fault;
                    if(hce.InnerException != null)
                    {
                        fault = hce.InnerException;
                    }
                    statusCode =(int)hce.HttpStatusCode;
                }
                throw new CampusbussReachabilityException(
                    string.Format("Error reading data at url='{0}', error='{1}'",
                                  url, e.Message), e);
            }
            finally
            {
                // Runs on success and on failure, so each request is reported exactly once before
                // any exception leaves.
                sw.Stop();
                ReportUtil.ReportCBClient(url, statusCode, sw.ElapsedMilliseconds,
                                          fault);
            }

            try
            {

                return JsonConvert.DeserializeObject<T>(jsonResponse);
            }
            catch (Exception e)
            {
                throw new CampusbussContractException(
                    string.Format(
                        "Unable to Deserialize JSON response, url='{0}', error='{1}', response='{2}'",
                        url, e.Message, jsonResponse),
                    e);
            }
        }
    }
}
