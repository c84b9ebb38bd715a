using System.Windows;
using System.Windows.Controls;

namespace UISmartWireless.Controls
{
    /// <summary>
    /// WifiItem.xaml 的交互逻辑：WiFi 列表中的一个网络
    /// </summary>
    public partial class WifiItem : RadioButton
    {
        public WifiItem()
        {
            InitializeComponent();
        }

        public string WifiName { get; set; }

        /// <summary>
        /// Signal strength as the service reports it.
        /// </summary>
        public int WifiScore { get; set; }

        public int WifiConnecting { get; set; }

        /// <summary>
        /// 0 not connected; 1 connected to an encrypted network, 2 to an open one.
        /// </summary>
        public int WifiConnected { get; set; }

        /// <summary>
        /// 0 open, 1 password, 2 enterprise.
        /// </summary>
        public int WifiEncry { get; set; }

        public int WifiCount { get; set; }

        /// <summary>
        /// Marks the network as the one being connected.
        /// </summary>
        public void IsCheckedClick()
        {
            IsChecked = true;
            WifiConnecting = 1;
            ShowState();
        }

        private void WifiItem_Loaded(object sender, RoutedEventArgs e)
        {
            ShowState();
        }

        private void ShowState()
        {
            NameText.Text = WifiEncry == 0 ? WifiName : WifiName + " (加密)";
            SignalText.Text = "信号 " + WifiScore;
            StateText.Text = WifiConnected != 0 ? "已连接" : WifiConnecting != 0 ? "连接中" : string.Empty;
        }
    }
}
