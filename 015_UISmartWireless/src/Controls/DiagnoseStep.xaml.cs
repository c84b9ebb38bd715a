/*
 * One row of the network diagnosis: a title, a result and a status word. Each property writes
 * straight to a named TextBlock instead of being a dependency property, so none of them can be a
 * binding target. The status setter sets both the status word and the result's colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UISmartWireless.Common;

namespace UISmartWireless.Controls
{
    /// <summary>
    /// DiagnoseStep.xaml 的交互逻辑：网络诊断的一步
    /// </summary>
    public partial class DiagnoseStep : UserControl
    {
        private DiagnoseStatus _diagnoseStatus;

        public DiagnoseStep()
        {
            InitializeComponent();
        }

        public string DiagnoseTitleProperty
        {
            get { return TitleText.Text; }
            set { TitleText.Text = value; }
        }

        public string DiagnoseResultProperty
        {
            get { return ResultText.Text; }
            set { ResultText.Text = value; }
        }

        /// <summary>
        /// A running step says so; a failed one shows its result in red.
        /// </summary>
        public DiagnoseStatus DiagnoseStatusProperty
        {
            get { return _diagnoseStatus; }
            set
            {
                _diagnoseStatus = value;
                // Diagnose shows 检测中…, Default shows empty text and every other value shows 完成.
                StatusText.Text = value == DiagnoseStatus.Diagnose ? "检测中…" : value == DiagnoseStatus.Default ? string.Empty : "完成";
                // Error, HostRepairError and SucceedReset colour the result red; every other
                // status uses the system text brush.
                bool failed = value == DiagnoseStatus.Error || value == DiagnoseStatus.HostRepairError || value == DiagnoseStatus.SucceedReset;
                ResultText.Foreground = failed ? Brushes.Red : SystemColors.ControlTextBrush;
            }
        }
    }
}
