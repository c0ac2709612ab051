/*
 * A pre-booking event that reports TALEventType.PreBooking and sets _ttl from TALEventTTL when it
 * is constructed.
 */
namespace PriroBex.Core.Model
{
	public class TALEventPreBooking : TALEventLight
	{
		public override TALEventType TALEventType
		{
			get { return TALEventType.PreBooking; }
		}

		public TALEventPreBooking()
		{
			_ttl = TALEventTTL;
		}
	}
}
