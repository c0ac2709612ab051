/*
 * A course event together with the student groups linked to it.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    public class SBCourseEventWithGroupsDTO : SBCourseEventDTO
    {
        public List<SBStudentGroupDTO> StudentGroups { get; set; }
    }
}
