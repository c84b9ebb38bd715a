using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace UIColorManager
{
    /// <summary>
    /// UCColorManager.xaml 的交互逻辑：色彩管理（F2003）
    /// </summary>
    public partial class UCColorManager : UserControl, IPluginAPI
    {
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleColormanager;
        private string _strModuleId = "F2003";

        /// <summary>
        /// 1: Default, Adobe RGB, sRGB and P3; 2: sRGB and P3 only.
        /// </summary>
        private int _colorType = 1;

        public UCColorManager()
        {
            InitializeComponent();
            ColorManagerText text = SEUIText.Instance.ColorManagerText;
            DefaultBtn.Content = text.Default;
            AdobeBtn.Content = text.Adobe;
            SRGBBtn.Content = text.SRGB;
            P3Btn.Content = text.P3;
        }

        /// <summary>
        /// Sends the mode as the service numbers it (Default 2, Adobe RGB 3, sRGB 4, P3 5), as
        /// SmartKey does: with a scene report, but for the two-mode panel.
        /// </summary>
        private void ColorRadio_Click(object sender, RoutedEventArgs e)
        {
            string cmd = "set_color";
            string msgpro = "{\"" + _strModuleId + "\":{\"" + _strModuleId + "\":" + ((RadioButton)sender).Tag + "}}";
            if (_colorType == 2)
            {
                LPCMsgHelper.Instance.SendMsgToModule(cmd, msgpro, _moduleId);
            }
            else
            {
                LPCMsgHelper.Instance.SendSetMsgToModule(cmd, msgpro, _moduleId);
            }
            LogHelper.WriteLog("ColorManager Send Cmd " + cmd + " " + msgpro);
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
        /// The ability entry of F2003: the current mode in its items (0 unsupported, 2-5) and its
        /// colortype; without a colortype all four modes are offered.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                JObject entry = JObject.Parse(abilityStr);
                int mode = entry["items"]?.Value<int?>(_strModuleId) ?? 0;
                _colorType = entry.Value<int?>("colortype") ?? 1;
                Visibility fourModes = _colorType == 2 ? Visibility.Collapsed : Visibility.Visible;
                DefaultBtn.Visibility = fourModes;
                AdobeBtn.Visibility = fourModes;
                foreach (RadioButton radio in ColorPanel.Children)
                {
                    radio.IsChecked = radio.Tag.ToString() == mode.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ColorManager SetCapability error: " + ex.Message);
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
