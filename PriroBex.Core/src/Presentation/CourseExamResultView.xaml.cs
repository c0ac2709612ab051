/*
 * Shows one exam result within a course. CourseExamResultViewModel wraps a StudentTakenExam and
 * derives the bound texts and pass marker from it. CourseExamResultView makes that model its
 * binding context and then adds an optional label. The getters read the exam through
 * null-conditional access.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
    public class CourseExamResultViewModel
    {
        StudentTakenExam _Exam;

        public CourseExamResultViewModel(StudentTakenExam exam)
        {
            _Exam = exam;
        }

        public string ExamCode { get => LocUtil.LocaleString(_Exam?.ExamNameSv, _Exam?.ExamNameEn); }

        /// <summary>
        /// Opacity 1 shows the pass marker only for a Passed result. Any other result, or a null
        /// exam, gives 0, which hides it.
        /// </summary>
        public double PassedOpacity { get => (_Exam?.ExamResult == StudentExamResult.Passed) ? 1.0 : 0.0; }

        public string PointsLabel => string.Format(CourseResources.Label_ExamPointsFormat, _Exam?.ExamPoints);

        public string Grade { get => _Exam?.Grade; }

        public string SkrivningspoangLabel => CourseResources.Label_ExaminationPointsShort + _Exam?.Skrivningspoang;

        public bool HasSkrivningspoang => !String.IsNullOrEmpty(_Exam?.Skrivningspoang);
    }

    public partial class CourseExamResultView : ContentView
    {
        public CourseExamResultView (StudentTakenExam exam)
		{
			InitializeComponent ();

            CourseExamResultViewModel viewModel = new CourseExamResultViewModel(exam);

            this.BindingContext = viewModel;

            // Dynamic row for skrivningspoäng
            if (viewModel.HasSkrivningspoang)
            {
                // The label goes in column 1, row 1 of the layout, and is added only when the exam
                // has examination points, so exams without them get no empty row.
                _ExamResultViewLayout.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Text = viewModel.SkrivningspoangLabel,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = EvdevanColors.DarkGrayedTextColor,
                    LineBreakMode = LineBreakMode.TailTruncation
                }, 1, 1);
            }
        }
    }
}
