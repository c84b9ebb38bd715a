/*
 * WPF value converter that inverts a bool both ways, so a binding can show and write back the
 * opposite of a bool property.
 */
using System;
using System.Windows.Data;

namespace PluginAPI
{
    public class BoolNegationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or any non-bool value, so this converter only
            // suits bool sources.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
