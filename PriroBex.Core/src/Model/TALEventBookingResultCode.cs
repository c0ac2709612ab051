namespace PriroBex.Core.Model
{
	public enum TALEventBookingResultCode
	{
		/// <summary>
		/// The student has been booked to the exam.
		/// </summary>
		DoneBookedStudent = 0,

		/// <summary>
		/// No booking is done since the examination is cancelled.
		/// Expected: Wrong parameter or error in the server software.
		/// </summary>
		ErrorExaminationIsCancelled = 1,

		/// <summary>
		/// The current time is outside the examination's booking interval,
		/// i.e. too early.
		/// </summary>
		ErrorExaminationIsToEarlyForBooking = 2,

		/// <summary>
		/// The current time is outside the examination's booking interval,
		/// i.e. too late.
		/// </summary>
		ErrorExaminationIsToLateforBooking = 3,

		/// <summary>
		/// The student has already been booked for this exam or any other
		/// exam in inprooved progress with the same kurs_identitet.
		/// </summary>
		ErrorAlreadyBookedWithOtherCodes = 4,

		/// <summary>
		/// The examination’s limit of bookings has already been reached.
		/// </summary>
		ErrorBookedLimited = 5,

		/// <summary>
		/// The exam’s limit of bookings for the student’s institution
		/// has already been reached.
		/// </summary>
		ErrorBookedMaxPlats = 6,

		/// <summary>
		/// This event is <see cref="TALEventLightW.BookingRequired"/> AND there
		/// is no booking for the student (prebook with no bookingcode). A pre-booking
		/// with no booking code was successfully registered.
		/// </summary>
		DonePreBookedStudent = 7,

		/// <summary>
		/// This event is <see cref="TALEventLightW.BookingRequired"/> AND there
		/// is no booking for the student (prebook with no bookingcode). A pre-booking
		/// (with no booking code) should be registered. However, given the
		/// <see cref="TALEventLightW.BookingDeadline"/> the student should invoke the
		/// pre-registration again and specify a booking code (if the student has one.)
		/// </summary>
		ConfirmPreBookedStudent = 8,

		/// <summary>
		/// The student is not registered on the event's
		/// <see cref="TALEventLightW.CourseCode"/>. The exam can only be pre-booked.
		/// Booking NOT possible.
		/// </summary>
		ErrorNotRegisteredStudent = 9,

		/// <summary>
		/// The student is not registered on the event’s
		/// <see cref="TALEventLightW.CourseCode"/>. The exam can only be pre-booked.
		/// Is a pre-booking with no booking code should be registered? The
		/// <see cref="TALEventLightW.BookingDeadline"/> has been reached.
		/// </summary>
		ConfirmPreBookNotRegisteredStudent = 10,

		/// <summary>
		/// Pre-booking was successful. The student is not registered on the event’s
		/// <see cref="TALEventLightW.CourseCode"/>.
		/// </summary>
		DonePreBookedNotRegisteredStudent = 11,

		/// <summary>
		/// The student is not fulfilling the exam’s prerequisites.
		/// Pre-booking is possible.
		/// </summary>
		ErrorMissingPrerequisitesStudent = 12,

		/// <summary>
		/// This event is <see cref="TALEventLightW.BookingRequired"/> AND there
		/// is no booking for the student (prebook with no bookingcode). A pre-booking
		/// (with no booking code) should be registered. However, given the
		/// <see cref="TALEventLightW.BookingDeadline"/> the student should invoke the
		/// pre-registration again and specify a booking code (if the student has one.) AND
		/// the student is not fulfilling the exam’s prerequisites.
		/// </summary>
		ConfirmPreBookMissingPrerequisitesStudent = 13,

		/// <summary>
		/// Pre-booking was successful. The student is not fulfilling the exam’s prerequisites.
		/// </summary>
		DonePreBookedMissingPrerequisitesStudent = 14,

		/// <summary>
		/// Confusing situation, try again. Or the student account or course
		/// registration needs to be investigated.
		/// This result code may replace some of the codes stated above.
		/// </summary>
		ErrorContactAdministration = 15,

		/**
		 * ErrorTooOldVersionUpdatePrirobex can only occur if the server-API has been
		 * changed since the client was released. In that case the error message sent
		 * from the server may indicate that the app needs to be updated.
		 */
		ErrorTooOldVersionUpdatePrirobex = 16,

		// Local error codes:
		InternalError = 17
	}
}
