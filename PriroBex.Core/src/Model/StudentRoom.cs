namespace PriroBex.Core.Model
{
	public class StudentRoom
	{
		public string ExtId { get; set; }

		public string Name { get; set; }

		public string Campus { get; set; }

		public string Building { get; set; }

		public double? Latitude { get; set; }

		public double? Longitude { get; set; }

		public string Size { get; set; }

		public string Comment { get; set; }

		public string MapUrl { get; set; }

		public System.Collections.Generic.List<RoomAvailabilityTimespan> Availabilities { get; set; }

		public bool DoesNotMatchQuery { get; set; }
	}

	public class StudentRoomBooking
	{
		public int? BookingId { get; set; }
		public string EvdevanId { get; set; }
		public string RoomExtId { get; set; }
		public System.DateTime StartDateTime { get; set; }
		public System.DateTime EndDateTime { get; set; }
		public string Comment { get; set; }
		public StudentRoom Room { get; set; }
	}

	public class StudentRoomCollection
	{
		public System.Collections.Generic.List<StudentRoom> Rooms { get; set; }

		public bool HasMore { get; set; }

		public bool NoRoomsForLocationTooFarAway { get; set; }

		public Location Location { get; set; }
	}
	public class RoomAvailabilityTimespan
	{
		public System.DateTime StartDateTime { get; set; }

		public int DaysToStartDate { get; set; }

		public System.DateTime EndDateTime { get; set; }

		public bool Available { get; set; }

		public bool BookedByMe { get; set; }

		public int[] BookedByMeBookingIds { get; set; }

		public bool DoesMatchQuery { get; set; }

		public string CommentSv { get; set; }

		public string CommentEn { get; set; }
	}

	public class StudentRoomBookingResult
	{
		public string EvdevanId { get; set; }

		public string RoomExtId { get; set; }

		public string RoomName { get; set; }

		public string StartDateTimeString { get; set; }

		public string EndDateTimeString { get; set; }

		/// <summary>
		/// The server's return code mapped to type from this PCL. Because this class
		/// is serialized/deserialized to/from JSON, this must be the code's integer
		/// value. 0 = OK, negative = failed.
		/// </summary>
		public BookRoomResultCode BookRoomResultCode { get; set; }

		public string ErrorSv { get; set; }

		public string ErrorEn { get; set; }

		/// <summary>
		/// False if API server output ErrorSv/En in actual text fields. False if they are
		/// empty or a key lookup from the PCL.
		/// </summary>
		public bool IsClientError { get; set; }

		public string ClientErrorMessage { get; set; }
	}

	public class StudentRoomUnbookingResult
	{
		public string EvdevanId { get; set; }

		public string RoomExtId { get; set; }

		public string RoomName { get; set; }

		/// <summary>
		/// The server's return code mapped to type from this PCL. Because this class
		/// is serialized/deserialized to/from JSON, this must be the code's integer
		/// value. 0 = OK, negative = failed.
		/// </summary>
		public UnbookRoomResultCode UnbookRoomResultCode { get; set; }

		public string ErrorSv { get; set; }

		public string ErrorEn { get; set; }

		/// <summary>
		/// False if API server output ErrorSv/En in actual text fields. False if they are
		/// empty or a key lookup from the PCL.
		/// </summary>
		public bool IsClientError { get; set; }

		public string ClientErrorMessage { get; set; }
	}
}
