/*
 * Picks the Swedish or English program PDF by resource name and returns the app proxy's stream for
 * it unchanged, without the 401 retry the other gateways use.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Http;
using PriroBex.Core.Util;
using AlbeNor.Model.API;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Newtonsoft.Json;
using Evdevan.Campusbuss.Model;
using System.IO;
using PriroBex.Core.Service;
using Evdevan.Campusbuss.Client;

namespace PriroBex.Core.Gateway
{
    public class KalasGateway
    {
        /// <summary>
        /// Resource names passed to the app proxy; the english flag selects the _en file.
        /// </summary>
        private static readonly string KalasPdfProgramSvLink = "kalas_program.pdf";
        private static readonly string KalasPdfProgramEnLink = "kalas_program_en.pdf";

        public KalasGateway()
        {
        }

        public async Task<Stream> GetPdfProgramStreamAsync(bool english)
        {
            string resourceName = english ? KalasPdfProgramEnLink : KalasPdfProgramSvLink;
            return await AppProxyHttpClient.Instance.PerformGetResourceStreamAsync(resourceName);
        }
    }
}
