using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using UISmartGesture.Controls;

namespace UISmartGesture
{
    /// <summary>
    /// UCSmartGesture.xaml 的交互逻辑：手势（F4004）
    /// </summary>
    public partial class UCSmartGesture : UserControl, IPluginAPI
    {
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleGuesterplugin;

        /// <summary>
        /// The practice window while it is open; the host's air gestures go to it.
        /// </summary>
        private ExerciseWindow _exerciseWindow;

        public UCSmartGesture()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends the switch as SmartKey does for the same keys: set_pad_* without a scene report,
        /// set_panel_* and set_tof_* with one.
        /// </summary>
        private void GestureBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            string cmd = box.Tag + (box.IsChecked == true ? "_start" : "_stop");
            if (box == PadBox)
            {
                LPCMsgHelper.Instance.SendMsgToModule(cmd, _moduleId);
            }
            else
            {
                LPCMsgHelper.Instance.SendSetMsgToModule(cmd, null, _moduleId);
            }
            LogHelper.WriteLog("Gesture Send Cmd " + cmd);
        }

        private void ExerciseBtn_Click(object sender, RoutedEventArgs e)
        {
            _exerciseWindow = new ExerciseWindow { Owner = Window.GetWindow(this) };
            _exerciseWindow.ShowDialog();
            _exerciseWindow = null;
        }

        /// <summary>
        /// 0: not supported (hidden); 2: on; any other value: off.
        /// </summary>
        private static void SetSwitch(JObject items, string key, CheckBox box, UIElement shown)
        {
            int value = items.Value<int?>(key) ?? 0;
            shown.Visibility = value != 0 ? Visibility.Visible : Visibility.Collapsed;
            box.IsChecked = value == 2;
        }

        #region IPluginAPI实现
        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return (int)_moduleId;
        }

        public int Preload()
        {
            return 0;
        }

        /// <summary>
        /// The items of F4004: F40041 touchpad, F40042 touchscreen, F40043 air gestures.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                JObject items = JObject.Parse(abilityStr);
                SetSwitch(items, "F40041", PadBox, PadBox);
                SetSwitch(items, "F40042", PanelBox, PanelBox);
                SetSwitch(items, "F40043", TofBox, TofPanel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Gesture SetCapability error: " + ex.Message);
            }
        }

        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// The host passes the air gestures the service reports (tof_left, tof_right, tof_click)
        /// on to the practice window.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("Gesture Call Back Proto ... " + status);
            switch (status)
            {
                case "tof_left":
                    _exerciseWindow?.ExerciseCallback(ExerciseState.RightToLeft);
                    break;
                case "tof_right":
                    _exerciseWindow?.ExerciseCallback(ExerciseState.LeftToRight);
                    break;
                case "tof_click":
                    _exerciseWindow?.ExerciseCallback(ExerciseState.DoubleClick);
                    break;
            }
            return true;
        }

        public bool DisposePlugin()
        {
            return true;
        }
        #endregion
    }
}
