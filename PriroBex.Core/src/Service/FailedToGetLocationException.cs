/*
 * Exception for a failed device position lookup, keeping the user-facing message apart from the
 * prefixed exception message.
 */
using System;

namespace PriroBex.Core.Service
{
	public class FailedToGetLocationException : Exception
	{
		public string LocalizedMessage { get; }

		public FailedToGetLocationException(string localizedMessage) : base($"Failed to get location: {localizedMessage}")
		{
			LocalizedMessage = localizedMessage;
		}
	}
}
