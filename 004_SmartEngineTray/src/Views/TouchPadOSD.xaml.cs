/*
 * Shows a full-screen, topmost overlay that plays the "lightStory" storyboard three times and then
 * closes itself. On load, SetWindowPos forces the window to the top and sizes it to the primary
 * screen, and then the storyboard starts. Each time the storyboard completes, a background task
 * counts the play and hands control back to the dispatcher, which either restarts the storyboard
 * or, after the third play, resets the counter and closes. While the animation changes lightitem's
 * height, volumenum shows that height as a whole number. A left click on the image or any key
 * press closes the window early, and every close goes through windows_close.
 */
#region using

using PluginAPI;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using SmartEngineTray.Helpers;

#endregion using

namespace SmartEngineTray.Views
{
    /// <summary>
    /// TouchPadOSD.xaml 的交互逻辑
    /// </summary>
    public partial class TouchPadOSD : Window
    {
        #region Fields

        private Storyboard storyboard;    // 动画资源
        /// <summary>
        /// Counts completed plays; it is reset to 0 after the third so a reused count starts fresh.
        /// </summary>
        private int index = 0;          // 动画执行次数

        #endregion

        #region Properties

        private const int SWP_SHOWWINDOW = 0x0040;
        /// <summary>
        /// The Win32 value -1 places the window above all non-topmost windows, and SWP_SHOWWINDOW
        /// also makes it visible.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TouchPadOSD class.
        /// </summary>
        public TouchPadOSD()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;          // 加载事件
        }

        #endregion

        #region Method

        /// <summary>
        /// 窗口加载完成后触发，将触控板的动画Storyboard资源保存并执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //使用setwindowpos函数让该程序界面显示在最顶层，并给它设置一个大小
            SetWindowPos(new System.Windows.Interop.WindowInteropHelper(this).Handle, HWND_TOPMOST, 0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, SWP_SHOWWINDOW);

            // FindResource throws if the key is missing, so the null checks only cover a resource
            // that is not a Storyboard.
            storyboard = FindResource("lightStory") as Storyboard;
            storyboard?.Begin();
        }

        #endregion

        #region Events

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            windows_close();
        }

        /// <summary>
        /// 动态显示数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lightitem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Convert.ToInt32 rounds to even: a height of 42.5 shows 42 and 43.5 shows 44. A NaN
            // height throws.
            volumenum.Text =Convert.ToInt32( lightitem.Height).ToString();
        }

        /// <summary>
        /// 首先结束动画播放，让动画循环播放3次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            storyboard?.Stop();

            Task task = new Task(() =>
            {
                // Trace: the first completion makes index 1 and the second makes it 2, and both
                // restart the storyboard. The third makes it 3 and closes, so the animation plays
                // three times in total.
                index++;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (index < 3)
                    {
                        // Begin runs on the dispatcher because the storyboard belongs to the UI
                        // thread.
                        storyboard.Begin();
                    }
                    else
                    {
                        index = 0;
                        storyboard.Stop();

                        windows_close();
                    }
                }));
            });
            task.Start();
        }

        /// <summary>
        /// 按键后结束当前界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            windows_close();
        }

        #endregion

        private void windows_close()
        {
            // Every close path ends here, so GCClean runs once for each window that closes through
            // it.
            Close();
            GCClean.Instance.RunGCClean();
        }
    }
}
