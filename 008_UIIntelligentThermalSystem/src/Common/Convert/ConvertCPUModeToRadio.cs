/*
 * Converts between a CPU mode and a radio button's checked state: Convert returns true when the
 * bound mode equals the mode named by the converter parameter, which Enum.Parse must accept.
 */
using System;
using System.Windows.Data;

namespace UIIntelligentThermalSystem.Common.Convert
{
    public class ConvertCPUModeToRadio : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null && (CPUMode)value == (CPUMode)Enum.Parse(typeof(CPUMode), parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !value.Equals(true))
            {
                // Unchecking leaves the source untouched; only the newly checked button writes its
                // parameter back.
                return Binding.DoNothing;
            }
            return parameter;
        }

    }
}
