/*
 * Publishes named app-wide notifications through Xamarin.Forms MessagingCenter, with one method
 * per message name that forwards to SendMessage.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Service
{
	/// <summary>
	/// Holds no state, so any instance sends the same messages, though ServiceFactory keeps a
	/// single one.
	/// </summary>
	public class MessagingService
	{
		public MessagingService ()
		{
		}

        public void SendShowLoginViewMessage ()
        {
            SendMessage(Messages.ShowLoginView);
        }

        public void SendCancelLoginMessage ()
        {
            SendMessage(Messages.CancelLogin);
        }

        public void SendUserDidLoginMessage ()
        {
            SendMessage(Messages.UserDidLogin);
        }

        public void SendUserDidLogoutMessage ()
        {
            SendMessage(Messages.UserDidLogout);
        }

		public void SendConfigWasUpdatedMessage () {
		    SendMessage (Messages.ConfigWasUpdated);
		}

        public void SendRoomBookingInvalidateSearchListViewResultsMessage ()
        {
            SendMessage(Messages.RoomBookingInvalidateSearchListViewResults);
        }

        public void SendRoomBookingInvalidateSearchFilterMessage ()
        {
            SendMessage(Messages.RoomBookingInvalidateSearchFilter);
        }

        public void SendRoomBookingInvalidateMyBookingsMessage ()
        {
            SendMessage(Messages.RoomBookingInvalidateMyBookings);
        }

        public void SendShowMyBookingsPageMessage ()
        {
            SendMessage(Messages.RoomBookingShowMyBookingsPage);
        }

        public void SendMessage (string message)
        {
            // Sent with no payload and with this instance as sender. Subscribers must subscribe
            // with sender type MessagingService and the same message string to receive it.
            MessagingCenter.Send<MessagingService>(this, message);
        }
	}
}
