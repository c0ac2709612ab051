/*
 * Displays a point of interest as a page of locally built HTML. The constructor stores the view
 * model, sets the title and starts LoadContentAsync without awaiting it. Loading renders the
 * title, subtitle, description and URLs into the WebView. Any tapped http or https link is sent to
 * the system browser instead of the WebView. The close button pops the top modal page, or logs
 * when the modal stack is empty.
 */
using System;

using Xamarin.Forms;
using PriroBex.Maps.ViewModel;
using PriroBex.Core.Util;
using PriroBex.Core.Service;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Presentation.CustomViews;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PriroBex.Core.Presentation
{
		public partial class POIInfoDetailPage : SafeContentPage
		{
				LMPointViewModel PointViewModel;
				public POIInfoDetailPage(LMPointViewModel pointViewModel)
				{
						PointViewModel = pointViewModel;
						// InitializeComponent must run before LoadContentAsync, because loading
						// writes to _WebView.
						InitializeComponent();
						if(pointViewModel != null)
						{
								Title = pointViewModel.FullTitle;
								// Loading is fire-and-forget so construction finishes first; it
								// only starts when a view model was given, since LoadContentAsync
								// reads PointViewModel.
								Util.TaskExtensions.Forget(LoadContentAsync());
						}

				}
			
				public async Task LoadContentAsync()
				{
						String htmlString = await PriroBexCoreResourceLoader.BuildPoiInfoDetailHtmlPage(
								PointViewModel.FullTitle,
								PointViewModel.Subtitle,
								PointViewModel.Description,
								PointViewModel.Urls);

						_WebView.Source = new HtmlWebViewSource(){
								Html = htmlString
						};

						_WebView.Navigating += (object sender, WebNavigatingEventArgs e) => {
								// StartsWith("http") matches both http and https URLs.
								if(e.Url.StartsWith("http"))
								{
										try
										{
												Device.OpenUri(new Uri(e.Url));
										}
										catch(Exception ex)
										{
												ReportUtil.Report(ex, Severity.Error);
										}
										// Navigation is cancelled even when opening the browser
										// fails, so the WebView never leaves the local HTML for
										// such links.
										e.Cancel = true;
								}
						};
				}

				public
				ICommand CloseModalViewCommand {
						get;
						protected set;
				}

				public void CloseButtonClicked(object sender, EventArgs e)
				{
						PopModalView();
				}

				private void PopModalView()
				{
						if (Navigation.ModalStack.Count > 0)
						{
								Navigation.PopModalAsync();
						}
						else
						{
								ServiceFactory.Instance.LogService.DLog("POIInfoDetailPage: No modal view could be dismissed", LogTag.GENERAL);
						}
				}
		}
}
