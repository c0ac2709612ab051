using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.StudentServices
{
    /// <summary>
    /// A person's course list with two person ids and a result wrapper.
    /// </summary>
    public class StudentCoursesDTO
    {
        public List<StudentCourseDTO> Courses { get; set; }
        public string NorEduPersonNIN { get; set; }
        /// <summary>
        /// Guid.Empty when unset.
        /// </summary>
        public Guid NorEduPersonLIN { get; set; }
        public GetCoursesResult Result { get; set; }
    }

    /// <summary>
    /// Declared in the same file and wraps a single result code.
    /// </summary>
    public class GetCoursesResult
    {
        public GetCoursesResultCode GetCoursesResultCode { get; set; }
    }
}
