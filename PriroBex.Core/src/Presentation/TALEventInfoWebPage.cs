/*
 * Shows a given web address in an in-app web view and opens any other http or https link in the
 * system browser.
 */
using System;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class TALEventInfoWebPage : SafeContentPage
	{
		Uri _Uri;

		public TALEventInfoWebPage (Uri uri)
		{
			_Uri = uri;
			LoadView ();
		}

		void LoadView ()
		{
			var webView = new EvdevanWebView {
				Source = _Uri,
			};
			webView.Navigating += (sender, e) => 
			{
				// Only navigations to a different address leave the app; the starting page itself
				// loads in the view.
				if (e.Url.StartsWith("http") && !e.Url.Equals(_Uri.AbsoluteUri))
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
