/*
 * Pop-up message window that is created once and reused. ShowMessage places it with its
 * bottom-right corner at the mouse cursor and shows it. It hides again when it loses focus or when
 * its cancel button is clicked, and isshowmessage limits the focus-loss hiding to windows that
 * ShowMessage has opened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using SmartEngineTray.Helpers;

namespace SmartEngineTray.Views
{
    /// <summary>
    /// LFHMessage.xaml 的交互逻辑
    /// </summary>
    public partial class LFHMessage : Window
    {
        public LFHMessage()
        {
            InitializeComponent();
        }

        public bool isshowmessage = false;

        /// <summary>
        /// Show message比较起来生成跟关闭动态窗口的方式，通过实例化提前生成窗体速度更快
        /// </summary>
        public void ShowMessage()
        {
            // Any exception while placing or showing the window is swallowed, so a failure leaves
            // the window unshown with the flag already set.
            try
            {
                isshowmessage = true;
                APIWraper.RECT wa;
                APIWraper.GetWindowRect(APIWraper.GetDesktopWindow(), out wa);
                // Converts physical pixels to WPF units: with a primary screen width of 1536 units
                // and a desktop window 1920 pixels wide, radio is 0.8, so a cursor at (1000, 800)
                // puts Left at 800 - Width and Top at 640 - Height.
                double radio = SystemParameters.PrimaryScreenWidth / (wa.Right - wa.Left);
                Point point = MousePostion.GetCursorPosition();
                Top = point.Y * radio - Height;
                Left = point.X * radio - Width;
                Show();//提示窗口显示
                Activate();//激活窗口，鼠标出现后能及时去掉默认光标
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 鼠标点击窗体以外，窗体隐藏
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (isshowmessage)
            {
                Hide();
            }
        }


        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            isshowmessage = false;
            Hide();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
