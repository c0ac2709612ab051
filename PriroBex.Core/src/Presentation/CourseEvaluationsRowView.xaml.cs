/*
 * Banner row that reports how many surveys are unanswered. Its read-more button pushes the course
 * evaluation page. Its dismiss button asks the service to dismiss the warning and then runs the
 * callback the caller supplied. The dismiss button is styled differently on iOS and Android.
 */
using System;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class CourseEvaluationsRowView : ContentView
    {
        Button _DismissButton;

        Button _ToEvaluationsButton;

        Action _DismissAction;

        public CourseEvaluationsRowView(int count, Action dismissAction)
        {
            InitializeComponent();

            // A count of exactly 1 uses the singular message. Every other count, 0 included, goes
            // through the plural format string.
            if (count == 1)
            {
                _Label.Text = CourseEvaluationResources.Message_YouHaveOneUnansweredSurvey;
            }
            else
            {
                _Label.Text = string.Format(CourseEvaluationResources.Message_YouHaveUnansweredSurveysFormat, count);
            }

            _ToEvaluationsButton = UiUtil.CreateMediumButton(PriroBexResources.Action_ReadMore);
            _ToEvaluationsButton.Clicked += ToEvaluationsButton_Clicked;
            _ButtonLayout.Children.Add(_ToEvaluationsButton);

            _DismissAction = dismissAction;

            _DismissButton = UiUtil.CreateMediumButton(PriroBexResources.Action_Dismiss);
            // iOS colors the dismiss text and Android fills the button background. Other platforms
            // keep the default look.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _DismissButton.TextColor = EvdevanColors.DestructiveActionColor;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                _DismissButton.BackgroundColor = EvdevanColors.EVDEVAN_SECONDARY_RED;
            }
            _DismissButton.Clicked += DismissButton_Clicked;
            _ButtonLayout.Children.Add(_DismissButton);
        }

        private async void DismissButton_Clicked(object sender, EventArgs e)
        {
            // Disabling the button blocks repeat taps while the service call runs. The callback
            // runs only after that call completes.
            _DismissButton.IsEnabled = false;

            await ServiceFactory.Instance.CourseEvaluationService.DismissCourseEvaluationsWarningAsync();

            // The callback may be null, in which case the dismissal is only recorded through the
            // service.
            _DismissAction?.Invoke();
            _DismissButton.IsEnabled = true;
        }

        private async void ToEvaluationsButton_Clicked(object sender, EventArgs e)
        {
            _ToEvaluationsButton.IsEnabled = false;

            // Disabled until the push finishes, so a double tap doesn't open two evaluation pages.
            await Navigation.PushAsync(new CourseEvaluationPage());

            _ToEvaluationsButton.IsEnabled = true;
        }
    }
}
