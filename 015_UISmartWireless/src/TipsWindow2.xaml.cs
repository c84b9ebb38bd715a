/*
 * Shows a fixed modal notice, scaled by AssistTool.GetScaleValue, that the user closes with one
 * button.
 */
using PluginAPI;
using System.Windows;

namespace UISmartWireless
{
    public partial class TipsWindow2 : Window
    {
        public TipsWindow2()
        {
            InitializeComponent();
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing through this button always reports true, so the caller cannot tell it apart
            // from a confirmation.
            this.DialogResult = true;
            this.Close();
        }
    }
}
