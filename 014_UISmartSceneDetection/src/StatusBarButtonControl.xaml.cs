/*
 * Status-bar button whose title, value text, plugin ID and image are dependency properties that
 * bind two-way by default, and which its own XAML binds to because the control is its own
 * DataContext. Every change to ValueText after the first restarts the ImageStoryboard resource, so
 * a refreshed value is marked by animation while the initial value appears without it. Clicks on
 * the inner button are re-raised as the control's own bubbling Click routed event with the control
 * as source, so hosts subscribe to Click rather than to the inner button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UISmartSceneDetection
{
    /// <summary>
    /// StatusBarButtonControl.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBarButtonControl : UserControl
    {
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(StatusBarButtonControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTitleTextChanged));

        /// <summary>
        /// Ignores senders of any other type, and values that are not strings, including null.
        /// </summary>
        private static void OnTitleTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StatusBarButtonControl) == null)
            {
                return;
            }

            if (e.NewValue is string)
            {
                (sender as StatusBarButtonControl).TitleText = e.NewValue.ToString();
            }
        }

        public string TitleText
        {
            get
            {
                return (string)GetValue(TitleTextProperty);
            }
            set
            {
                SetValue(TitleTextProperty, value);
            }
        }
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(StatusBarButtonControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueTextChanged));

        

        private static void OnValueTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StatusBarButtonControl) == null)
            {
                return;
            }

            // A null ValueText fails this test, so it neither animates nor uses up the IsFirst
            // skip.
            if (e.NewValue is string)
            {
                (sender as StatusBarButtonControl).ValueText = e.NewValue.ToString();
                // The first string value, typically from the initial binding, only clears IsFirst;
                // each later one restarts the animation.
                if((sender as StatusBarButtonControl).IsFirst)
                {
                    (sender as StatusBarButtonControl).IsFirst = false;
                }
                else
                    (sender as StatusBarButtonControl).BeginStoryboard();
            }
                
        }
        /// <summary>
        /// Starts true and is cleared by the first string assigned to ValueText; being public, a
        /// host can set it again to suppress the next animation.
        /// </summary>
        public bool IsFirst = true;
        public string ValueText
        {
            get
            {
                return (string)GetValue(ValueTextProperty);
            }
            set
            {
                SetValue(ValueTextProperty, value);
            }
        }

        public static readonly DependencyProperty PluginIDProperty =
           DependencyProperty.Register("PluginID", typeof(string), typeof(StatusBarButtonControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPluginIDChanged));



        private static void OnPluginIDChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StatusBarButtonControl) == null)
            {
                return;
            }

            if (e.NewValue is string)
            {
                (sender as StatusBarButtonControl).PluginID = e.NewValue.ToString();
            }
        }

        public string PluginID
        {
            get
            {
                return (string)GetValue(PluginIDProperty);
            }
            set
            {
                SetValue(PluginIDProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty =           
               DependencyProperty.Register("Source", typeof(ImageSource), typeof(StatusBarButtonControl), new FrameworkPropertyMetadata(null,  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSourceChanged));

        private static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StatusBarButtonControl) == null)
            {
                return;
            }

            // Only ImageSource values are written back; setting Source to null leaves this
            // callback with nothing to do.
            if (e.NewValue is ImageSource)
            {
                (sender as StatusBarButtonControl).Source = e.NewValue as ImageSource; ;
            }
        }

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }
        Storyboard imageStoryboard;
        public StatusBarButtonControl()
        {
            InitializeComponent();
            // Points the XAML bindings at this control's own properties; a DataContext inherited
            // from the parent no longer reaches the control's children.
            DataContext = this;
            // FindResource throws when the key is missing; the as cast leaves the field null only
            // when the resource is not a Storyboard, a case that BeginStoryboard tolerates.
            imageStoryboard = FindResource("ImageStoryboard") as Storyboard;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Re-raises the inner click with this control as source, so handlers on the control
            // and on its ancestors receive it.
            RoutedEventArgs clickEventArgs = new RoutedEventArgs(StatusBarButtonControl.ClickEvent, this);
            this.RaiseEvent(clickEventArgs);
        }

        public void BeginStoryboard()
        {
            if(imageStoryboard==null)
            {
                return;
            }
            // Calling Stop before Begin makes a value change that arrives mid-animation restart it
            // from the beginning.
            imageStoryboard.Stop();
            imageStoryboard.Begin();
        }
        /// <summary>
        /// Bubble routing lets ancestors handle Click through AddHandler without subscribing to
        /// each button separately.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
         "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StatusBarButtonControl));

        public event RoutedEventHandler Click
        {
            add
            {
                AddHandler(ClickEvent, value);
            }
            remove
            {
                RemoveHandler(ClickEvent, value);
            }
        }
    }


}
