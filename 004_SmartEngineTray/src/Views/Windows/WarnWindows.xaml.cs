/*
 * Pops up a topmost window with its bottom-right corner at the mouse cursor and, on opening,
 * writes 1 to the RestoreSystemError DWORD under the GPU module settings in the 64-bit local
 * machine registry. Clicking the text or releasing the mouse on the grid sends showHomeCmd with
 * Page=F1003 to the server and closes; losing focus also closes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using PluginAPI;
using SmartEngineTray.Helpers;

namespace SmartEngineTray.Views.Windows
{
    /// <summary>
    /// WarnWindows.xaml 的交互逻辑
    /// </summary>
    public partial class WarnWindows : Window
    {
        public WarnWindows()
        {
            InitializeComponent();
            APIWraper.RECT rect = new APIWraper.RECT();
            APIWraper.GetWindowRect(APIWraper.GetDesktopWindow(), out rect);
            // Desktop width in DIPs over its width in pixels turns cursor pixels into DIPs, e.g.
            // 1280 / 1920 ≈ 0.667 at 150 % scaling, so a cursor at x 1900 maps to about 1267.
            double scale = SystemParameters.PrimaryScreenWidth / (rect.Right - rect.Left);
            Point cursorPosition = MousePostion.GetCursorPosition();
            base.Top = (cursorPosition.Y * scale - this.Height);
            base.Left = (cursorPosition.X * scale - this.Width);
            base.Topmost = true;
            ClearGPUOverclockError();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SendShowHomeCmd();
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Exceptions from Close, such as when the window is already closing, are swallowed.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            { 
                Close(); 
            }
            catch
            {
            }
        }

        private void ClearGPUOverclockError()
        {
            RegeditHelper.SetLocalMachineRegValue64(@"SOFTWARE\Evritra\SmartEngine\ModuleSettings\GPU", "RestoreSystemError", 1.ToString(), RegistryValueKind.DWord);
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SendShowHomeCmd();
            Close();
        }

        private void SendShowHomeCmd()
        {
            App.SendMsgToServer("showHomeCmd", "Page=F1003");
        }
    }
}
