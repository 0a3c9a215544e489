// Stand-in for Plugin.Multilingual: the app's chosen culture, kept for the running app.
using System.Globalization;

namespace Plugin.Multilingual
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
    }

    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();

        sealed class Multilingual : IMultilingual
        {
            CultureInfo current = CultureInfo.CurrentUICulture;

            public CultureInfo CurrentCultureInfo
            {
                get => current;
                set
                {
                    current = value;
                    CultureInfo.DefaultThreadCurrentUICulture = value;
                    CultureInfo.CurrentUICulture = value;
                }
            }
        }
    }
}
