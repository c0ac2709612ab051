/*
 * Shows information about exams. LoadView builds a scrolling page with a heading, text and a
 * button that opens the exam page of the website in the current language, and LoadContentAsync can
 * swap that content for a localized FAQ rendered from local HTML.
 */
using System;
using System.Threading.Tasks;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class ExamInfoPage : DetailPageBase
	{
		public ExamInfoPage() : base(true)
		{
		}

		protected override void LoadView()
		{
			Title = PriroBexResources.Label_AboutExams;

			var button = UiUtil.CreateMediumButton(PriroBexResources.Action_ReadAtEvdevanSe);
			button.Clicked += (sender, e) => 
			{
				// LocaleString picks sv or en, which becomes the l query value.
				var lang = LocUtil.LocaleString("sv", "en");
				Device.OpenUri(new Uri($"http://www.student.university.example/tenta?l={lang}"));
			};

			var scrollView = new ScrollView();
			scrollView.Content = new StackLayout
			{
				Padding = new Thickness(32, 64, 32, 16),
				Children =
				{
					new Label
					{
						FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
						Text = PriroBexResources.Message_AboutExams_HowDoExamsWork
					},
					new Label
					{
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						Text = PriroBexResources.Message_AboutExams_ReadMoreOnWebsite
					},
					button
				}
			};

			Content = scrollView;
		}

		public async Task LoadContentAsync()
		{
			var html = await PriroBexCoreResourceLoader.GetLocalizedExamFaq();
			var webView = new EvdevanWebView {
				Source = new HtmlWebViewSource{ Html = html },
			};

			// Web links in the FAQ open outside the app and their load in the view is cancelled;
			// other URLs load normally.
			webView.Navigating += (sender, e) => 
			{
				if (e.Url.StartsWith("http"))
				{
					try {
						Device.OpenUri(new Uri(e.Url));
					} catch (Exception ex) {
						ReportUtil.Report(ex);
					}

					e.Cancel = true;
				}
			};

			Content = webView;
		}
	}
}
