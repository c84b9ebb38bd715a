/*
 * Defines two attached string properties, HeadTitle and Explain, that any element can carry in
 * XAML. They are read back through the static Get and Set accessors, and both default to an empty
 * string.
 */
using System.Windows;

namespace UIPowerBattery.Controls
{
    public class ControlAttachProperty
    {
        /// <summary>
        /// The Get and Set pair below follows the naming XAML needs to write
        /// ControlAttachProperty.HeadTitle on an element.
        /// </summary>
        public static readonly DependencyProperty HeadTitleProperty =
        DependencyProperty.RegisterAttached("HeadTitle", typeof(string), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(""));

        public static string GetHeadTitle(DependencyObject d)
        {
            return (string)d.GetValue(HeadTitleProperty);
        }

        public static void SetHeadTitle(DependencyObject obj, string value)
        {
            obj.SetValue(HeadTitleProperty, value);
        }

        /// <summary>
        /// Same pattern as HeadTitle, so XAML can attach ControlAttachProperty.Explain text to an
        /// element.
        /// </summary>
        public static readonly DependencyProperty ExplainProperty =
    DependencyProperty.RegisterAttached("Explain", typeof(string), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(""));

        public static string GetExplain(DependencyObject d)
        {
            return (string)d.GetValue(ExplainProperty);
        }

        public static void SetExplain(DependencyObject obj, string value)
        {
            obj.SetValue(ExplainProperty, value);
        }
    }
}
