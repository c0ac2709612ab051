/*
 * A numbered criterion that holds course-event and student-group entries for one person id.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    public class SBCriterionDTO
    {
        public List<SBCriterionCourseEventDTO> CriterionCourseEvents { get; set; }
        public List<SBCriterionStudentGroupDTO> CriterionStudentGroups { get; set; }

        public long Id { get; set; }
        public bool IsGroupFirst { get; set; }
        /// <summary>
        /// A Guid struct, so it is Guid.Empty when unset rather than null.
        /// </summary>
        public Guid NorEduPersonLIN { get; set; }
        /// <summary>
        /// short limits Nr to at most 32767.
        /// </summary>
        public short Nr { get; set; }
    }
}
