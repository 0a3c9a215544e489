/*
 * Maps a status string to a text colour for bindings: inactive gives red, active gives green,
 * freezed gives blue, and anything else gives black. Converting back yields null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GMA.Convertors
{
    public class LabelColorConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive on the value's ToString, so "Active" falls
            // through to the default black.
            switch (value.ToString())
            {
                case "inactive":
                    return Color.Red;

                case "active":
                    return Color.Green;

                case "freezed":
                    return Color.Blue;

                default:
                    return Color.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
