/*
 * XAML markup extension that looks up Text as a resource key in the current multilingual culture
 * and returns the translated string. If no translation is found, it returns the key itself.
 */
using System;
using System.Resources;
using System.Reflection;
using GMA.Resources;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using global::Plugin.Multilingual;

namespace GMA.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "GMA.Resources.AppResources";

        /// <summary>
        /// Lazy creates one ResourceManager on first use, and every instance of the extension
        /// shares it.
        /// </summary>
        private static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields an empty string rather than a lookup.
            if (Text == null)
                return "";

            var ci = CrossMultilingual.Current.CurrentCultureInfo;
            string translation = resmgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
    }
}
