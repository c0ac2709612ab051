/*
 * Exception for a failure to open a PDF program; it keeps a reason value and the raw underlying
 * message apart from the wrapped text it passes to the base as Message.
 */
using System;

namespace PriroBex.Core.Dependencies
{
    public class OpenPdfFileException : Exception
    {
        public OpenPdfFileExceptionReason Reason { get; private set; }
        public string UnderlyingMessage { get; private set; }

        public OpenPdfFileException(OpenPdfFileExceptionReason reason, string underlyingMessage)
            : base(ModifyMessage(underlyingMessage))
        {
            Reason = reason;
            UnderlyingMessage = underlyingMessage;
        }

        /// <summary>
        /// Wraps the text, so "not found" becomes "Failed to open PDF program (not found)"; a null
        /// message gives empty parentheses, since string concatenation treats null as empty.
        /// </summary>
        static string ModifyMessage(string message)
        {
            return "Failed to open PDF program (" + message + ")";
        }
    }
}
