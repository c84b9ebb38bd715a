using Newtonsoft.Json;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using UIGPUOverclock.Common;
using UIGPUOverclock.Controls;
using UIGPUOverclock.ViewModels;

namespace UIGPUOverclock
{
    /// <summary>
    /// UCGPUOverclock.xaml 的交互逻辑
    /// </summary>
    public partial class UCGPUOverclock : UserControl, IPluginAPI
    {
        private ViewModel _ocModel;
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleGpuOc;
        private string _strModuleId = "F1003";

        /// <summary>
        /// Starts true so no change reaches the service before the first mode reply has been
        /// applied, and is held true while a reply is applied.
        /// </summary>
        private bool _OnChanging = true;

        public UCGPUOverclock()
        {
            InitializeComponent();

            _ocModel = new ViewModel();
            _ocModel.ItsText = SEUIText.Instance.ItsText;
            DataContext = _ocModel;

            Loaded += UCGPUOverclock_Loaded;
            Unloaded += UCGPUOverclock_Unloaded;

            LogHelper.InitLog();
        }

        private void UCGPUOverclock_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingTasks.Instance.UILoad(_strModuleId);
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            SendGetOCModeCmd();
        }

        private void UCGPUOverclock_Unloaded(object sender, RoutedEventArgs e)
        {
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
        }

        /// <summary>
        /// A scene change from another module re-reads the overclock state.
        /// </summary>
        private void Scene_SceneChanged(int moduleId, int scene)
        {
            if (moduleId == (int)_moduleId)
            {
                return;
            }
            SendGetOCModeCmd();
        }

        #region 界面操作
        /// <summary>
        /// The end of a drag sends both offsets as they now stand.
        /// </summary>
        private void Slider_DragCompleted(object sender, RoutedEventArgs e)
        {
            if (_OnChanging)
            {
                return;
            }
            string msgData = "{\"GPU\":" + _ocModel.GPUOverValue + ",\"Vram\":" + _ocModel.VramOverValue + "}";
            SendSettingCmd(CmdType.SET_GPU_VRAM_VALUE, msgData);
        }

