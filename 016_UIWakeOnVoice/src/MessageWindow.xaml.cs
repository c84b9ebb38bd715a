/*
 * Shows a fixed-size message window that can be dragged by its grid and closed with its button.
 */
using PluginAPI;
using System.Windows;
using System.Windows.Input;

namespace UIWakeOnVoice
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            this.InitializeComponent();
      
            // The designed Width and Height are multiplied by the factor from
            // AssistTool.GetScaleValue, and the result becomes both the minimum and the starting
            // size.
            var value = AssistTool.GetScaleValue(this);
            MinWidth = Width * value;
            MinHeight = Height * value;
            Width = MinWidth;
            Height = MinHeight;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
