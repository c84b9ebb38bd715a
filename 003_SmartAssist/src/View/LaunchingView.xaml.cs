/*
 * Runs the startup splash window. When the window loads, a rotate animation starts. Each
 * completion of the rotate, zoom and ExitStory1 animations either starts the next animation or,
 * once the main UI has reported it is loaded, jumps straight to ExitStory3, whose completion
 * closes the window. StoryUI records which step is running, and isLoadedUI is the flag shared with
 * ExitLaunching. The window size and the view model's offsets are scaled by
 * AssistTool.GetScaleValue in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Threading;
using SmartAssist.ViewModels;
using SmartAssist.Common;
using PluginAPI;

namespace SmartAssist.View
{
    /// <summary>
    /// LaunchingView.xaml 的交互逻辑
    /// </summary>
    public partial class LaunchingView : Window
    {
        /// <summary>
        /// Created on first access to WinAnimation and returned again on later accesses.
        /// </summary>
        private static LaunchingView win_animation;
        public static LaunchingView WinAnimation
        {
            get
            {
                if (win_animation == null)
                {
                    win_animation = new LaunchingView();
                }
                return win_animation;
            }
        }

        /// <summary>
        /// Invoked by the caller when its UI is ready. It logs the time elapsed since construction
        /// and sets isLoadedUI. If the chain has already reached ExitStory2 (StoryUI 4), it starts
        /// ExitStory3, then passes this window to the given action.
        /// </summary>
        public Action<Action<Window>> ExitLaunching { get; }

        Storyboard zoomStory;
        Storyboard rorataStory;

        Storyboard exitStory1;
        Storyboard exitStory2;
        Storyboard exitStory3;

        LauchingViewModel viewModel;

        private bool isLoadedUI = false;
        /// <summary>
        /// Step marker: 1 rotate, 2 zoom, 3 ExitStory1, 4 ExitStory2, 5 exit started; only 4 is
        /// tested, in ExitLaunching.
        /// </summary>
        private int StoryUI = 1;
        Action<Window> showAction;
        private DateTime t;
        public LaunchingView()
        {
            InitializeComponent();

            exitStory1 = this.FindResource("ExitStory1") as Storyboard;
            exitStory2 = this.FindResource("ExitStory2") as Storyboard;
            exitStory3 = this.FindResource("ExitStory3") as Storyboard;

            zoomStory = this.FindResource("ZoomStory") as Storyboard;
            rorataStory = this.FindResource("RotateStory") as Storyboard;
            viewModel = new LauchingViewModel();
            this.DataContext = viewModel;

            double scaleValue = AssistTool.GetScaleValue(this);
            double width = this.Width * scaleValue;
            double height = this.Height * scaleValue;
            this.MinWidth = this.Width * scaleValue;
            this.MinHeight = this.Height * scaleValue;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;

            // Offsets are half the scaled size, negated; e.g. Width 400 at scale 1.5 gives width
            // 600 and MoveTitleXPoint -(300 - 96) = -204.
            viewModel.MoveTitleXPoint = (width / 2 - 96) * -1;

            viewModel.MoveTitleYPoint = (height / 2 - 0) * -1;
            viewModel.MoveIconXPoint = (width / 2 - 0) * -1;
            viewModel.MoveIconYPoint = (height / 2 - 0) * -1;

            t = DateTime.Now;
            this.Loaded += LaunchingView_Loaded;
            ExitLaunching = (p) =>
            {
                PluginAPI.LogHelper.WriteLog(string.Format("UI Loading time: {0}", DateTime.Now - t));
                this.isLoadedUI = true;
                if (this.StoryUI == 4)
                {
                    exitStory3.Begin();
                }
                p.Invoke(this);
            };
        }
       
        private void LaunchingView_Loaded(object sender, RoutedEventArgs e)
        {
            rorataStory.Begin();
        }

        public void LaunchingViewClose()
        {
            // Dispatcher.Invoke runs the body on the window's thread and waits, so the 500 ms
            // sleep holds that thread before ExitStory3 starts.
            this.Dispatcher.Invoke(new Action(() =>

            {
                PluginAPI.LogHelper.WriteLog("LaunchingViewClose");
                System.Threading.Thread.Sleep(500);
                exitStory3.Begin();
            }));
        }
        private void RotateStory_Storyboard_Completed(object sender, EventArgs e)
        {
            if (this.isLoadedUI)
            {
                this.StoryUI = 5;
                exitStory3.Begin();
            }
            else
            {
                this.StoryUI = 2;
                zoomStory.Begin();
            }
        }

        private void ZoomStory_Storyboard_Completed(object sender, EventArgs e)
        {
            if (this.isLoadedUI)
            {
                this.StoryUI = 5;
                exitStory3.Begin();

            }
            else
            {
                this.StoryUI = 3;
                exitStory1.Begin();
            }
            // Hidden after the zoom in both branches.
            RotateImg.Visibility = Visibility.Hidden;
        }

        private void ExitStory1_Storyboard_Completed(object sender, EventArgs e)
        {
            if (this.isLoadedUI)
            {
                this.StoryUI = 5;
                exitStory3.Begin();
            }
            else
            {
                this.StoryUI = 4;
                exitStory2.Begin();
            }

        }

        private void ExitStory3_Storyboard_Completed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Passes the window to AssistTool.SetWindowLocationInScreen each time the grid's size
        /// changes.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AssistTool.SetWindowLocationInScreen(this);
        }
    }
}
