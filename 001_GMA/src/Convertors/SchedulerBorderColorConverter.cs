/*
 * Picks a border colour from a schedule status string. Canceled gives red, and active and every
 * other value each get their own fixed hex colour.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GMA.Convertors
{
    public class SchedulerBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Comparison is exact on ToString, so only lowercase "canceled" and "active" match.
            // The default covers everything else.
            switch (value.ToString())
            {
                case "canceled":
                    return Color.Red;

                case "active":
                    return Color.FromHex("018786");

                default:
                    return Color.FromHex("673AB7");
                 
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
