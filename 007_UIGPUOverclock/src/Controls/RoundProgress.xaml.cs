/*
 * Shows progress by scrubbing a paused storyboard. The constructor starts Storyboard1 and holds it
 * at time zero, and each ProgressValue assignment seeks it to that many milliseconds, so the value
 * is a position on the animation timeline. Binding updates reach the same seek through the change
 * callback, which calls the setter.
 */
using Microsoft.Expression.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UIGPUOverclock.Controls
{
    /// <summary>
    /// RoundProgress.xaml 的交互逻辑
    /// </summary>
    public partial class RoundProgress : UserControl
    {
        public double ProgressValue
        {
            get { return (double)GetValue(ProgressValueProperty); }
            set
            {
                SetValue(ProgressValueProperty, value);
                // Negative values are stored but leave the animation where it was.
                if (value >= 0)
                {
                    story?.SeekAlignedToLastTick(this, System.TimeSpan.FromMilliseconds(value), TimeSeekOrigin.BeginTime);
                }
            }
        }

        /// <summary>  
        /// 控件数值的依赖属性  
        /// </summary>  
        public static readonly DependencyProperty ProgressValueProperty
            = DependencyProperty.Register("ProgressValue", typeof(double), typeof(RoundProgress),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProgressValueChanged));
        private static void OnProgressValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The setter writes back an equal value, which raises no further change, so this does
            // not recurse.
            if (double.TryParse(e.NewValue.ToString(), out double value))
            {
                ((RoundProgress)(sender)).ProgressValue = value;
            }
        }

        Storyboard story;
        public RoundProgress()
        {
            InitializeComponent();
            story = this.FindResource("Storyboard1") as Storyboard;
            // Begin with isControllable true is needed for the Pause and Seek calls on this
            // control to take effect.
            story.Begin(this, true);
            story.Pause(this);
            story.SeekAlignedToLastTick(this, System.TimeSpan.FromMilliseconds(0), TimeSeekOrigin.BeginTime);
        }
    }
}
