/*
 * A plugin panel for flip-open power-on, with one check box. SetCapability enables the box and
 * sets its state from the host's ability JSON. A user click sends the new state with set_fp. The
 * remaining IPluginAPI members return fixed values.
 */
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace UIFlipOpen
{
    /// <summary>
    /// UCFlipOpen.xaml 的交互逻辑：开盖开机（F4002）
    /// </summary>
    public partial class UCFlipOpen : UserControl, IPluginAPI
    {
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleFlipopen;
        private string _strModuleId = "F4002";

        public UCFlipOpen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sent as SmartKey sends it: {"F4002":{"F4002":2}} on, 1 off, without a scene report.
        /// </summary>
        private void FlipOpenBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read after the check box has toggled itself, so a click that checks it
            // sends 2. A null (indeterminate) state counts as off and sends 1.
            string msgpro = "{\"" + _strModuleId + "\":{\"" + _strModuleId + "\":" + (FlipOpenBox.IsChecked == true ? 2 : 1) + "}}";
            LPCMsgHelper.Instance.SendMsgToModule("set_fp", msgpro, _moduleId);
            LogHelper.WriteLog("FlipOpen Send Cmd set_fp " + msgpro);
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
        /// The items of F4002: 0 not supported, 2 on, other values off.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                // A missing key gives 0, which disables and unchecks the box; for example,
                // {"F4002":1} leaves it enabled and unchecked. Bad JSON is only logged.
                int value = JObject.Parse(abilityStr).Value<int?>(_strModuleId) ?? 0;
                FlipOpenBox.IsEnabled = value != 0;
                // Setting IsChecked from code raises no Click, so applying a capability does not
                // send set_fp back.
                FlipOpenBox.IsChecked = value == 2;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("FlipOpen SetCapability error: " + ex.Message);
            }
        }

        public bool GetCapability()
        {
            return false;
        }

        public bool SetPluginStatus(string status)
        {
            return true;
        }

        public bool DisposePlugin()
        {
            return true;
        }
        #endregion
    }
}
