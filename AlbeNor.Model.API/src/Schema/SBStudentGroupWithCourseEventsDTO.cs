/*
 * A student group together with its course events.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    public class SBStudentGroupWithCourseEventsDTO : SBStudentGroupDTO
    {
        public List<SBCourseEventDTO> CourseEvents { get; set; }
    }
}
