/*
 * A modal tip whose text and buttons depend on the OCMode passed in. E_DISABLE_DC asks the user to
 * plug in power and shows ConfirmBtn. E_DISABLE_BSM names the current and target performance modes
 * from SEUIText.ItsText and shows Btn. Confirm closes with DialogResult true; cancel and close
 * give false.
 */
using System.Windows;
using System.Windows.Input;
using UIGPUOverclock.Common;

namespace UIGPUOverclock.Controls
{
    /// <summary>
    /// TipsMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class TipsMessageBox : Window
    {
        public TipsMessageBox(OCMode mode)
        {
            InitializeComponent();
            // The XAML size is multiplied by the display scale and then used both as the minimum
            // and as the opening size.
            double scale = PluginAPI.AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            // Any other mode leaves the text and button visibility as the XAML defines them.
            switch (mode)
            {
                case OCMode.E_DISABLE_DC:
                    {
                        textBlock1.Text = "您需要插入电源，才能开启显卡超频。";
                        ConfirmBtn.Visibility = Visibility.Visible;
                        Btn.Visibility = Visibility.Collapsed;
                        break;
                    }
                case OCMode.E_DISABLE_BSM:
                    {
                        string eco = PluginAPI.SEUIText.Instance.ItsText.Eco;
                        string turbo = PluginAPI.SEUIText.Instance.ItsText.Turbo;
                        textBlock1.Text = "当前性能切换状态为" + eco + "，需要帮您切换到" + turbo + "，来开启显卡超频。";
                        ConfirmBtn.Visibility = Visibility.Collapsed;
                        Btn.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        //取消
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            this.DialogResult = false;
            this.Close();
        }
        //确定
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        //窗体关闭事件
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        //鼠标持续按下事件
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must run while the left button is down, which this handler ensures.
            DragMove();
        }
    }
}
