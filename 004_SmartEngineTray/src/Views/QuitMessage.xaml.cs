#region using

using PluginAPI;
using SmartEngineTray.Helpers;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion using

namespace SmartEngineTray.Views
{
    /// <summary>
    /// QuitMessage.xaml 的交互逻辑
    /// </summary>
    public partial class QuitMessage : Window
    {
        #region Properties
        
        public bool isshowmessage = false;


        #endregion

        #region Constructor

        public QuitMessage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Show message
        /// </summary>
        public void ShowMessage()
        {
            try
            {
                isshowmessage = true;
                APIWraper.RECT Fullrct;
                Fullrct = new APIWraper.RECT(); //显示屏的坐标
                APIWraper.GetWindowRect(APIWraper.GetDesktopWindow(), out Fullrct);
                // Ratio of WPF units to desktop pixels, used to convert the raw cursor position.
                // At 125% scaling, 1536 / 1920 = 0.8.
                double screenscale = SystemParameters.PrimaryScreenWidth / (Fullrct.Right - Fullrct.Left);//计算分辨率缩放比例。
                var CursorXY = MousePostion.GetCursorPosition(); //获取鼠标坐标
                // Subtracting the window size puts its bottom-right corner at the cursor. A cursor
                // at (1900, 1060) px with scale 0.8 gives Left = 1520 − 300 = 1220 and Top = 848 −
                // 150 = 698.
                var yaxis = CursorXY.Y * screenscale - this.Height;          //设置窗体显示的y坐标
                var xaxis = CursorXY.X * screenscale - this.Width;    //设置窗体显示的x坐标
                // Only the top-left corner is clamped to the primary screen, so the window's far
                // edges can still extend past it.
                this.Top = Math.Max(0, Math.Min(SystemParameters.PrimaryScreenHeight, yaxis));
                this.Left = Math.Max(0, Math.Min(SystemParameters.PrimaryScreenWidth, xaxis));
                // 窗体显示
                this.Show();
                // 激活窗体并给予它焦点
                this.Activate();
            }
            catch (Exception e)
            {

            }
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Focus leaving the window hides it, but only once ShowMessage has set the flag.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if(isshowmessage)
            {
                this.Hide();
            }
        }
        private void sure_Click(object sender, RoutedEventArgs e)
        {
            // Invoke from the UI thread runs inline, so the hide, tray removal and closeHome
            // message all happen before Exit. The 300 ms sleep blocks that thread until then.
            this.Dispatcher.Invoke((Action)delegate
            {
                Hide();
                App.HideTray();
                App.SendMsgToServer("closeHome");
                System.Threading.Thread.Sleep(300);
            });
            Environment.Exit(-1);
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, as when focus leaves it, so the tray's "quit" can show it again.
            Hide();
        }
        /// <summary>
        /// if user want to move windows. it can be act by doing mouse button down on the gird.
        /// this function can give the direction to the system, move Windows.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #endregion
    }


}
