/*
 * Pairs a list of student courses with a result code.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
	public class GetStudentCoursesResult
	{
		public List<StudentCourse> StudentCourses { get; set; }

		public GetStudentCoursesResultCode ResultCode { get; set; }
	}
}
