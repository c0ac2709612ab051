/*
 * Shows a full-page web view that loads the login address given to the constructor, after clearing
 * web view caches through the compatibility service. An address that Uri cannot parse is logged
 * and reported as a warning instead of being thrown, which leaves the web view without a source.
 */
using System;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TimeEditLoginPage : ModalPageBase
    {
        private WebView _WebView;
        private string TimeEditLoginUrl { get; }

        public TimeEditLoginPage(string timeEditLoginUrl) : base(true)
        {            
            TimeEditLoginUrl = timeEditLoginUrl;
            
            _WebView = new WebView();
            Content = _WebView;

            LoadWebView();
        }
        
        private void LoadWebView()
        {
            ServiceFactory.Instance.CompatibilityService.ClearWebViewCaches();

            try
            {
                _WebView.Source = new Uri(TimeEditLoginUrl);
            }
            catch (Exception ex)
            {
                ServiceFactory.Instance.LogService.WLog("Parse Uri failed with error: " + ex.Message, ex);
                ReportUtil.Report(ex, Severity.Warning);
            }
        }
    }
}
