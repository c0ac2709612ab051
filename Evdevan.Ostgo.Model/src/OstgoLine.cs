/*
 * Describes the line serving one route link: its number, type, operator and run, its destination,
 * foot notes and the points it passes.
 */
using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoLine
    {
        /// <summary>
        /// This list could be empty, but perhaps will never be null
        /// </summary>
        public List<OstgoNote> FootNotes {get;set;}

        public bool IsWalk { get; set; }

        public string LineName { get; set; }

        public int LineNrReal { get; set; }

        public int LineTypeId { get; set; }

        public string LineTypeName { get; set; }

        public int OperatorId { get; set; }

        public string OperatorName { get; set; }

        public int RunNo { get; set; }

        public string Towards { get; set; }

        /// <summary>
        /// Each entry is an OstgoPlaceOnRoute, which adds an arrival time, a timing-point flag and
        /// the distance from the previous point.
        /// </summary>
        public List<OstgoPlaceOnRoute> PointsOnRouteLink { get; set; }

        public string ArrDateTime { get; set; } 
    }
}
