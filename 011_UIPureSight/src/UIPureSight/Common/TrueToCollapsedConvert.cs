/*
 * Maps a boolean binding value to WPF visibility, hiding the element when the value is true and
 * showing it otherwise; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace UIPureSight.Common
{
    public class TrueToCollapsedConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value fails the as-cast, so it gives Visible, the same as false.
            if (( value as bool?).HasValue && (value as bool?).Value)
                return System.Windows.Visibility.Collapsed;
            else
                return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
