/*
 * Holds a list of TAL events as notifications in an expiring server object whose _ttl is set to
 * 60.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class TALNotifications : ExpiringServerObject
    {
        public List<TALEvent> Notifications { get; set; }

		public TALNotifications() // Default constructor
        {
			_ttl = 60;
        }
    }
}
