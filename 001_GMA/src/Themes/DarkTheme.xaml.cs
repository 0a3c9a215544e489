/*
 * Code-behind whose constructor builds the dark theme from its paired XAML markup.
 */
namespace GMA.Themes
{
    public partial class DarkTheme
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
