/*
 * Converts between a BatteryMode value and one radio button's checked state, with that button's
 * mode passed as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UIPowerBattery.Common.Convert
{
    public class ConvertBatteryModeToRadio : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is parsed as a BatteryMode name such as "Fast", and the button shows
            // as checked when that equals the bound value.
            return value != null && (BatteryMode)value == (BatteryMode)Enum.Parse(typeof(BatteryMode), parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking returns Binding.DoNothing, so only the button being checked writes its
            // parameter back to the source.
            bool isChecked = value != null && value.Equals(true);
            if (!isChecked)
                return Binding.DoNothing;
            return parameter;
        }
    }
}
