using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    [XamlFilePath("Presentation/Pages/DetailPages/Campusbuss/CampusbussV2TimetablePage.xaml")]
    public class CampusbussV2TimetablePage : ModalPageBase
    {
        public static readonly BindableProperty TimeTableHeaderTextsProperty =
            BindableProperty.Create(nameof(TimeTableHeaderTexts), typeof(ObservableCollection<string>), typeof(CampusbussV2TimetablePage));


        private bool _IsLoading;

        public CampusbussV2TimetablePage(string[] timeTableHeaderTexts)
            : base(true)
        {
            TimeTableHeaderTexts = new ObservableCollection<string>(timeTableHeaderTexts);

            InitializeComponent();

            _ErrorViewLayout.RetryButtonClickedAsync = RetryAsync;

            ChangeVisibleView(VisibleView.LoadingView);
        }

        public ObservableCollection<string> TimeTableHeaderTexts
        {
            get { return (ObservableCollection<string>)GetValue(TimeTableHeaderTextsProperty); }
            set { SetValue(TimeTableHeaderTextsProperty, value); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Util.TaskExtensions.Forget(FirstLoadAsync());
        }

        private void ChangeVisibleView(VisibleView visibleView)
        {
            _LoadingViewLayout.IsVisible = visibleView == VisibleView.LoadingView;
            _ErrorViewLayout.IsVisible = visibleView == VisibleView.ErrorView;
            _NoResultViewLayout.IsVisible = visibleView == VisibleView.NoResultView;
            _TimetableViewLayout.IsVisible = visibleView == VisibleView.TimetableView;
        }

        private async Task FirstLoadAsync()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                ChangeVisibleView(VisibleView.LoadingView);

                await Task.Delay(300);
            }

            await LoadAsync();
        }

        private async Task RetryAsync()
        {
            await LoadAsync();
        }

        private async Task LoadAsync()
        {
            if (_IsLoading)
            {
                return;
            }

            try
            {
                _IsLoading = true;

                ChangeVisibleView(VisibleView.LoadingView);

                Exception fault = null;
                try
                {
                    var timetable = await ServiceFactory.Instance.CampusbussV2Service.GetTimetableAsync();

                    UpdateViewWithTimeTable(timetable);

                    if (timetable != null && timetable.Routes != null && timetable.Routes.Any())
                    {
                        ChangeVisibleView(VisibleView.TimetableView);
                    }
                    else
                    {
                        ChangeVisibleView(VisibleView.NoResultView);
                    }
                }
                catch (HttpClientException ex)
                {
                    fault = ex;
                }
                catch (Exception ex)
                {
                    ServiceFactory.Instance.LogService.WLog(ex.Message, ex, LogTag.GENERAL);
                    
                    fault = ex;
                }

                if (fault != null)
                {
                    var errorMessage = CourseResources.Message_GenericError;

                    if (fault is HttpClientException)
                    {
                        HttpUtil.HandleAppProxyHttpClientException(fault as HttpClientException,
                            out errorMessage);
                    }

                    HttpUtil.HandleExceptionAfterHttpRequest(fault, Severity.Warning, nameof(LoadAsync),
                        "/Users/devuser/projects/xamarin/Prirobex/PriroBex.Core/Presentation/Pages/DetailPages/Campusbuss/CampusbussV2TimetablePage.xaml.cs", 111);

                    _ErrorViewLayout.ErrorLabel.Text = errorMessage;
                    ChangeVisibleView(VisibleView.ErrorView);
                }
            }
            finally
            {
                _IsLoading = false;
            }
        }

        private void UpdateViewWithTimeTable(TimeTable timetable)
        {
            _TimeTableViewsLayout.Children.Clear();

            if (timetable != null && timetable.Routes != null && timetable.Routes.Any())
            {
                foreach (var route in timetable.Routes)
                {
                    var view = new CampusbussV2TimetableSectionView(route);
                    _TimeTableViewsLayout.Children.Add(view);
                }
            }
        }

        private enum VisibleView
        {
            None,
            LoadingView,
            ErrorView,
            NoResultView,
            TimetableView
        }

        #region Xaml Fields

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::PriroBex.Core.Presentation.ModalPageBase _View;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout _RootViewLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout _TimetableViewLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout _TimeTableViewsLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout _NoResultViewLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::PriroBex.Core.Presentation.CommonLoadingView _LoadingViewLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::PriroBex.Core.Presentation.CommonErrorView _ErrorViewLayout;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(CampusbussV2TimetablePage));
            _View = this.FindByName<global::PriroBex.Core.Presentation.ModalPageBase>("_View");
            _RootViewLayout = this.FindByName<global::Xamarin.Forms.StackLayout>("_RootViewLayout");
            _TimetableViewLayout = this.FindByName<global::Xamarin.Forms.StackLayout>("_TimetableViewLayout");
            _TimeTableViewsLayout = this.FindByName<global::Xamarin.Forms.StackLayout>("_TimeTableViewsLayout");
            _NoResultViewLayout = this.FindByName<global::Xamarin.Forms.StackLayout>("_NoResultViewLayout");
            _LoadingViewLayout = this.FindByName<global::PriroBex.Core.Presentation.CommonLoadingView>("_LoadingViewLayout");
            _ErrorViewLayout = this.FindByName<global::PriroBex.Core.Presentation.CommonErrorView>("_ErrorViewLayout");
        }

        #endregion
    }
}
