/*
 * Converts room-booking data received from the API into the app's model types. Rooms, bookings and
 * availability spans are mapped field by field, with their time strings parsed by ToDateTime,
 * which falls back to a default DateTime instead of throwing. Booking and unbooking result codes
 * are translated to the local enums, and any code without a local counterpart becomes
 * ErrorUnknownError. The booking configuration is copied with its campus and building lists
 * rebuilt as model objects.
 */
using System.Globalization;
using System.Linq;
using AlbeNor.Model.API.StudentRoomBooking;
using PriroBex.Core.Model;
using BookRoomResultCode = PriroBex.Core.Model.BookRoomResultCode;
using UnbookRoomResultCode = PriroBex.Core.Model.UnbookRoomResultCode;

namespace PriroBex.Core.Util
{
    public static class RoomBookingModelExtenstions
    {
        /// <summary>
        /// A null Availabilities list stays null; each present span goes through
        /// ToRoomAvailabilityTimespan, so unparsable times inside it become the default DateTime.
        /// </summary>
        public static StudentRoom ToStudentRoom(this StudentRoomDTO studentRoomDTO)
        {
            return new StudentRoom
            {
                ExtId = studentRoomDTO.ExtId,
                Name = studentRoomDTO.Name,
                Campus = studentRoomDTO.Campus,
                Building = studentRoomDTO.Building,
                Latitude = studentRoomDTO.Latitude,
                Longitude = studentRoomDTO.Longitude,
                Size = studentRoomDTO.Size,
                Comment = studentRoomDTO.Comment,
                MapUrl = studentRoomDTO.MapUrl,
                Availabilities = studentRoomDTO.Availabilities?.Select(a => a.ToRoomAvailabilityTimespan()).ToList(),
                DoesNotMatchQuery = studentRoomDTO.DoesNotMatchQuery
            };
        }

        /// <summary>
        /// Start and end are parsed here, so a malformed or missing string yields the default
        /// DateTime (year 1, midnight) rather than an error; a null Room stays null.
        /// </summary>
        public static StudentRoomBooking ToStudentRoomBooking(this StudentRoomBookingDTO studentRoomBookingDTO)
        {
            return new StudentRoomBooking
            {
                BookingId = studentRoomBookingDTO.BookingId,
                EvdevanId = studentRoomBookingDTO.EvdevanId,
                RoomExtId = studentRoomBookingDTO.RoomExtId,
                StartDateTime = studentRoomBookingDTO.StartDateTimeString.ToDateTime(),
                EndDateTime = studentRoomBookingDTO.EndDateTimeString.ToDateTime(),
                Comment = studentRoomBookingDTO.Comment,
                Room = studentRoomBookingDTO.Room?.ToStudentRoom()
            };
        }

        /// <summary>
        /// DaysToStartDate and the booking flags are copied as given; only the two time strings are
        /// parsed.
        /// </summary>
        public static RoomAvailabilityTimespan ToRoomAvailabilityTimespan(this TimespanDTO timespan)
        {
            return new RoomAvailabilityTimespan
            {
                StartDateTime = timespan.StartDateTimeString.ToDateTime(),
                DaysToStartDate = timespan.DaysToStartDate,
                EndDateTime = timespan.EndDateTimeString.ToDateTime(),
                Available = timespan.Available,
                BookedByMe = timespan.BookedByMe,
                BookedByMeBookingIds = timespan.BookedByMeBookingIds,
                DoesMatchQuery = timespan.DoesMatchQuery,
                CommentSv = timespan.CommentSv,
                CommentEn = timespan.CommentEn
            };
        }

