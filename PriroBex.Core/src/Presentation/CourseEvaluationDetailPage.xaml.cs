/*
 * Detail page for one evaluation, bound to its view model. It shows a disclaimer that includes the
 * config's contact email and up to three buttons for the survey, report and syllabus links.
 * OnAppearing builds these parts only once, because the page can appear many times. Every button
 * passes its link to OpenUrl, which reports the problem and shows an alert when the link can't be
 * parsed or opened.
 */
using System;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroBex.Core.Model;

namespace PriroBex.Core.Presentation
{
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class CourseEvaluationDetailPage : SafeContentPage
    {
        public CourseEvaluationViewModel ViewModel { get; }

        public CourseEvaluationConfig Config { get; }

        public CourseEvaluationDetailPage(CourseEvaluationViewModel viewModel, CourseEvaluationConfig config)
        {
            InitializeComponent();
            BindingContext = viewModel;
            ViewModel = viewModel;
            Config = config;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The text is set only while it is empty, so later appearances keep what was set the
            // first time.
            if (string.IsNullOrEmpty(_ReportCreationDisclaimer.Text))
            {
                _ReportCreationDisclaimer.Text = string.Format(
                    CourseEvaluationResources.Message_ReportWillBeCreatedWithinTwoDaysOrContactSupportFormat,
                    Config.EvaliuateContactEmail);
            }

            // Children here mean an earlier appearance already built the buttons. Without this
            // check, each return to the page would add duplicates.
            if (_ButtonLayout.Children.Count > 0)
            {
                return;
            }

            // Buttons are added in a fixed order: survey, report, syllabus. Each one appears only
            // when its link is non-empty.
            if (!string.IsNullOrEmpty(ViewModel.SurveyLink))
            {
                var goToEvaluateButton = UiUtil.CreateMediumButton(CourseEvaluationResources.Action_GoToCourseEvaluation);
                goToEvaluateButton.Clicked += SurveyButton_Clicked;
                _ButtonLayout.Children.Add(goToEvaluateButton);
            }

            if (!string.IsNullOrEmpty(ViewModel.ReportLink))
            {
                var goToReportButton = UiUtil.CreateMediumButton(CourseEvaluationResources.Action_GoToReport);
                goToReportButton.Clicked += ReportButton_Clicked;
                _ButtonLayout.Children.Add(goToReportButton);
            }

            if (!string.IsNullOrEmpty(ViewModel.SyllabusLink))
            {
                var goToSyllabusButton = UiUtil.CreateMediumButton(CourseEvaluationResources.Action_SyllabusLinkText);
                goToSyllabusButton.Clicked += SyllabusButton_Clicked;
                _ButtonLayout.Children.Add(goToSyllabusButton);
            }
        }

        private void SurveyButton_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The button is disabled only for the synchronous OpenUrl call and re-enabled straight
            // after it.
            button.IsEnabled = false;
            OpenUrl(ViewModel.SurveyLink);
            button.IsEnabled = true;
        }

        private void ReportButton_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
            OpenUrl(ViewModel.ReportLink);
            button.IsEnabled = true;
        }

        private void SyllabusButton_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
            OpenUrl(ViewModel.SyllabusLink);
            button.IsEnabled = true;
        }

        private void OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            Uri uri;
            try
            {
                // The Uri constructor throws for relative or malformed strings. Such a link gets
                // reported and the invalid-link alert is shown.
                uri = new Uri(url);
            }
            catch (Exception e)
            {
                ReportUtil.Report(e, Severity.Warning);
                ShowError(CourseEvaluationResources.Error_InvalidLink);
                return;
            }

            try
            {
                // Failures while handing the link to the platform are reported separately, with
                // their own alert text.
                Device.OpenUri(uri);
            }
            catch (Exception e)
            {
                ReportUtil.Report(e, Severity.Warning);
                ShowError(CourseEvaluationResources.Error_FailedToOpenLink);
            }
        }

        private void ShowError(string errorMessage)
        {
            // The alert task is passed to Forget instead of being awaited, so OpenUrl returns
            // without waiting for the user to close the dialog.
            DisplayAlert(PriroBexResources.Label_ErrorDialogTitle, errorMessage, PriroBexResources.Button_Ok).Forget();
        }
    }
}
