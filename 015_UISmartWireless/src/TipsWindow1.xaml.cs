/*
 * Shows a modal notice whose text depends on a numeric code and, for code 99, on a Wi-Fi name. The
 * window is scaled the same way as the other dialogs, and its single button closes it with
 * DialogResult true.
 */
using PluginAPI;
using System.Windows;

namespace UISmartWireless
{
    public partial class TipsWindow1 : Window
    {
        public TipsWindow1(int tips = 1, string wifi_name = "")
        {
            InitializeComponent();
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            // Only codes 1, 3 and 99 set a message. Any other code, including 2, leaves text_tips1
            // as the XAML defines it, and wifi_name is used only for code 99.
            if (1 == tips)
            {
                text_tips1.Text = "WIFI账号密码错误，请重新手动连接该WIFI网络。";
            }
            else if (3 == tips)
            {
                text_tips1.Text = "未知错误，请检查网络后到系统设置中重连。";
            }
            else if (99 == tips)
            {
                text_tips1.Text = "请使用windows系统连接和访问企业安全网络："+ wifi_name + "。";
            }
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
