/*
 * WPF value converter that yields true when the bound value is null and false otherwise, with the
 * same null test used in both directions.
 */
using System;
using System.Windows.Data;

namespace SmartAssist.Common.Convert
{
    public class NullObjectConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bool coming back from the target is never null, so this returns false for it.
            return value == null;
        }
    }
}
