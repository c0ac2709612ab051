/*
 * Builds HTML pages from templates embedded in the assembly as resources named
 * PriroBex.Core.Resources.<name>.html, filling their numbered placeholders with string.Format.
 * Each public method picks a template and passes its text arguments HTML-encoded, so characters
 * such as < and & show as text; Link and the paragraph wrapping add the only tags. Templates with
 * Swedish and English variants go through LoadLocalizedHtmlAsync, which appends .sv or .en to the
 * name from LocUtil.IsSwedish; the other templates serve both languages from one file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

using PriroBex.Maps.ViewModel;

namespace PriroBex.Core.Util
{
    public static class PriroBexCoreResourceLoader
    {
        public static Task<string> GetLocalizedAboutPrirobex(string appName, string appVersion)
        {
            return LoadLocalizedHtmlAsync("AboutPrirobex", Encode(appName), Encode(appVersion));
        }

        public static Task<string> GetLocalizedAndroidSchemaInfo()
        {
            return LoadLocalizedHtmlAsync("AndroidSchemaInfo");
        }

        public static Task<string> GetLocalizedCampusbussInfo(string url, string readMoreText, string[] messages)
        {
            // Each message becomes its own encoded <p> paragraph; an empty array puts an empty
            // string into the first placeholder.
            var paragraphs = string.Concat(messages.Select(message => "<p>" + Encode(message) + "</p>"));
            return LoadHtmlAsync("CampusbussInfo", paragraphs, Encode(url), Encode(readMoreText));
        }

        public static Task<string> GetLocalizedExamFaq()
        {
            return LoadLocalizedHtmlAsync("ExamFaq");
        }

        public static Task<string> GetLocalizedSchemaHelpInfo()
        {
            return LoadLocalizedHtmlAsync("SchemaHelpInfo");
        }

        public static Task<string> GetLocalizedNewsHtml(string body, string linkTitle, string link)
        {
            // With a null or empty link the second placeholder is empty and linkTitle is not used.
            return LoadHtmlAsync("News", Encode(body), string.IsNullOrEmpty(link) ? "" : Link(link, linkTitle));
        }

        public static Task<string> BuildPoiInfoDetailHtmlPage(string title, string subtitle, string description, List<UrlWithTitle> urls)
        {
            var links = string.Concat(urls.Select(url => Link(url.Url, url.Title)));
            return LoadHtmlAsync("PoiInfoDetail", Encode(title), Encode(subtitle), Encode(description), links);
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        private static string Link(string url, string title)
        {
            return "<p><a href=\"" + Encode(url) + "\">" + Encode(title) + "</a></p>";
        }

        private static Task<string> LoadLocalizedHtmlAsync(string name, params object[] args)
        {
            // Example: "ExamFaq" becomes "ExamFaq.sv" or "ExamFaq.en", so the resource read is
            // PriroBex.Core.Resources.ExamFaq.sv.html or PriroBex.Core.Resources.ExamFaq.en.html.
            return LoadHtmlAsync(name + (LocUtil.IsSwedish ? ".sv" : ".en"), args);
        }

        private static async Task<string> LoadHtmlAsync(string name, params object[] args)
        {
            var assembly = typeof(PriroBexCoreResourceLoader).GetTypeInfo().Assembly;
            // GetManifestResourceStream gives null for an unknown name, so a misspelled template
            // name fails here with ArgumentNullException from StreamReader.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("PriroBex.Core.Resources." + name + ".html")))
            {
                // string.Format reads every brace in the template as a placeholder, so literal
                // braces (such as in CSS) must be doubled in the resource, and a placeholder index
                // beyond the passed arguments throws FormatException.
                return string.Format(await reader.ReadToEndAsync(), args);
            }
        }
    }
}
