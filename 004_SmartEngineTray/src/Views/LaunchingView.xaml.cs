/*
 * Launch splash window that scales itself to the display, plays a rotation animation on load and
 * then steps through zoom and exit storyboards, while a background task decides when to close it.
 * The task and the UI thread share SEIsLoading and m_is_show, and closing from the task goes
 * through LaunchingViewClose, which marshals to the dispatcher. The Move* properties raise
 * PropertyChanged and are read through a DataContext set to the window itself, giving offsets for
 * the animations.
 */
using PluginAPI;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace SmartEngineTray.Views
{
    /// <summary>
    /// LaunchingView.xaml 的交互逻辑
    /// </summary>
    public partial class LaunchingView : Window, INotifyPropertyChanged
    {
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        double _moveIconXPoint = 0;
        double _moveIconYPoint = 0;
        double _moveTitleXPoint = 0;
        double _moveTitleYPoint = 0;
        public double MoveIconXPoint
        {
            get 
            {
                return _moveIconXPoint;
            }

            set 
            {
                _moveIconXPoint = value;
                OnPropertyChanged("MoveIconXPoint");
            }
        }

        public double MoveIconYPoint
        {
            get
            {
                return _moveIconYPoint;
            }

            set
            {
                _moveIconYPoint = value;
                OnPropertyChanged("MoveIconYPoint");
            }
        }

        public double MoveTitleXPoint
        {
            get
            {
                return _moveTitleXPoint;
            }

            set
            {
                _moveTitleXPoint = value;
                OnPropertyChanged("MoveTitleXPoint");
            }
        }

        public double MoveTitleYPoint
        {
            get
            {
                return _moveTitleYPoint;
            }

            set
            {
                _moveTitleYPoint = value;
                OnPropertyChanged("MoveTitleYPoint");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private static LaunchingView win_animation = null;
        public static LaunchingView WinAnimation { get => win_animation; set => win_animation = value; }
        int StoryUI = 1;

        private bool m_is_show = false;
        public bool IsShow => m_is_show;

        private Storyboard zoomStory;
        private Storyboard rorataStory;
        private Storyboard exitStory1;
        private Storyboard exitStory2;
        private Storyboard exitStory3;

        public LaunchingView()
        {
            InitializeComponent();
            exitStory1 = this.FindResource("ExitStory1") as Storyboard;
            exitStory2 = this.FindResource("ExitStory2") as Storyboard;
            exitStory3 = this.FindResource("ExitStory3") as Storyboard;
            zoomStory = this.FindResource("ZoomStory") as Storyboard;
            rorataStory = this.FindResource("RotateStory") as Storyboard;

            this.DataContext = this;
            // Scales the design size by the display factor: with Width 400, Height 300 and a
            // factor of 1.25 the window becomes 500 by 375, the icon offset is (-250, -187.5) and
            // the title offset is (-154, -187.5), its X shortened by 96.
            double radio = PluginAPI.AssistTool.GetScaleValue(this);
            double m_w = this.Width * radio;
            double m_h = this.Height * radio;
            this.MinWidth = this.Width * radio;
            this.MinHeight = this.Height * radio;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            MoveTitleXPoint = (m_w / 2 - 96) * -1;
            MoveTitleYPoint = (m_h / 2 - 0) * -1;
            MoveIconXPoint = (m_w / 2 - 0) * -1;
            MoveIconYPoint = (m_h / 2 - 0) * -1;

            // Set before Loaded runs, so the closing task sees IsShow as true.
            m_is_show = true;
            this.Loaded += LaunchingView_Loaded;
        }

        public bool SEIsLoading { get; set; }

        private void LaunchingView_Loaded(object sender, RoutedEventArgs e)
        {
            rorataStory.Begin();
            t_task = new Task(() =>
            {
                SEIsLoading = false;
                // Each pass sets the flag and sleeps 5 seconds, and the loop repeats only if
                // another caller sets SEIsLoading back to false during the sleep, so it ends after
                // 5 seconds without such a reset.
                while (!SEIsLoading)
                {
                    SEIsLoading = true;
                    Thread.Sleep(5000);
                }
                bool createNew;
                // Requests initial ownership of the mutex named SmartAssist. createNew is true
                // only if no mutex of that name already existed, and only then does the splash
                // close, provided it is still shown.
                Mutex close = new Mutex(true, "SmartAssist", out createNew);
                if (createNew && IsShow)
                {
                    LogHelper.WriteLog("LaunchingView mutex SmartAssist Close");
                    LaunchingViewClose();
                }
                close.Dispose();
            });
            t_task.Start();
        }

        public void LaunchingViewClose()
        {
            // Invoke is needed because the caller may be the background task, and closing also
            // clears the static WinAnimation reference.
            this.Dispatcher.Invoke(new Action(() =>
            {
                m_is_show = false;
                Close();
                WinAnimation = null;
                GCClean.Instance.RunGCClean();
            }));
        }

        private void RotateStory_Storyboard_Completed(object sender, EventArgs e)
        {
            // StoryUI records the stage reached: 2 for zoom, 3 for the first exit, 4 for the
            // second exit and 5 for the final exit. Whenever isLoadedUI is true, any stage jumps
            // to ExitStory3, whose completion closes the window.
            if (isLoadedUI)
            {
                StoryUI = 5;
                exitStory3.Begin();
            }
            else
            {
                StoryUI = 2;
                zoomStory.Begin();
            }
        }

        private void ZoomStory_Storyboard_Completed(object sender, EventArgs e)
        {
            if (isLoadedUI)
            {
                StoryUI = 5;
                exitStory3.Begin();
            }
            else
            {
                StoryUI = 3;
                exitStory1.Begin();
            }
            // The rotating image is collapsed once the zoom ends, whichever storyboard follows.
            RotateImg.Visibility = Visibility.Collapsed;
        }

        private void ExitStory1_Storyboard_Completed(object sender, EventArgs e)
        {
            if (isLoadedUI)
            {
                StoryUI = 5;
                exitStory3.Begin();
            }
            else
            {
                StoryUI = 4;
                exitStory2.Begin();
            }
        }

        private void ExitStory3_Storyboard_Completed(object sender, EventArgs e)
        {
            LogHelper.WriteLog("ExitStory3_Storyboard_Completed");
            // Clearing m_is_show means a later IsShow check by the background task sees the window
            // as closed and does not close it again.
            m_is_show = false;
            this.Close();
        }

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Repositions the window on screen whenever the grid's size changes.
            AssistTool.SetWindowLocationInScreen(this);
        }

        private bool isLoadedUI = false;
        Task t_task = null;
    }
}
