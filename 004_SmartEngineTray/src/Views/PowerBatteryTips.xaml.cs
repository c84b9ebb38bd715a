/*
 * Shows a small prompt in the bottom-right corner of the work area that asks the user to confirm a
 * battery setting. ShowMessage positions and shows the window. Each button reports the choice
 * through BDataMethod.clickEvent, as "1" for confirm or "0" for cancel. Only the confirm path also
 * sends "set_battery_tray" to the smart-battery module and logs it. Both buttons then clear
 * IsShow, close the window and run GCClean; IsShow and the static PowerBatteryTipsWin are public
 * state that other code can read.
 */
#region using

using SmartEngineTray.Helpers;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion using

namespace SmartEngineTray.Views
{
    /// <summary>
    /// PowerBatteryTips.xaml 的交互逻辑
    /// </summary>
    public partial class PowerBatteryTips : Window
    {
        public static PowerBatteryTips PowerBatteryTipsWin;

        #region Properties

        /// <summary>
        /// True from ShowMessage until a button closes the window through windows_close.
        /// </summary>
        public bool IsShow = false;

        #endregion

        #region Constructor

        public PowerBatteryTips()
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
                IsShow = true;
                // The window sits 10 units from the work-area right edge and 30 from its bottom;
                // for example, a right edge of 1920 and a Width of 300 give Left 1610. Width and
                // Height must be explicit numbers, not Auto, or the result is NaN.
                Left = System.Windows.SystemParameters.WorkArea.Right - this.Width - 10;
                Top = System.Windows.SystemParameters.WorkArea.Bottom - this.Height - 30;
                // 窗体显示
                Show();
                // 激活窗体并给予它焦点
                Activate();
            }
            catch (Exception e)
            {

            }
        }
        
        #endregion

        #region Events

        private void sure_Click(object sender, RoutedEventArgs e)
        {
            SendSetBattery(true);
            windows_close();
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            SendSetBattery(false);
            windows_close();
        }
        private void windows_close()
        {
            IsShow = false;
            // A closed WPF window cannot be shown again, so each later prompt needs a new
            // instance.
            Close();
            GCClean.Instance.RunGCClean();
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

        #region private method
        private void SendSetBattery(bool b)
        {
            // The click event records "1" for the confirm button and "0" for the cancel button.
            string Value = b ? "1" : "0";
            BDataMethod.clickEvent("SBT0002", "Value", Value);
            // Cancel only records the choice; no command is sent to the battery module.
            if (b)
            {
                LPCMsgHelper.Instance.SendMsgToModule("set_battery_tray", PCMMessageModule.PcmMessageModuleSmartbattery);
                LogHelper.WriteLog("Battery Send Cmd " + "set_battery_tray");
            }
        }

        #endregion
    }
}
