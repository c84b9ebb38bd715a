/*
 * Asks the user to confirm leaving a recording step and hands the answer back through DialogResult
 * to whoever called ShowDialog. An n of 1 shows the record-stage text and 2 the verify-stage text.
 */
using PluginAPI;
using System.Windows;
using System.Windows.Input;

namespace UISmartNoiseCancelling
{
    /// <summary>
    /// MsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgWindow : Window
    {
        public MsgWindow(int n)
        {
            this.InitializeComponent();
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            Width = MinWidth;
            Height = MinHeight;

            // Any n other than 1 or 2 leaves both text blocks as the markup sets them.
            switch (n)
            {
                case 1:
                    textBlock_record.Visibility = Visibility.Visible;
                    textBlock_verify.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    textBlock_record.Visibility = Visibility.Collapsed;
                    textBlock_verify.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it, so ShowDialog returns
        /// true here and false from the cancel and close buttons.
        /// </summary>
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
