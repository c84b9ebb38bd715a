/*
 * Maps a CPU mode to a rotation angle in degrees for a WPF binding: Quiet gives -45, Smart 0,
 * Monster 45, and Geek, None or a non-mode value gives 0; ConvertBack always returns null.
 */
using System;
using System.Windows.Data;

namespace UIIntelligentThermalSystem.Common.Convert
{
    public class ConvertCPUModeToAngle : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var mode = (value as CPUMode?);
            if (mode == CPUMode.Quiet) return -45;
            if (mode == CPUMode.Smart) return 0;
            if (mode == CPUMode.Monster) return 45;
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
