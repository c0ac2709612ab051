/*
 * Supports the handling of web requests. One method decides whether a failed request is worth
 * reporting through ReportUtil, and another maps each HttpClientException cause to a localized
 * message. The rest turn key-value pairs into and out of form-encoded text and read a flat JSON
 * object into a string dictionary. The two exception methods keep no state and do not call each
 * other, so a caller wanting both a message and a report calls both. The encoders share only the
 * two separator arrays used for splitting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;


using PriroBex.Core.Http;

using AlbeNor.Model.API;

using Newtonsoft.Json;

namespace PriroBex.Core.Util
{
    public class HttpUtil
    {
        /// <summary>
        /// The Caller attributes make the compiler fill in the calling method, file and line at
        /// each call site, so reports point at the caller; callers leave these three parameters
        /// out.
        /// </summary>
        public static void HandleExceptionAfterHttpRequest(Exception exp, Severity severity = Severity.Warning, [CallerMemberName] string memberName = "",
             [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            bool isActionable;
            if (exp is HttpClientException)
            {
                // Causes expected in normal use (401, timeout, lost connection, outdated app) are
                // not reported. Only unexpected causes go on to the inspection of the inner
                // exception.
                switch ((exp as HttpClientException).Cause)
                {
                    case HttpClientExceptionCauses.Error_401_Unauthorized:
                        isActionable = false;
                        break;
                    case HttpClientExceptionCauses.Timeout:
                    case HttpClientExceptionCauses.ConnectionLost:
                    case HttpClientExceptionCauses.OutdatedApp:
                        isActionable = false;
                        break;
                    case HttpClientExceptionCauses.UnexpectedHttpError:
                    default:
                        if (exp.InnerException != null && exp.InnerException is System.Net.WebException)
                        {
                            // An inner WebException whose own cause is a socket exception, or
                            // whose message mentions NameResolutionFailure, counts as a network
                            // problem and is not reported. The socket check compares the exact
                            // type name, so a subclass of SocketException does not match and is
                            // reported.
                            System.Net.WebException iex = exp.InnerException as System.Net.WebException;
                            // network problem or timeout
                            if (iex.InnerException != null && "System.Net.Sockets.SocketException".Equals(iex.InnerException.GetType().ToString()))
                            {
                                isActionable = false;
                            }
                            else if (iex.Message != null && iex.Message.Contains("NameResolutionFailure"))
                            {
                                isActionable = false;
                            }
                            else
                            {
                                isActionable = true;
                            }
                        }
                        else
                        {
                            isActionable = true;
                        }
                        break;
                }
            }
            else
            {
                // Any exception that is not an HttpClientException is always reported, and its
                // severity is raised to Error whatever the caller passed.
                isActionable = true;
                severity = Severity.Error;
            }


            if (isActionable)
            {
                ReportUtil.Report(exp, severity, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        /// <summary>
        /// Handle an HttpClientException thrown when making a http request to App Proxy.
        /// </summary>
        public static void HandleAppProxyHttpClientException(HttpClientException e, out string errorMessage)
        {
            // errorMessage is assigned on every path. Causes without their own case, including
            // enum values added later, get the generic unknown-error text. Nothing is logged or
            // reported here.
            switch (e.Cause)
            {
                case HttpClientExceptionCauses.Error_401_Unauthorized:
                    errorMessage = PriroBexResources.Error_LoginRequired;
                    break;
                case HttpClientExceptionCauses.Timeout:
                    errorMessage = PriroBexResources.Error_Timeout;
                    break;
                case HttpClientExceptionCauses.ConnectionLost:
                    errorMessage = PriroBexResources.Error_ConnectionLost;
                    break;
                case HttpClientExceptionCauses.OutdatedApp:
                    errorMessage = PriroBexResources.Error_OutdatedAppVersion;
                    break;
                case HttpClientExceptionCauses.UnexpectedHttpError:
                default:
                    errorMessage = PriroBexResources.Error_Unknown;
                    break;
            }
        }

        /// <summary>
        /// Shared separator arrays for Split, so each decode does not allocate new ones; nothing
        /// writes to them.
        /// </summary>
        private static char[] AmpersandChars = { '&' };
        private static char[] EqualsChars = { '=' };

        public static IDictionary<string, string> FormDecode(string encodedString)
        {
            var ret = new Dictionary<string, string>();
            // Only one leading "?" or "#" is removed, so the query or fragment part of an address
            // can be passed in as it is. A null string throws at StartsWith.
            if (encodedString.StartsWith("?") || encodedString.StartsWith("#"))
            {
                encodedString = encodedString.Substring(1);
            }

            foreach (string entry in encodedString.Split(AmpersandChars))
            {
                // Only the first two pieces are kept, so "a=b=c" gives key "a" with value "b". A
                // pair without "=" gets an empty value, a repeated key keeps its last value, and
                // an empty input yields one entry with an empty key. For example, "?x=1&y=a%20b"
                // gives x="1" and y="a b", while a "+" is left as it is rather than turned into a
                // space.
                var vals = entry.Split(EqualsChars);
                var key = Uri.UnescapeDataString(vals[0]);
                var val = vals.Length > 1 ? Uri.UnescapeDataString(vals[1]) : "";
                ret[key] = val;
            }
            return ret;
        }

        public static string FormEncode(IDictionary<string, string> inputs)
        {
            if (inputs == null)
            {
                throw new ArgumentNullException("inputs");
            }
            var builder = new StringBuilder();
            var separator = "";
            // Pairs are written in the dictionary's enumeration order and joined by "&". For
            // example, {a:"1", b:"x y"} gives "a=1&b=x%20y". A null key or value throws from
            // EncodeString.
            foreach (var i in inputs)
            {
                builder.Append(separator);
                builder.Append(EncodeString(i.Key));
                builder.Append("=");
                builder.Append(EncodeString(i.Value));
                separator = "&";
            }
            return builder.ToString();
        }

        public static string EncodeString(string unencoded)
        {
            if (unencoded == null)
            {
                throw new ArgumentNullException("unencoded");
            }

            // The text is converted to UTF-8 first, so each non-ASCII character becomes several
            // escapes; "é" gives "%C3%A9".
            var bytes = System.Text.Encoding.UTF8.GetBytes(unencoded);
            var sb = new StringBuilder();
            for (var i = 0; i < bytes.Length; i++)
            {
                var c = bytes[i];
                // Bytes in these ranges are copied as their character, and every other byte
                // becomes "%" plus two uppercase hex digits. A space (0x20) therefore becomes
                // "%20", never "+", and an empty string returns an empty string.
                if ((0x41 <= c && c <= 0x5a) ||
                    (0x61 <= c && c <= 0x7a) ||
                    (0x30 <= c && c <= 0x39) ||
                    c == 0x2d ||
                    c == 0x2e ||
                    c == 0x5f ||
                    c == 0x7e)
                {
                    sb.Append((char)c);
                }
                else
                {
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "%{0:X2}", c);
                }
            }
            return sb.ToString();
        }

        public static Dictionary<string, string> JsonDecode(string encodedString)
        {
            var ret = new Dictionary<string, string>();
			// The JSON text must be a single object at the top level. Json.NET hands back strings,
			// long or double numbers, booleans, dates, and JToken values for nested objects and
			// arrays.
			foreach(var item in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(encodedString))
			{
				// Null members are dropped and other non-strings become their ToString text. For
				// example, {"a":"x","n":5,"b":true,"z":null} gives a="x", n="5", b="True" and no
				// "z", and nested objects come out as JSON text. A string that looks like a date
				// is parsed to DateTime by default, so it comes back reformatted in the current
				// culture.
				if(item.Value != null){
					if (item.Value is string) {
						ret[item.Key] = (string)item.Value;
					} else {
						ret[item.Key] = item.Value.ToString();
					}
				}
			}
            return ret;
        }
    }
}
