/*
 * A plugin panel for the adaptive refresh rate. SetCapability reads the feature's value from the
 * host's ability JSON, enables the mode radios and checks the radio whose Tag matches that value.
 * Clicking a radio sends that Tag as the new mode with set_arr. The other IPluginAPI members
 * return fixed values.
 */
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace UIAdaptiveRefreshRate
{
    /// <summary>
    /// UCARR.xaml 的交互逻辑：动态刷新率（F2004）
    /// </summary>
    public partial class UCARR : UserControl, IPluginAPI
    {
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleAdaptiverefreshrate;
        private string _strModuleId = "F2004";

        public UCARR()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sent as SmartKey sends it: {"F2004":{"F2004":n}}, low 2, auto 3, high 4, without a
        /// scene report.
        /// </summary>
        private void ModeRadio_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is pasted in as is, so it must be a bare number for the text to be valid
            // JSON; for example, Tag "3" gives {"F2004":{"F2004":3}}.
            string msgpro = "{\"" + _strModuleId + "\":{\"" + _strModuleId + "\":" + ((RadioButton)sender).Tag + "}}";
            LPCMsgHelper.Instance.SendMsgToModule("set_arr", msgpro, _moduleId);
            LogHelper.WriteLog("ARR Send Cmd set_arr " + msgpro);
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
        /// The items of F2004: the current mode, 2-4; 0 or 1 not supported.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                // A missing or null key gives 0. A parse failure, or a value that cannot convert
                // to int, throws and is only logged by the catch below.
                int value = JObject.Parse(abilityStr).Value<int?>(_strModuleId) ?? 0;
                ModePanel.IsEnabled = value > 1;
                foreach (RadioButton radio in ModePanel.Children)
                {
                    // The match is by string, so each Tag must be written exactly as its number.
                    // Values 0 and 1 leave every radio unchecked. Every child of ModePanel must be
                    // a RadioButton, or the cast throws into the catch.
                    radio.IsChecked = radio.Tag.ToString() == value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ARR SetCapability error: " + ex.Message);
            }
        }

        /// <summary>
        /// GetCapability, SetPluginStatus and DisposePlugin return fixed results and do nothing
        /// else.
        /// </summary>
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
