/*
 * Shows a small draggable notice window whose text depends on the constructor argument. 1, the
 * default, reports that the microphone is not working and 2 that the speaker is not working. Any
 * other value leaves the text set by the markup.
 */
using PluginAPI;
using System.Windows;
using System.Windows.Input;

namespace UISmartNoiseCancelling
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(int value = 1)
        {
            this.InitializeComponent();
            // The window opens at its design size times the factor from AssistTool.GetScaleValue
            // and cannot be shrunk below it; for example, a width of 400 with a factor of 1.5
            // gives 600.
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            Width = MinWidth;
            Height = MinHeight;

            switch (value)
            {
                case 1:
                    textblock.Text = "您的麦克风无法正常工作。";
                    break;
                case 2:
                    textblock.Text = "您的扬声器无法正常工作。";
                    break;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
