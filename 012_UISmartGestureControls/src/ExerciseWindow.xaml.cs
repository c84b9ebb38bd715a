/*
 * Runs a three-stage gesture practice window: a right-to-left swipe, then a left-to-right swipe,
 * then a double click, each shown by a looping storyboard animation. Recognized gestures arrive
 * through ExerciseCallback, and only one that matches the current State counts. Each match pauses
 * the animation, shows success for one second and then hands control to SetStoryboard.
 * SetStoryboard either replays the same stage or, after three matches, moves to the next stage;
 * after the double-click stage it ends the session and sends a stop message. The begin, close,
 * confirm and resume buttons start, pause, abort or continue this flow, and the three extra
 * buttons feed simulated gestures into the same callback.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UISmartGesture.Controls
{
    /// <summary>
    /// The exercise stages, listed in the order SetStoryboard moves through them.
    /// </summary>
    public enum ExerciseState
    {
        RightToLeft,
        LeftToRight,
        DoubleClick
    }
    public partial class ExerciseWindow : Window, INotifyPropertyChanged
    {
        private ExerciseState _state;
        /// <summary>
        /// The backing fields for IsExercise and IsSucceed; the properties raise change
        /// notifications for the XAML bindings.
        /// </summary>
        private bool _is_exercis, _is_succeed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies bindings that a property changed; the window is its own DataContext, so the
        /// XAML binds to these properties directly.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ExerciseState State
        {
            get
            {
                return _state;
            }
            set
            {
                // The event is raised only on a real change, so setting the same value again does
                // not refresh bindings.
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged(nameof(Count));
                }
            }
        }

        public bool IsExercise
        {
            get
            {
                return _is_exercis;
            }
            set
            {
                if (_is_exercis != value)
                {
                    _is_exercis = value;
                    OnPropertyChanged(nameof(IsExercise));
                }
            }
        }

        public bool IsSucceed
        {
            get
            {
                return _is_succeed;
            }
            set
            {
                if (_is_succeed != value)
                {
                    _is_succeed = value;
                    OnPropertyChanged(nameof(IsSucceed));
                }
            }
        }

        private Brush brush = (Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#FF3087EC");
        private Storyboard RightToLeftStoryboard, LeftToRightStoryboard, DoubleClickStoryboard;
        private int _count = 1;
        /// <summary>
        /// Gate for ExerciseCallback: false during the one-second success pause, so repeated
        /// gestures are not counted twice.
        /// </summary>
        private bool isReception = true;
        public ExerciseWindow()
        {
            InitializeComponent();
            DataContext = this;

            // Scales the designed size by the value from AssistTool and uses it as the minimum
            // size as well; for example, a 400 by 300 design at scale 1.5 becomes a 600 by 450
            // window that cannot shrink below that.
            var whole = PluginAPI.AssistTool.GetScaleValue(this);
            MinWidth = Width * whole;
            MinHeight = Height * whole;
            Width = MinWidth;
            Height = MinHeight;

            RightToLeftStoryboard = FindResource("RightToLeftStoryboard") as Storyboard;
            LeftToRightStoryboard = FindResource("LeftToRightStoryboard") as Storyboard;
            DoubleClickStoryboard = FindResource("DoubleClickStoryboard") as Storyboard;
            // Resets the field initializer's 1 to 0, so each stage needs three matches before
            // SetStoryboard advances.
            Count = 0;
            IsExercise = false;
            IsSucceed = false;
            State = ExerciseState.RightToLeft;
        }

        public void ExerciseCallback(ExerciseState s)
        {
            PluginAPI.LogHelper.WriteLog($"Exercise Callback {s}, {State}");
            // Gestures for another stage are logged and ignored, as are all gestures while
            // isReception is false.
            if (isReception && s == State)
            {
                switch (State)
                {
                    case ExerciseState.DoubleClick:
                        DoubleClickStoryboard?.Pause();
                        break;
                    case ExerciseState.LeftToRight:
                        LeftToRightStoryboard?.Pause();
                        break;
                    case ExerciseState.RightToLeft:
                        RightToLeftStoryboard?.Pause();
                        break;
                }
                // IsSucceed stays true until the delayed task clears it, so the Completed handlers
                // do not restart the animation in the meantime.
                IsSucceed = true;
                isReception = false;
                Count++;
                // Waits one second on a pool thread and then goes back to the UI thread through
                // Dispatcher.Invoke, because the storyboards and the bound properties belong to
                // that thread.
                Task task = new Task(() =>
                {
                    Thread.Sleep(1 * 1000);
                    this.Dispatcher.Invoke(() =>
                    {
                        isReception = true;
                        IsSucceed = false;
                        SetStoryboard();
                    });
                });
                task.Start();
            }
        }

        private void SendMsg(string msgcategory)
        {
            PluginAPI.LPCMsgHelper.Instance.SendMsgToModule(msgcategory, PCMMessageModule.PcmMessageModuleGuesterplugin);
        }

        /// <summary>
        /// While an exercise runs, closing only shows the confirmation tip and pauses the current
        /// animation; OkBtn_Click or CloseBtn1_Click then ends it or continues it.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsExercise)
            {
                grid_tips.Visibility = System.Windows.Visibility.Visible;

                switch (State)
                {
                    case ExerciseState.RightToLeft:
                        RightToLeftStoryboard?.Pause();
                        break;
                    case ExerciseState.LeftToRight:
                        LeftToRightStoryboard?.Pause();
                        break;
                    case ExerciseState.DoubleClick:
                        DoubleClickStoryboard?.Pause();
                        break;
                }
            }
            else
                Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Called after each success. It stops the finished animation and reads Count: with Count
        /// at 1 or 2 it replays the same stage, and at 3 it moves on. For example, the third
        /// right-to-left match resets Count to 0 and starts the left-to-right animation.
        /// </summary>
        private void SetStoryboard()
        {
            switch (State)
            {
                case ExerciseState.RightToLeft:
                    RightToLeftStoryboard?.Stop();
                    break;
                case ExerciseState.LeftToRight:
                    LeftToRightStoryboard?.Stop();
                    break;
                case ExerciseState.DoubleClick:
                    DoubleClickStoryboard?.Stop();
                    break;
            }
            if (Count > 2)
            {
                switch (State)
                {
                    case ExerciseState.RightToLeft:
                        Count = 0;
                        State = ExerciseState.LeftToRight;
                        LeftToRightStoryboard?.Begin();
                        break;
                    case ExerciseState.LeftToRight:
                        Count = 0;
                        State = ExerciseState.DoubleClick;
                        DoubleClickStoryboard?.Begin();
                        break;
                    // The last stage finishes the session: the exercise is no longer active, the
                    // device is told to stop, and the button panel is shown again.
                    case ExerciseState.DoubleClick:
                        IsExercise = false;

                        SendMsg("sim_tof_stop");
                        stackpanel_btns.Visibility = System.Windows.Visibility.Visible;

                        PluginAPI.LogHelper.WriteLog("tof exercise normal stop");
                        break;
                }
            }
            else
            {
                switch (State)
                {
                    case ExerciseState.RightToLeft:
                        RightToLeftStoryboard?.Begin();
                        break;
                    case ExerciseState.LeftToRight:
                        LeftToRightStoryboard?.Begin();
                        break;
                    case ExerciseState.DoubleClick:
                        DoubleClickStoryboard?.Begin();
                        break;
                }
            }
        }
        /// <summary>
        /// Loops the right-to-left animation by restarting it when it ends, unless a success is
        /// currently being shown.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            if (!IsSucceed)
                RightToLeftStoryboard?.Begin();
        }

        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            if (!IsSucceed)
                LeftToRightStoryboard?.Begin();
        }

        private void Storyboard_Completed_2(object sender, EventArgs e)
        {
            if (!IsSucceed)
                DoubleClickStoryboard?.Begin();
        }

        /// <summary>
        /// Confirms abandoning the exercise: it stops all three animations whatever the stage,
        /// sends the stop message and closes the window.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DoubleClickStoryboard?.Stop();
            LeftToRightStoryboard?.Stop();
            RightToLeftStoryboard?.Stop();

            SendMsg("sim_tof_stop");

            PluginAPI.LogHelper.WriteLog("tof exercise suspend");
            Close();
        }

        /// <summary>
        /// Cancels the close prompt, hides the tip and resumes the animation that CloseBtn_Click
        /// paused for the current stage.
        /// </summary>
        private void CloseBtn1_Click(object sender, RoutedEventArgs e)
        {
            grid_tips.Visibility = System.Windows.Visibility.Hidden;
            switch (State)
            {
                case ExerciseState.DoubleClick:
                    DoubleClickStoryboard?.Resume();
                    break;
                case ExerciseState.LeftToRight:
                    LeftToRightStoryboard?.Resume();
                    break;
                case ExerciseState.RightToLeft:
                    RightToLeftStoryboard?.Resume();
                    break;
            }
        }

        /// <summary>
        /// Starts a fresh session from the first stage and resets the counter, the gate and the
        /// success flag, so a repeated run starts the same way as the first one.
        /// </summary>
        private void btn_begin_Click(object sender, RoutedEventArgs e)
        {
            btn_begin.Visibility = System.Windows.Visibility.Hidden;
            stackpanel_btns.Visibility = System.Windows.Visibility.Hidden;
            SendMsg("sim_tof_start");
            Count = 0;
            IsExercise = true;
            isReception = true;
            IsSucceed = false;
            State = ExerciseState.RightToLeft;
            RightToLeftStoryboard?.Begin();
            PluginAPI.LogHelper.WriteLog("tof exercise start");
        }

        /// <summary>
        /// Feeds a right-to-left gesture through the same path as a recognized one, so the stage
        /// logic can be driven without the device.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ExerciseCallback(ExerciseState.RightToLeft);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ExerciseCallback(ExerciseState.LeftToRight);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ExerciseCallback(ExerciseState.DoubleClick);
        }

        /// <summary>
        /// After any size change, including the scaling done in the constructor, AssistTool
        /// positions the window on screen again.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PluginAPI.AssistTool.SetWindowLocationInScreen(this);
        }
    }
}
