/*
 * Shows one course's result. StudyResultViewModel derives the course label, points, grade,
 * completion flags and a progress fraction from a StudentCourse. StudyResultView binds to that
 * model and stacks one CourseExamResultView per exam below it. Progress compares the points of
 * passed exams with the course's total points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using PriroBex.Core.Presentation.CustomViews;

namespace PriroBex.Core.Presentation
{
    internal class LoadMoreButton : ClickableListButton
    {
        internal List<StudentCourse> OrderedCourses { get; set; }
    }

    public class StudyResultViewModel
    {
        StudentCourse _Course;

        public StudyResultViewModel(StudentCourse course)
        {
            _Course = course;
        }

        public string CourseCode { get => _Course?.CourseCode; }

        public string CourseName { get => LocUtil.LocaleString(_Course?.CourseNameSv, _Course?.CourseNameEn); }

        /// <summary>
        /// Without a course code the label is the name alone, with no leading space.
        /// </summary>
        public string CourseLabel => (CourseCode != null) ? CourseCode + " " + CourseName : CourseName;
        
        public string PointsLabel => string.Format (CourseResources.Label_CoursePointsFormat, _Course?.CoursePoints);

        public bool CompletedIsVisible { get => (_Course?.ResultStatus == StudentCourseResultStatus.Completed); }

        public string Grade { get => _Course?.Grade; }

        public bool UncompletedIsVisible { get => !CompletedIsVisible; }

        /// <summary>
        /// Completed courses let the course code label span two columns; all other statuses keep it
        /// to one.
        /// </summary>
        public int ColumnSpanForCourseCodeLabel { get => (_Course?.ResultStatus == StudentCourseResultStatus.Completed) ? 2 : 1; }

        public double Progress
        {
            get
            {
                // Points are parsed with the invariant culture, so "7.5" reads as 7.5 whatever the
                // device locale. Missing course points count as 0.
                double totalPoints = double.Parse(_Course?.CoursePoints ?? "0.0", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                // A null course or a null exam list gives 0 passed points, and exams that are not
                // Passed are left out of the sum.
                double progressPoints = _Course?.Exams?.Where(e => e.ExamResult == StudentExamResult.Passed)?.Sum((e) =>
                {
                    return double.Parse(e.ExamPoints, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }) ?? 0.0;

                // Course points 7.5 with passed exams of 3.0 and 1.5 give 4.5 / 7.5 = 0.6. Zero
                // course points give 1.0 instead of dividing by zero.
                return (totalPoints > 0.0) ? progressPoints / totalPoints : 1.0;
            }
        }
    }

    public partial class StudyResultView : ContentView
    {
        public StudyResultView (StudentCourse course)
		{
			InitializeComponent ();

            this.BindingContext = new StudyResultViewModel(course);

            // Exam rows are added in list order; an empty list adds none.
            if (course.Exams != null && course.Exams.Any())
            {
                course.Exams.ForEach((e) =>
                {                  
                    _ExamResults.Children.Add(new CourseExamResultView(e));
                });
            }
        }
    }
}
