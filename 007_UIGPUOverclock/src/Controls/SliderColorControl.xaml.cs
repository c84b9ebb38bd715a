/*
 * Shows an integer value by seeking a paused storyboard, and re-raises drag activity as its own
 * bubbling routed events. Setting ProgressValue to a new value only stores it. The change callback
 * then calls the setter again with the equal value, which takes the second branch: it seeks in
 * proportion to MaxValue and raises ValueChanged once. The drag handlers forward DragStarted and
 * DragCompleted with this control as source. MaxValue is registered in the static constructor and
 * defaults to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace UIGPUOverclock.Controls
{
    /// <summary>
    /// SliderColorControl.xaml 的交互逻辑
    /// </summary>
    public partial class SliderColorControl : UserControl
    {
        /// <summary>
        /// Storyboard1 from the control's resources, begun and paused in the constructor; its
        /// current time encodes the shown value.
        /// </summary>
        Storyboard storyboard;

        #region maxValue
        public static readonly DependencyProperty MaxValueProperty;
        public double MaxValue
        {
            get { return ((double)this.GetValue(MaxValueProperty)); }
            set { this.SetValue(MaxValueProperty, value); }
        }
        #endregion
        #region progressValue
        public static readonly DependencyProperty ProgressValueProperty
            = DependencyProperty.Register("ProgressValue", typeof(int), typeof(SliderColorControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProgressValueChanged));

        public int ProgressValue
        {
            get { return ((int)this.GetValue(ProgressValueProperty)); }
            set
            {
                // A new value comes back here through OnProgressValueChanged, which seeks and
                // raises ValueChanged once.
                if (ProgressValue != value) { SetValue(ProgressValueProperty, value); return; }
                // An unset MaxValue is 0, which would make the scale below infinite; it is
                // replaced by 500 and written back to the property.
                if (MaxValue == 0) { MaxValue = 500; }
                // The scale maps MaxValue to 10000 ms: with MaxValue 500 each unit is 20 ms, so a
                // value of 250 seeks to 5000 ms.
                storyboard?.SeekAlignedToLastTick(this, System.TimeSpan.FromMilliseconds(value * (10000 / MaxValue)), TimeSeekOrigin.BeginTime);
                RoutedEventArgs eventValue = new RoutedEventArgs(valueChangedEvent, this);
                RaiseEvent(eventValue);
            }
        }

        private static void OnProgressValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (int.TryParse(e.NewValue.ToString(), out int value))
            {
                ((SliderColorControl)(sender)).ProgressValue = value;
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// Raised from the ProgressValue setter after each seek; it bubbles to ancestors.
        /// </summary>
        public static readonly RoutedEvent valueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(valueChangedEvent, value); }
            remove { RemoveHandler(valueChangedEvent, value); }
        }

        #region DragStart
        public static readonly RoutedEvent dragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));
        public event RoutedEventHandler DragStarted
        {
            add { AddHandler(dragStartedEvent, value); }
            remove { RemoveHandler(dragStartedEvent, value); }
        }
        #endregion

        #region DragEnd
        public static readonly RoutedEvent dragCompletedEvent = EventManager.RegisterRoutedEvent("DragCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));
        public event RoutedEventHandler DragCompleted
        {
            add { AddHandler(dragCompletedEvent, value); }
            remove { RemoveHandler(dragCompletedEvent, value); }
        }
        #endregion
        #endregion

        public SliderColorControl()
        {
            InitializeComponent();
            storyboard = this.FindResource("Storyboard1") as Storyboard;
            // Begin with isControllable true lets the later Pause and Seek calls act on this
            // control's clock.
            storyboard.Begin(this, true);
            storyboard.Pause(this);
            storyboard.SeekAlignedToLastTick(this, System.TimeSpan.FromMilliseconds(0), TimeSeekOrigin.BeginTime);
        }

        #region 静态构造函数
        static SliderColorControl()
        {
            // Runs before the first instance exists, so MaxValueProperty is registered before any
            // instance reads it.
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(0d);
            MaxValueProperty = DependencyProperty.RegisterAttached("MaxValue", typeof(double), typeof(SliderColorControl), metadata);
        }
        #endregion

        #region Slider事件
        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Raised with this control as source, so outer handlers see the control rather than
            // the element that started the drag.
            RoutedEventArgs evenvalue = new RoutedEventArgs(dragStartedEvent, this);
            RaiseEvent(evenvalue);
        }

        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RoutedEventArgs evenvalue = new RoutedEventArgs(dragCompletedEvent, this);
            RaiseEvent(evenvalue);
        }
        #endregion
    }
}
