/*
 * A plugin panel for super resolution, with one check box. SetCapability enables it and sets its
 * state from the host's ability JSON. A user click sends set_sr through SendSetMsgToModule, which
 * also carries the current scene and prediction that the scene panel provides to LPCMsgHelper
 * through delegates.
 */
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace UISuperResolution
{
    /// <summary>
    /// UCSuperResolution.xaml 的交互逻辑：超级分辨率（F2001）
    /// </summary>
    public partial class UCSuperResolution : UserControl, IPluginAPI
    {
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleSuperresolution;
        private string _strModuleId = "F2001";

        public UCSuperResolution()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sent as SmartKey sends it: {"F2001":{"F2001":1}} on, 0 off, with a scene report.
        /// </summary>
        private void SRBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read after the toggle: checked sends 1, while unchecked or null sends
            // 0.
            string msgpro = "{\"" + _strModuleId + "\":{\"" + _strModuleId + "\":" + (SRBox.IsChecked == true ? 1 : 0) + "}}";
            // This uses SendSetMsgToModule rather than SendMsgToModule, so the change is reported
            // against the current scene.
            LPCMsgHelper.Instance.SendSetMsgToModule("set_sr", msgpro, _moduleId);
            LogHelper.WriteLog("SuperResolution Send Cmd set_sr " + msgpro);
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
        /// The items of F2001: 0 not supported, 2 on, other values off.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                // A missing key gives 0. Parse or conversion failures are only logged, and the box
                // keeps its earlier state.
                int value = JObject.Parse(abilityStr).Value<int?>(_strModuleId) ?? 0;
                SRBox.IsEnabled = value != 0;
                // Setting IsChecked from code raises no Click, so nothing is sent back.
                SRBox.IsChecked = value == 2;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SuperResolution SetCapability error: " + ex.Message);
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
