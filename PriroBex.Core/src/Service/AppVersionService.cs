/*
 * Marks the tracker as outdated once the server rejects this client version and, when the tracker
 * says the user should be notified, records that and queues an update prompt on the main thread.
 */
using PriroBex.Core.Model;
using Xamarin.Forms;

namespace PriroBex.Core.Service {
	public class AppVersionService {
		
		private AppVersionTracker _Tracker;

		public AppVersionService() {

			this._Tracker = new AppVersionTracker();
		}
			
		public void AppProxyDidReturnUnsupportedClientVersionError() {

			bool shouldNotifyUser = false;
			lock (_Tracker) {
				_Tracker.IsOutdated = true;
				if (_Tracker.ShouldNotifyUser ()) {
					shouldNotifyUser = true;
					_Tracker.UserWasNotified ();
				}
			}

			if (shouldNotifyUser) {
				
                Device.BeginInvokeOnMainThread(() => ((PriroBex.Core.App)Application.Current).NotifyUserToUpdateApp());
			}

		}


	}
}
