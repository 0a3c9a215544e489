using System.Globalization;
using GMA.Helpers;
using GMA.Resources;
using Plugin.Multilingual;
using Xunit;

// One app and one phone per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GMA.Tests
{
    public class TranslateTests
    {
        static string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);

        [Fact]
        public void Translate_and_AppResources_give_the_text_of_the_chosen_language()
        {
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("ro");
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
            Assert.Equal("Parolă", Translate("Password"));
            Assert.Equal("Autentificare", AppResources.Login);

            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("en");
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
            Assert.Equal("Password", Translate("Password"));
            Assert.Equal("Log in", AppResources.Login);

            // A key that no resource holds shows as the key itself.
            Assert.Equal("NoSuchKey", Translate("NoSuchKey"));
        }
    }
}
