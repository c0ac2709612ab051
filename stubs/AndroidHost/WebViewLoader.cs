// Stand-in for the WebView part of Xamarin.Forms' Android renderer (PriroBex.Droid's EvdevanWebViewRenderer): loads a WebView's
// address with HTTP GETs, following redirects itself so that Navigating is raised before each navigation (the page
// may cancel it) and Navigated at the end, and keeps the page text for the screen.
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriroBex.Droid
{
    /// <summary>
    /// Loads the view's address with its own GET requests: it follows up to 20 redirects, raises
    /// Navigating before each one, and keeps at most 500 characters of the page's text, with a
    /// static CookieContainer holding cookies. This differs from the Android WebView that
    /// Xamarin.Forms' renderer drives, which renders pages and runs their scripts. An
    /// HtmlWebViewSource is reduced to text the same way instead of being rendered.
    /// </summary>
    public static class WebViewLoader
    {
        public class State
        {
            public WebViewSource Source;
            public string Url, Loading, Address = "", Text = "";
        }

        static readonly string Server = Environment.GetEnvironmentVariable("PRIROBEX_SERVER");
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        public static CookieContainer Cookies = new CookieContainer();

        // Starts showing the view's source if it changed; true if it did.
        public static bool Update(WebView view, State state)
        {
            var source = view.Source;
            var url = (source as UrlWebViewSource)?.Url;
            if (source == state.Source && url == state.Url)
                return false;
            state.Source = source;
            state.Url = url;
            if (source is HtmlWebViewSource html)
                Show(state, html.BaseUrl ?? "(html)", ToText(html.Html, 500));
            else if (url != null)
                LoadAsync(view, state, url);
            return true;
        }

        static async void LoadAsync(WebView view, State state, string url)
        {
            var source = state.Source;
            Host.BeginWork();
            try
            {
                for (int redirects = 0; redirects < 20 && source == state.Source; redirects++)
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    view.SendNavigating(navigating);
                    state.Loading = navigating.Cancel ? null : url;
                    if (state.Loading == null)
                        return;
                    var uri = new Uri(url);
                    HttpResponseMessage response;
                    try
                    {
                        response = await SendAsync(uri);
                    }
                    catch (Exception e)
                    {
                        Show(state, url, "(cannot load: " + e.Message + ")");
                        view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Failure));
                        return;
                    }
                    if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                    {
                        url = new Uri(uri, response.Headers.Location).AbsoluteUri;
                        continue;
                    }
                    var type = response.Content.Headers.ContentType?.MediaType ?? "";
                    Show(state, url, type.StartsWith("text/")
                        ? ToText(await response.Content.ReadAsStringAsync(), 500)
                        : "(" + type + ", " + response.Content.Headers.ContentLength + " bytes)");
                    view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
                    return;
                }
            }
            finally
            {
                Host.EndWork();
            }
        }

        static void Show(State state, string address, string text)
        {
            state.Loading = null;
            state.Address = address;
            state.Text = text;
        }

        // With PRIROBEX_SERVER set, the request goes there with its path and query, its host in the Host header.
        static async Task<HttpResponseMessage> SendAsync(Uri uri)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Server == null ? uri : new Uri(new Uri(Server), uri.PathAndQuery));
            if (Server != null)
                request.Headers.Host = uri.Authority;
            var cookies = Cookies.GetCookieHeader(uri);
            if (cookies != "")
                request.Headers.Add("Cookie", cookies);
            var response = await Http.SendAsync(request);
            if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                foreach (var cookie in setCookies)
                    try { Cookies.SetCookies(uri, cookie); } catch (CookieException) { }
            return response;
        }

        public static string ToText(string html, int max)
        {
            var text = Regex.Replace(html ?? "", @"<(script|style)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(Regex.Replace(text, "<br\\s*/?>|</p>|</div>|</h\\d>|</li>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", " ");
            text = Regex.Replace(Regex.Replace(WebUtility.HtmlDecode(text), @"[ \t\r\f\v\u00a0]+", " "), @"\s*\n\s*", "\n").Trim();
            return text.Length > max ? text.Substring(0, max) + "..." : text;
        }
    }
}