        /// <summary>Convert a DateTime in string format to a DateTime object. If conversion fails, a default DateTime gets returned.</summary>
        /// <param name="s">A string in <code>yyyy-MM-ddTHH:mm:ss+HH:mm</code> format</param>
        /// <returns>DateTime</returns>
        public static System.DateTime ToDateTime(this string s)
        {
            // A null or empty string fails the parse and takes the fallback. The K specifier
            // accepts a trailing offset such as +02:00, a Z, or no zone at all; with
            // DateTimeStyles.None a value carrying an offset comes back converted to local time.
            System.DateTime dateTime;
            if (System.DateTime.TryParseExact(s, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }
            else
            {
                // new DateTime() equals DateTime.MinValue, which is the value a caller sees after
                // any failed parse.
                return new System.DateTime();
            }
        }

        /// <summary>
        /// The start and end strings are kept as received rather than parsed; only the result code
        /// is translated.
        /// </summary>
        public static StudentRoomBookingResult ToStudentRoomBookingResult(this BookRoomResult result)
        {
            return new StudentRoomBookingResult
            {
                EvdevanId = result.EvdevanId,
                RoomExtId = result.RoomExtId,
                StartDateTimeString = result.StartDateTimeString,
                EndDateTimeString = result.EndDateTimeString,
                BookRoomResultCode = result.BookRoomResultCode.ToBookRoomResultCode(),
                ErrorSv = result.ErrorSv,
                ErrorEn = result.ErrorEn
            };
        }

        /// <summary>
        /// Each API code is tested against the incoming value in turn with Equals, and the first
        /// match returns the local code of the same name. A value matching none of the fifteen
        /// listed codes falls through to ErrorUnknownError.
        /// </summary>
        public static BookRoomResultCode ToBookRoomResultCode(this AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode resultCode)
        {
            if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.Success.Equals(resultCode))
            {
                return BookRoomResultCode.Success;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorUserNotFound.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorUserNotFound;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorRoomNotFound.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorRoomNotFound;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorNotBookableByStudents.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorNotBookableByStudents;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorRoomNotBookableBefore7.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorRoomNotBookableBefore7;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorRoomNotBookableAfter22.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorRoomNotBookableAfter22;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorTooLateToBook.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorTooLateToBook;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorTooLateToRebook.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorTooLateToRebook;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorTooEarlyToBook48H.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorTooEarlyToBook48H;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorTooEarlyToBook14D.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorTooEarlyToBook14D;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorReachedMax4Bookings.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorReachedMax4Bookings;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorReachedMax4HBooked.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorReachedMax4HBooked;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorBookingShouldBeMax4H.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorBookingShouldBeMax4H;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorGenericError.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorGenericError;
            }
            else if (AlbeNor.Model.API.StudentRoomBooking.BookRoomResultCode.ErrorTimeEditError.Equals(resultCode))
            {
                return BookRoomResultCode.ErrorTimeEditError;
            }
            else
            {
                return BookRoomResultCode.ErrorUnknownError;
            }
        }

        /// <summary>
        /// The API code is translated through ToUnbookRoomResultCode; the error texts are copied
        /// unchanged.
        /// </summary>
        public static StudentRoomUnbookingResult ToStudentRoomUnbookingResult(this UnbookRoomResult result)
        {
            return new StudentRoomUnbookingResult
            {
                EvdevanId = result.EvdevanId,
                RoomExtId = result.RoomExtId,
                UnbookRoomResultCode = result.UnbookRoomResultCode.ToUnbookRoomResultCode(),
                ErrorSv = result.ErrorSv,
                ErrorEn = result.ErrorEn
            };
        }

        /// <summary>
        /// Success is checked directly; every other code is matched by its Name against the local
        /// enum's member names. This Enum.TryParse overload is case-sensitive, so a Name that
        /// differs only in letter case, or that names no local member, yields ErrorUnknownError.
        /// </summary>
        public static UnbookRoomResultCode ToUnbookRoomResultCode(this AlbeNor.Model.API.StudentRoomBooking.UnbookRoomResultCode resultCode)
        {
            if (AlbeNor.Model.API.StudentRoomBooking.UnbookRoomResultCode.Success.Equals(resultCode)) {
                return UnbookRoomResultCode.Success;
            }
            UnbookRoomResultCode parsedCode;
            // For example, a Name of ErrorRoomNotFound parses to the local member of that exact
            // name when the local enum declares one.
            if (System.Enum.TryParse<UnbookRoomResultCode>(resultCode.Name, out parsedCode)) {
                return parsedCode;
            } else
            {
                return UnbookRoomResultCode.ErrorUnknownError;
            }
        }

        /// <summary>
        /// Campuses and Buildings are read with no null check, so both must be present; the hour
        /// limits, per-day maximums, forward-booking days and URLs are copied unchanged.
        /// </summary>
        public static RoomBookingConfig ToRoomBookingConfig(this StudentRoomBookingConfigDTO studentRoomBookingConfigDto)
        {
            return new RoomBookingConfig
            {
                Campuses = studentRoomBookingConfigDto.Campuses
                    .Select(c => new RoomBookingCampus { Name = c.Name })
                    .ToList(),
                Buildings = studentRoomBookingConfigDto.Buildings
                    .Select(b => new RoomBookingBuilding { Name = b.Name, CampusName = b.CampusName })
                    .ToList(),
                BookingNotBeforeHourOfDay = studentRoomBookingConfigDto.BookingNotBeforeHourOfDay,
                BookingNotAfterHourOfDay = studentRoomBookingConfigDto.BookingNotAfterHourOfDay,
                MaxNumberOfBookingsPerDay = studentRoomBookingConfigDto.MaxNumberOfBookingsPerDay,
                MaxNumberOfBookedHoursPerDay = studentRoomBookingConfigDto.MaxNumberOfBookedHoursPerDay,
                NumberOfForwardBookingDays = studentRoomBookingConfigDto.NumberOfForwardBookingDays,
                TimeEditStudentBookingLoginUrl = studentRoomBookingConfigDto.TimeEditStudentBookingLoginUrl,
                BookingInfoUrlSv = studentRoomBookingConfigDto.BookingInfoUrlSv,
                BookingInfoUrlEn = studentRoomBookingConfigDto.BookingInfoUrlEn,
            };
        }
    }
}
