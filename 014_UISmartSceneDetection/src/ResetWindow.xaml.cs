/*
 * Confirmation dialog for restoring a scene's settings to factory state; the caller reads
 * DialogResult, which is true after confirming and false after closing.
 */
using Microsoft.Win32;
using PluginAPI;
using System.Windows;
using System.Windows.Controls;

namespace UISmartSceneDetection
{
    /// <summary>
    /// ResetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResetWindow : Window
    {
        string regPath = string.Empty;
        string property = string.Empty;
        public ResetWindow(string regPath, string property,string scene)
        {
            InitializeComponent();
            // Multiplies the designed size by the AssistTool scale factor and uses the result as
            // both minimum and starting size, e.g. a Width of 400 at scale 1.5 becomes 600.
            double scale = AssistTool.GetScaleValue(this);
            MinWidth = Width * scale;
            MinHeight = Height * scale;
            Width = MinWidth;
            Height = MinHeight;
            this.regPath = regPath;
            this.property = property;

          
            text_paragraph.Text = "该操作将恢复当前"+ scene + "的设置参数到出厂状态。";

        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            if (cbx_NotTip.IsChecked == true)
            {
                // Only when cbx_NotTip is checked does it write DWord 1 to the given local-machine
                // value, before confirmation is reported.
                RegeditHelper.SetLocalMachineRegValue64(regPath, property, "1", RegistryValueKind.DWord);
            }
            DialogResult = true;
            Close();
        }
    }
}
