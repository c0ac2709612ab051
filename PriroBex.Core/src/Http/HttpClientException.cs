/*
 * Exception tagging HTTP failures with a cause category. HttpStatusCode is set only by the
 * constructor that takes one; the other constructors leave it at the enum default of 0. Both
 * values are public fields, so catch blocks can choose their handling from Cause.
 */
using System.Net;
using System;

namespace PriroBex.Core.Http
{
    public class HttpClientException : Exception
    {
        public HttpClientExceptionCauses Cause;
        public HttpStatusCode HttpStatusCode;

        /// <summary>
        /// With only a cause, Message is the base Exception default text rather than a specific
        /// description.
        /// </summary>
        public HttpClientException(HttpClientExceptionCauses cause)
        {
            this.Cause = cause;
        }

        public HttpClientException(HttpClientExceptionCauses cause, String message)
            : base(message)
        {
            this.Cause = cause;
        }

        public HttpClientException(HttpClientExceptionCauses cause, String message, Exception innerException)
            : base(message, innerException)
        {
            this.Cause = cause;
        }

        public HttpClientException(HttpClientExceptionCauses cause, String message, HttpStatusCode httpStatusCode)
            : base(message)
        {
            this.Cause = cause;
            this.HttpStatusCode = httpStatusCode;
        }
    }
}
