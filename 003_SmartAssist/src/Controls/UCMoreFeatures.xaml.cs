/*
 * WPF user control with no code of its own beyond loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace SmartAssist.Controls
{
    public partial class UCMoreFeatures : UserControl
    {
        public UCMoreFeatures()
        {
            this.InitializeComponent();
        }
    }
}
