namespace PriroBex.Core
{
	/// <summary>
	/// We use messages for all communication between the view models. Depending on the complexity of
	/// your app, this can be a bit heavy, but it guarantees that the view models are decoupled from
	/// each other.
	/// </summary>
	public class Messages
	{
		public Messages()
		{
		}

		public static readonly string ShowLoginView = "PriroBex.Core.Messages.ShowLoginView";
		public static readonly string CancelLogin = "PriroBex.Core.Messages.CancelLogin";
		public static readonly string UserDidLogin = "PriroBex.Core.Messages.UserDidLogin";
		public static readonly string UserDidLogout = "PriroBex.Core.Messages.UserDidLogout";
		public static readonly string ConfigWasUpdated = "PriroBex.Core.Messages.ConfigWasUpdated";

		public static readonly string RoomBookingInvalidateSearchListViewResults = "PriroBex.Core.Messages.RoomBookingInvalidateSearchListViewResults";
		public static readonly string RoomBookingInvalidateSearchFilter = "PriroBex.Core.Messages.RoomBookingInvalidateSearchFilter";
		public static readonly string RoomBookingInvalidateMyBookings = "PriroBex.Core.Messages.RoomBookingInvalidateMyBookings";
		public static readonly string RoomBookingShowMyBookingsPage = "PriroBex.Core.Messages.RoomBookingShowMyBookingsPage";
	}
}
