/*
 * Converts StudentServices API DTOs for courses, exams, course levels and course result codes into
 * the core model types through static Map overloads that call one another. A course maps its
 * level, its exam list and its result status through the matching overloads, and each exam maps
 * its result the same way. A null list or a null level DTO maps to null. Result codes and statuses
 * that are null or not listed fall back to a default: InternalError, Uncompleted, Failed or
 * Unknown.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using AlbeNor.Model.API.StudentServices;
using StudentCourseResultStatus = PriroBex.Core.Model.StudentCourseResultStatus;
using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.Service
{
    public class StudentServicesMapper
    {
        /// <summary>
        /// Returns null, not an empty list, for a null input; otherwise the courses are mapped one
        /// to one and keep their order.
        /// </summary>
        public static List<StudentCourse> Map(List<StudentCourseDTO> courseDtos)
        {
            if (courseDtos == null)
            {
                return null;
            }
            return courseDtos.Select(c => Map(c)).ToList();
        }

        /// <summary>
        /// Date is copied into DateString as it is, without parsing; level, exams and result status
        /// go through the overloads below, and the other fields are copied straight across.
        /// </summary>
        public static StudentCourse Map(StudentCourseDTO courseDto)
        {
            return new StudentCourse
            {
                CourseCode = courseDto.CourseCode,
                CourseNameSv = courseDto.CourseNameSv,
                CourseNameEn = courseDto.CourseNameEn,
                CoursePoints = courseDto.CoursePoints,
                CourseEctsPoints = courseDto.CourseEctsPoints,
                CourseLevel = Map(courseDto.CourseLevel),
                Exams = Map(courseDto.Exams),
                ResultStatus = Map(courseDto.ResultStatus),
                DateString = courseDto.Date,
                Grade = courseDto.Grade,
                GradeScaleCode = courseDto.GradeScaleCode
            };
        }

        /// <summary>
        /// Only Success, ErrorInvalidPersonnummer and ErrorStudentDoesNotExistInLadok get their own
        /// result; null and any other value both give InternalError.
        /// </summary>
        public static GetStudentCoursesResultCode Map(AlbeNor.Model.API.StudentServices.GetCoursesResultCode getCoursesResultCode)
        {
            if (getCoursesResultCode == null)
            {
                return GetStudentCoursesResultCode.InternalError;
            }
            else if (getCoursesResultCode == AlbeNor.Model.API.StudentServices.GetCoursesResultCode.Success)
            {
                return GetStudentCoursesResultCode.Success;
            }
            else if (getCoursesResultCode == AlbeNor.Model.API.StudentServices.GetCoursesResultCode.ErrorInvalidPersonnummer)
            {
                return GetStudentCoursesResultCode.ErrorInvalidPersonnummer;
            }
            else if (getCoursesResultCode == AlbeNor.Model.API.StudentServices.GetCoursesResultCode.ErrorStudentDoesNotExistInLadok)
            {
                return GetStudentCoursesResultCode.ErrorStudentDoesNotExistInLadok;
            }
            else
            {
                return GetStudentCoursesResultCode.InternalError;
            }
        }

        public static StudentCourseResultStatus Map(AlbeNor.Model.API.StudentServices.StudentCourseResultStatus courseResultStatus)
        {
            // Any status other than Completed maps to Uncompleted, including values not listed
            // here.
            switch (courseResultStatus)
            {
                case AlbeNor.Model.API.StudentServices.StudentCourseResultStatus.Uncompleted: return StudentCourseResultStatus.Uncompleted;
                case AlbeNor.Model.API.StudentServices.StudentCourseResultStatus.Completed: return StudentCourseResultStatus.Completed;
                default: return StudentCourseResultStatus.Uncompleted;
            }
        }

        /// <summary>
        /// Like the course list overload, null gives null and the exams keep their order.
        /// </summary>
        public static List<StudentTakenExam> Map(List<StudentExamDTO> examDtos)
        {
            if (examDtos == null)
            {
                return null;
            }
            return examDtos.Select(e => Map(e)).ToList();
        }

        /// <summary>
        /// Follows the same copy pattern as the course overload; ExamResult goes through the
        /// ExamResultStatus overload.
        /// </summary>
        public static StudentTakenExam Map(StudentExamDTO examDto)
        {
            return new StudentTakenExam
            {
                CourseCode = examDto.CourseCode,
                ExamCode = examDto.ExamCode,
                ExamNameSv = examDto.ExamNameSv,
                ExamNameEn = examDto.ExamNameEn,
                ExamPoints = examDto.ExamPoints,
                ExamEctsPoints = examDto.ExamEctsPoints,
                DateString = examDto.Date,
                Grade = examDto.Grade,
                GradeScaleCode = examDto.GradeScaleCode,
                Skrivningspoang = examDto.Skrivningspoang,
                ExamResult = Map(examDto.ExamResult)
            };
        }

        /// <summary>
        /// Anything other than Passed maps to Failed, so an unlisted status never shows as passed.
        /// </summary>
        public static StudentExamResult Map(ExamResultStatus examResultStatus)
        {
            switch (examResultStatus)
            {
                case AlbeNor.Model.API.StudentServices.ExamResultStatus.Failed: return StudentExamResult.Failed;
                case AlbeNor.Model.API.StudentServices.ExamResultStatus.Passed: return StudentExamResult.Passed;
                default: return StudentExamResult.Failed;
            }
        }

        /// <summary>
        /// A null level DTO gives a null level, so StudentCourse.CourseLevel can be null.
        /// </summary>
        public static StudentCourseLevelInfo Map(CourseLevelInfoDTO courseLevelInfoDto)
        {
            if(courseLevelInfoDto == null)
            {
                return null;
            }
            return new StudentCourseLevelInfo
            {
                LevelCode = Map(courseLevelInfoDto.LevelCode),
                LevelNameSv = courseLevelInfoDto.LevelNameSv,
                LevelNameEn = courseLevelInfoDto.LevelNameEn
            };
        }

        /// <summary>
        /// The three undergraduate values lose their underscore, so Undergraduate_2 becomes
        /// Undergraduate2; any value not listed becomes Unknown.
        /// </summary>
        public static StudentCourseLevel Map(AlbeNor.Model.API.StudentServices.CourseLevel courseLevel)
        {
            switch(courseLevel)
            {
                case CourseLevel.Undergraduate_1: return StudentCourseLevel.Undergraduate1;
                case CourseLevel.Undergraduate_2: return StudentCourseLevel.Undergraduate2;
                case CourseLevel.Undergraduate_3: return StudentCourseLevel.Undergraduate3;
                case CourseLevel.Advanced: return StudentCourseLevel.Advanced;
                case CourseLevel.Research: return StudentCourseLevel.Research;
                default: return StudentCourseLevel.Unknown;
            }
        }
    }
}
