/*
 * Turns a XAML Text value into a localized string: any prefix before the first dot names a
 * resource set under PriroBex.Core., the rest is the key, and the lookup uses the localization
 * service's current culture.
 */
using PriroBex.Core.Service;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceSeparator = ".";

        private const string ResourceBase = "PriroBex.Core.";

        private const string ResourceId = ResourceBase + "PriroBexResources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            string outText;

            var resources = ResourceManagerForText(Text, out outText);

            CultureInfo ci = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo();

            string translation = resources.GetString(outText, ci);

            return translation ?? outText; // returns the identifier if unable to translate
        }

        private ResourceManager ResourceManagerForText(string text, out string outText)
        {
            outText = text;

            var resourceId = ResourceId;

            var dotIndex = text.IndexOf(ResourceSeparator);

            // Only the first dot splits, so "Foo.Bar.Baz" loads PriroBex.Core.Foo with key
            // "Bar.Baz", while a dotless key uses PriroBex.Core.PriroBexResources.
            if (dotIndex >= 0)
            {
                resourceId = ResourceBase + text.Substring(0, dotIndex);
                outText = text.Substring(dotIndex + 1);
            }

            // A new ResourceManager is built on every call, with no caching.
            return new ResourceManager(resourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
        }
    }
}
