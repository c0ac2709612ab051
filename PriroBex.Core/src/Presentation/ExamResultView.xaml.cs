/*
 * Derives the bound texts for a single exam result from a StudentTakenExam: its course code and
 * name, points, grade, date and examination points.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public class ExamResultViewModel
    {
        StudentTakenExam _Exam;

        public ExamResultViewModel(StudentTakenExam exam)
        {
            _Exam = exam;
        }

        /// <summary>
        /// A null course code concatenates as an empty string, so the label then starts with a
        /// space: a null code with name X gives " X".
        /// </summary>
        public string ExamLabel => _Exam?.CourseCode + " " + LocUtil.LocaleString(_Exam?.ExamNameSv, _Exam?.ExamNameEn);

        public double PassedOpacity { get => (_Exam?.ExamResult == StudentExamResult.Passed) ? 1.0 : 0.0; }

        public string PointsLabel => string.Format(CourseResources.Label_ExamPointsFormat, _Exam?.ExamPoints);

        public string GradeLabel { get => _Exam?.Grade; }

        public string DateLabel { get => _Exam?.DateString; }

        public string SkrivningspoangLabel => CourseResources.Label_ExaminationPoints + _Exam?.Skrivningspoang;

        public bool HasSkrivningspoang => !String.IsNullOrEmpty(_Exam?.Skrivningspoang);
    }
}
