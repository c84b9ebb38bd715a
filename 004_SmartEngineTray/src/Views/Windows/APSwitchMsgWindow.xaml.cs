/*
 * Shows a prompt naming a network taken from the first constructor argument, shortened to fit.
 * Either button sends connect_best_ap to the wireless plugin module, with isconnect 1 for cancel
 * and 2 for OK, then closes the window, clears Instance and calls GCClean.Instance.RunGCClean. The
 * no-tips checkbox stores the current date in a per-user registry value, so it reads back as
 * checked only on the same day.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using PluginAPI;
using SmartEngineTray.Helpers;

namespace SmartEngineTray.Views.Windows
{
    /// <summary>
    /// APSwitchMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class APSwitchMsgWindow : Window
    {
        private static APSwitchMsgWindow g_instance;
        /// <summary>
        /// Per-user key and value holding the date the no-tips box was last ticked.
        /// </summary>
        private const string regPath = @"SOFTWARE\Evritra\SmartEngine\Configs";
        private const string property = "se_apswitch_notips";

        public static APSwitchMsgWindow Instance
        {
            get
            {
                return g_instance;
            }
            set
            {
                APSwitchMsgWindow.g_instance = value;
            }
        }

        public APSwitchMsgWindow(string nwlan, string owlan)
        {
            InitializeComponent();
            double scale = PluginAPI.AssistTool.GetScaleValue(this);
            base.MinWidth = base.Width * scale;
            base.MinHeight = base.Height * scale;
            base.Width = base.MinWidth;
            base.Height = base.MinHeight;
            // A missing value falls back to the same fixed string that unticking writes; the box
            // is checked only when the stored text equals the current date as yyyy-MM-dd.
            var val = RegeditHelper.GetCurrentUserRegValue(regPath, property, "2022-11-10")?.ToString() ?? "";
            cbx_NotTip.IsChecked = val == DateTime.Now.ToString("yyyy-MM-dd");
            CheckStringChinese(run1, nwlan);

        }

        /// <summary>
        /// Treats any character above 127 as wide. Wide names over 6 characters keep the first 4
        /// and last 3, other names over 13 keep the first 8 and last 5, e.g. "MyHomeNetwork_5G"
        /// becomes "MyHomeNe...rk_5G"; shortened names get the full text as tooltip and a blue
        /// colour, short ones stay white. text must not be null.
        /// </summary>
        private void CheckStringChinese(Run run, string text)
        {
            BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
            var hasWide = false;
            foreach (char c in text)
            {
                if (c > 127)
                {
                    hasWide = true;
                    break;
                }
            }
            if (hasWide)
            {
                if (text.Length > 6)
                {
                    run.Text = text.Substring(0, 4) + "..." + text.Substring(text.Length - 3, 3);
                    run.ToolTip = text;
                    run.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFromString("#1B7BEA");
                }
                else
                {
                    run.Text = text;
                    run.Foreground = (System.Windows.Media.Brush)Brushes.White;
                }
            }
            else if (text.Length > 13)
            {
                run.Text = text.Substring(0, 8) + "..." + text.Substring(text.Length - 5, 5);
                run.ToolTip = text;
                run.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFromString("#1B7BEA");
            }
            else
            {
                run.Text = text;
                run.Foreground = (System.Windows.Media.Brush)Brushes.White;
            }
        }

        public void ShowMessage()
        {
            try
            {
                // Bottom-right of the work area, 10 px from the right and 30 px above the bottom;
                // errors are ignored.
                this.Left = (SystemParameters.WorkArea.Right - this.Width - 10.0);
                this.Top = (SystemParameters.WorkArea.Bottom - this.Height - 30.0);
                this.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            SendAPSwitch(1);
            windows_close();
        }
        private void windows_close()
        {
            this.Close();
            APSwitchMsgWindow.Instance = null;
            GCClean.Instance.RunGCClean();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void SendAPSwitch(int isConnect = 2)
        {
            LogHelper.WriteLog("send msg to 3001, do ap switch.");
            // Doubled braces are escapes for string.Format, so the default gives {"isconnect":2}.
            string properties = string.Format("{{\"isconnect\":{0}}}", isConnect);
            LPCMsgHelper.Instance.SendMsgToModule("connect_best_ap", properties, PCMMessageModule.PcmMessageModuleWirelessplugin);
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            SendAPSwitch(2);
            windows_close();
        }

        private void cbx_NotTip_Click(object sender, RoutedEventArgs e)
        {
            if (cbx_NotTip.IsChecked == true)
            {
                RegeditHelper.SetCurrentUserRegValue(regPath, property, DateTime.Now.ToString("yyyy-MM-dd"), RegistryValueKind.String);
            }
            else
            {
                // Unticking writes the constructor's fallback string in place of the date.
                RegeditHelper.SetCurrentUserRegValue(regPath, property, "2022-11-10", RegistryValueKind.String);
            }
        }
    }
}
