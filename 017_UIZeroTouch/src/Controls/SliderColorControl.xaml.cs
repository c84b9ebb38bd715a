/*
 * A user control that re-raises the drag-start, drag-complete and value-change notifications it
 * receives from its slider handlers as bubbling routed events. Those events are sourced at the
 * control itself, so ancestors can subscribe to them without reaching the inner element. It also
 * exposes an integer ProgressValue dependency property whose change callback re-applies each new
 * value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UIZeroTouch.Controls
{
    /// <summary>
    /// Interaction logic for SliderColorControl.xaml
    /// </summary>
    public partial class SliderColorControl : UserControl
    {
        public int ProgressValue
        {
            // The cast cannot fail, because the property is registered as int with a default of 0.
            get { return (int)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        /// <summary>
        /// Construct the control
        /// </summary>
        public SliderColorControl()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// BindsTwoWayByDefault makes a binding written without an explicit Mode push changes back
        /// to its source.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register("ProgressValue", typeof(int), typeof(SliderColorControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnProgressValueChanged));

        /// <summary>
        /// Converts the new value to text and parses it back, so 42 becomes "42" and then 42. If
        /// parsing fails, nothing is written.
        /// </summary>
        private static void OnProgressValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Assigning the value the property already holds raises no further change, so this
            // callback does not call itself again. SetCurrentValue keeps a binding in place.
            if (int.TryParse(e.NewValue.ToString(), out int newProgress))
            {
                ((SliderColorControl)sender).SetCurrentValue(ProgressValueProperty, newProgress);
            }
        }

        #endregion Properties


        #region Events

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(valueChangedEvent, value); }
            remove { RemoveHandler(valueChangedEvent, value); }
        }

        /// <summary>
        /// Shared by the add/remove accessors and slider_ValueChanged. Bubble routing sends the
        /// event from this control up through its ancestors.
        /// </summary>
        public static readonly RoutedEvent valueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));

        public event RoutedEventHandler DragStarted
        {
            add { AddHandler(dragStartedEvent, value); }
            remove { RemoveHandler(dragStartedEvent, value); }
        }

        public static readonly RoutedEvent dragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));

        public event RoutedEventHandler DragCompleted
        {
            add { AddHandler(dragCompletedEvent, value); }
            remove { RemoveHandler(dragCompletedEvent, value); }
        }

        public static readonly RoutedEvent dragCompletedEvent = EventManager.RegisterRoutedEvent("DragCompleted",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderColorControl));

        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Only the event identity and this control as source are passed on; the drag offsets
            // from e are dropped.
            var newEventArgs = new RoutedEventArgs(dragStartedEvent, this);
            RaiseEvent(newEventArgs);
        }

        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var newEventArgs = new RoutedEventArgs(dragCompletedEvent, this);
            RaiseEvent(newEventArgs);
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The old and new double values in e are not forwarded, so handlers must read values
            // elsewhere.
            var newEventArgs = new RoutedEventArgs(valueChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        #endregion Events
    }
}