        /// <summary>
        /// Turning on asks first: a power or performance-mode state that blocks overclocking is
        /// explained (and for the performance mode, switched to Turbo on consent), then the
        /// stability warning unless the user chose not to be reminded.
        /// </summary>
        private void OneKeyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_OnChanging)
            {
                _ocModel.Status = !_ocModel.Status;
                return;
            }
            if (!_ocModel.Status)
            {
                SendSettingCmd(CmdType.SET_OC_CLOSE_ONEKEY, "{}");
                return;
            }

            if (_ocModel.BtnStatus == OCMode.E_DISABLE_DC || _ocModel.BtnStatus == OCMode.E_DISABLE_BSM)
            {
                if (new TipsMessageBox(_ocModel.BtnStatus).ShowDialog() != true)
                {
                    _ocModel.Status = false;
                    return;
                }
                // The same set_its the thermal panel sends for Turbo (Monster, code 3).
                LPCMsgHelper.Instance.SendMsgToModule("set_its", "{\"F1001\":{\"F1001\":3}}", PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
            }

            if (!WarnMessageBox.IsNotTip() && new WarnMessageBox().ShowDialog() != true)
            {
                _ocModel.Status = false;
                return;
            }
            SendSettingCmd(CmdType.SET_OC_ONEKEY, "{}");
        }
        #endregion

        #region 消息通讯
        private void SendGetOCModeCmd()
        {
            // The command text is the enum name lower-cased: "get_oc_mode".
            LPCMsgHelper.Instance.SendMsgToModule(CmdType.GET_OC_MODE.ToString().ToLower(), _moduleId);
        }

        private void SendSettingCmd(CmdType cmd, string msgData)
        {
            string msg = cmd.ToString().ToLower();
            LPCMsgHelper.Instance.SendMsgToModule(msg, GetMsgProtoFormat(msgData), _moduleId);
            LogHelper.WriteLog(string.Format("GPU OC Send Cmd {0} {1}", msg, msgData));
        }

        private string GetMsgProtoFormat(string msgpro)
        {
            return "{\"" + _strModuleId + "\":" + msgpro + "}";
        }

        /// <summary>
        /// Applies a reply. The maximum offsets and base frequencies go in before the offsets,
        /// because the view model computes the gauges from them when an offset is set.
        /// </summary>
        private bool LoadSetting(string jsondata)
        {
            OCArgs model = null;
            try
            {
                model = JsonConvert.DeserializeObject<OCArgs>(jsondata);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            if (model == null)
            {
                LogHelper.WriteLog("Failed: analysis response jsondata:" + jsondata);
                return false;
            }
            LoadingTasks.Instance.UICloseLoad(_strModuleId);

            _OnChanging = true;
            switch (model.Cmd)
            {
                case CmdType.GET_OC_MODE:
                    // A zero maximum would make the gauge coefficient infinite.
                    if (model.Gpu_Max_OC > 0)
                    {
                        _ocModel.GPUOverMaxValue = model.Gpu_Max_OC;
                    }
                    if (model.Vram_Max_OC > 0)
                    {
                        _ocModel.VramOverMaxValue = model.Vram_Max_OC;
                    }
                    _ocModel.BaseGPUValue = model.GPU_BaseFreq;
                    _ocModel.BaseVramValue = model.Vram_BaseFreq;
                    _ocModel.GPUOverValue = model.GPU;
                    _ocModel.VramOverValue = model.Vram;
                    _ocModel.DisplayName = model.DisplayCard_Name;
                    _ocModel.ShowError = model.System_Error;
                    SetOneKeyStatus(model.onekey_status);
                    break;
                case CmdType.SET_OC_ONEKEY:
                    // The one-key offsets come back with the reply.
                    if (model.Result)
                    {
                        _ocModel.GPUOverValue = model.Gpu_Btn_OC;
                        _ocModel.VramOverValue = model.Vram_Btn_OC;
                    }
                    SetOneKeyStatus(model.onekey_status);
                    break;
                case CmdType.SET_OC_CLOSE_ONEKEY:
                    SetOneKeyStatus(model.onekey_status);
                    break;
            }
            _OnChanging = false;

            return model.Cmd == CmdType.GET_OC_MODE || model.Result;
        }

        private void SetOneKeyStatus(OCMode mode)
        {
            _ocModel.BtnStatus = mode;
            _ocModel.Status = mode == OCMode.E_OPEN_NORMAL || mode == OCMode.E_OPEN_OC_DISABLE_DC || mode == OCMode.E_OPEN_OC_ENABLE_AC;
            switch (mode)
            {
                case OCMode.E_DISABLE_DC:
                    _ocModel.TipsStatu = TipsStatus.DisableDC;
                    TipsTxt.Text = "您需要插入电源，才能开启显卡超频。";
                    break;
                case OCMode.E_DISABLE_BSM:
                    _ocModel.TipsStatu = TipsStatus.DisableBSM;
                    TipsTxt.Text = "当前性能切换状态为" + _ocModel.ItsText.Eco + "，需要切换到" + _ocModel.ItsText.Turbo + "，才能开启显卡超频。";
                    break;
                case OCMode.E_SHOW_TIPS_ITM:
                    _ocModel.TipsStatu = TipsStatus.ShowTipsITM;
                    TipsTxt.Text = "显卡超频在" + _ocModel.ItsText.Turbo + "下生效。";
                    break;
                case OCMode.E_CLOSE_OC_IGPU:
                    _ocModel.TipsStatu = TipsStatus.DgpuIntegrated;
                    TipsTxt.Text = "独立显卡已关闭，无法开启显卡超频。";
                    break;
                default:
                    _ocModel.TipsStatu = TipsStatus.None;
                    TipsTxt.Text = string.Empty;
                    break;
            }
        }
        #endregion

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

        public void SetCapability(string abilityStr)
        {
        }

        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// A page id ("F1003") is acknowledged; anything else is a reply from the service.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("GPU OC Call Back Proto ... " + status);
            if (status.StartsWith(_strModuleId))
            {
                return true;
            }
            return LoadSetting(status);
        }

        public bool DisposePlugin()
        {
            return true;
        }
        #endregion
    }
}
