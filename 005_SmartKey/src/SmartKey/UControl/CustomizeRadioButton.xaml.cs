/*
 * A RadioButton with two dependency properties, Text and Source, for its XAML to bind to; both are
 * registered without default metadata, so they are null until set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartKey.UControl
{
    /// <summary>
    /// CustomizeRadioButton.xaml 的交互逻辑：设置窗口中的一个程序（图标和名称）
    /// </summary>
    public partial class CustomizeRadioButton : RadioButton
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomizeRadioButton));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(CustomizeRadioButton));

        public CustomizeRadioButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrapper only forwards to the dependency property, since XAML and bindings set
        /// TextProperty directly and skip this setter.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
