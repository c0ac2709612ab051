using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    /// <summary>
    /// Combines both views of the same data, groups with their events and events with their groups,
    /// plus saved criteria and a key string.
    /// </summary>
    public class SBStudentGroupAndCourseEventsDTO
    {
        public List<SBStudentGroupWithCourseEventsDTO> StudentGroups { get; set; }
        public List<SBCourseEventWithGroupsDTO> CourseEvents { get; set; }
        public List<SBCriterionDTO> SavedCriteria { get; set; }
        /// <summary>
        /// Plain string, with no format checked here.
        /// </summary>
        public string ScheduleUrlKey { get; set; }
    }
}
