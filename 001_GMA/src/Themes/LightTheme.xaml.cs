/*
 * Code-behind whose constructor builds the light theme from its paired XAML markup.
 */
namespace GMA.Themes
{
    public partial class LightTheme
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
