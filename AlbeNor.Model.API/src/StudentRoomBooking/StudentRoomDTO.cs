using System.Collections.Generic;

namespace AlbeNor.Model.API.StudentRoomBooking
{
    /// <summary>
    /// A bookable room with location, size, map link, availability spans and query-match data.
    /// </summary>
    public class StudentRoomDTO
    {
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Campus { get; set; }
        public string Building { get; set; }

        /// <summary>
        /// The coordinates are nullable, so a room may have no position.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public string Size { get; set; }
        public string Comment { get; set; }
        public string MapUrl { get; set; }

        /// <summary>
        /// Each span carries its own availability and match flags.
        /// </summary>
        public List<TimespanDTO> Availabilities { get; set; }

        public bool DoesNotMatchQuery { get; set; }

        /// <summary>
        /// Nullable, so it can stay unset when no distance is computed.
        /// </summary>
        public double? DistanceToRequestor { get; set; }
    }
}
