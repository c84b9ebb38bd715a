/*
 * A toggle button that shows one of two images depending on its checked state and raises a
 * bubbling Click after each toggle. IsChecked, TSource and FSource share one change callback that
 * picks the image, so they can be set in any order and the image still matches the state.
 * IsChecked binds two-way by default, so a bound source receives every flip made by a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartKey.UControl
{
    /// <summary>
    /// FunctionBoolButton.xaml 的交互逻辑：开关类功能按钮，开时显示 TSource，关时显示 FSource
    /// </summary>
    public partial class FunctionBoolButton : UserControl
    {
        public static readonly DependencyProperty TSourceProperty = DependencyProperty.Register("TSource", typeof(ImageSource), typeof(FunctionBoolButton),
            new FrameworkPropertyMetadata(null, OnStateChanged));
        public static readonly DependencyProperty FSourceProperty = DependencyProperty.Register("FSource", typeof(ImageSource), typeof(FunctionBoolButton),
            new FrameworkPropertyMetadata(null, OnStateChanged));
        /// <summary>
        /// Because of BindsTwoWayByDefault, a plain binding on IsChecked writes the toggle from
        /// Button_Click back to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(FunctionBoolButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStateChanged));
        /// <summary>
        /// Text and PluginID have no change callback, so setting them never touches the image.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FunctionBoolButton));
        public static readonly DependencyProperty PluginIDProperty = DependencyProperty.Register("PluginID", typeof(string), typeof(FunctionBoolButton));

        /// <summary>
        /// Click bubbles, so an ancestor can handle the Click of several of these buttons with one
        /// handler.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FunctionBoolButton));

        public FunctionBoolButton()
        {
            InitializeComponent();
        }

        public ImageSource TSource
        {
            get { return (ImageSource)GetValue(TSourceProperty); }
            set { SetValue(TSourceProperty, value); }
        }

        public ImageSource FSource
        {
            get { return (ImageSource)GetValue(FSourceProperty); }
            set { SetValue(FSourceProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string PluginID
        {
            get { return (string)GetValue(PluginIDProperty); }
            set { SetValue(PluginIDProperty, value); }
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// This callback runs only when a value actually changes, so with the defaults (false,
        /// null) it does not run until something is set. If the image for the current state is
        /// unset, img_center gets a null Source; for example, IsChecked true with no TSource shows
        /// nothing.
        /// </summary>
        private static void OnStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FunctionBoolButton btn = (FunctionBoolButton)sender;
            btn.img_center.Source = btn.IsChecked ? btn.TSource : btn.FSource;
        }

        /// <summary>
        /// Toggles, then raises Click, so handlers read the new state.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked goes through OnStateChanged, so the image has already switched
            // when Click handlers run.
            IsChecked = !IsChecked;
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }
    }
}
