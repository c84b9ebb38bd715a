/*
 * Registers the attached properties HeadTitle, Explain and TipInfo so XAML can set them on any
 * element; each has the static Get and Set pair that WPF looks for to resolve attached-property
 * syntax, reading and writing the element's dependency property store.
 */
using System.Windows;

namespace UIIntelligentThermalSystem.Controls
{
    public class ControlAttachProperty
    {
        /// <summary>
        /// With an empty-string default, GetHeadTitle returns "" on elements where the heading was
        /// never set.
        /// </summary>
        public static readonly DependencyProperty HeadTitleProperty =
       DependencyProperty.RegisterAttached("HeadTitle", typeof(string), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Casts like GetExplain, so a heading set to null reads as null.
        /// </summary>
        public static string GetHeadTitle(DependencyObject d) => (string)d.GetValue(HeadTitleProperty);

        public static void SetHeadTitle(DependencyObject obj, string value) => obj.SetValue(HeadTitleProperty, value);

        public static readonly DependencyProperty ExplainProperty =
       DependencyProperty.RegisterAttached("Explain", typeof(string), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(""));

        public static string GetExplain(DependencyObject d) => (string)d.GetValue(ExplainProperty);

        public static void SetExplain(DependencyObject obj, string value) => obj.SetValue(ExplainProperty, value);


        /// <summary>
        /// TipInfo holds a Style and defaults to null, so an element that never set it yields no
        /// style.
        /// </summary>
        public static readonly DependencyProperty TipInfoProperty =
                DependencyProperty.RegisterAttached("TipInfo", typeof(System.Windows.Style), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(null));

        public static System.Windows.Style GetTipInfo(DependencyObject d) => (System.Windows.Style)d.GetValue(TipInfoProperty);

        public static void SetTipInfo(DependencyObject obj, System.Windows.Style value) => obj.SetValue(TipInfoProperty, value);


    }
}
