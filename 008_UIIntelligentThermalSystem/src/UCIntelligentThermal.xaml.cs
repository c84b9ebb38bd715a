/*
 * Hosts the thermal-mode page as a plugin: it asks the service for the CPU mode, writes replies
 * into a ThermalViewModel bound to the XAML, and sends set_its when the user picks a mode or
 * clicks the checkbox. Replies arrive through SetPluginStatus and are parsed by LoadSetting, which
 * holds _OnChanging true so the handlers fired by its own writes send nothing back. Mode changes
 * run a transition storyboard, then Storyboard_Completed picks a resting one from the new mode and
 * _oldMode.
 */
using PluginAPI;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using UIIntelligentThermalSystem.Common;
using Newtonsoft.Json;
using System.Threading.Tasks;
using UIIntelligentThermalSystem.ViewModels;

namespace UIIntelligentThermalSystem
{
    public partial class UCIntelligentThermal : UserControl, IPluginAPI
    {
        ThermalViewModel _thermalModel;
        /// <summary>
        /// True only when config.ini's EnableAllFeatures entry reads 1; it forces ShowItempBox on
        /// at startup and after every applied reply.
        /// </summary>
        bool EnableAllFeatures;

        /// <summary>
        /// The to_* storyboards play a transition when the mode changes; the others are resting
        /// animations chosen in Storyboard_Completed.
        /// </summary>
        Storyboard to_quiet;
        Storyboard to_smart;
        Storyboard to_monster;
        Storyboard to_geek;
        Storyboard monster;
        Storyboard monster_left;
        Storyboard quiet;
        Storyboard smart;
        Storyboard smart_right;
        Storyboard geek;

        /// <summary>
        /// Starts true, so radio and checkbox events raised before the first GET or FNQ reply send
        /// nothing; LoadSetting keeps it true while writing a reply and clears it afterwards.
        /// </summary>
        bool _OnChanging = true;

        PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin;
        /// <summary>
        /// Used as the JSON key inside each set_its payload and again by GetMsgProtoFormat for the
        /// outer wrapper.
        /// </summary>
        string _strModuleId = "F1001";

        /// <summary>
        /// Between SetFirstGeek and the first Geek check, the Geek button stays enabled and the
        /// reported enabled state is parked in realEnabledGeek.
        /// </summary>
        bool isFirstShowGeek = true;
        bool realEnabledGeek = true;
        CPUMode _oldMode = CPUMode.Smart;
        public UCIntelligentThermal()
        {
            this.InitializeComponent();

            _thermalModel = new ThermalViewModel();
            _thermalModel.ItsText = PluginAPI.SEUIText.Instance.ItsText;
            _thermalModel.IsYogaPro = PluginAPI.SEUIText.Instance.IsYogaPro;
            DataContext = _thermalModel;

            Loaded += UCIntelligentThermal_Loaded;
            Unloaded += UCIntelligentThermal_Unloaded;

            // GetPrivateProfileInt returns the default 0 when the file or key is missing, so only
            // an explicit 1 enables the override.
            EnableAllFeatures = APIWraper.GetPrivateProfileInt("config", "EnableAllFeatures", 0, "C:\\programdata\\evritra\\SmartEngine\\config\\config.ini") == 1;
            if (EnableAllFeatures)
            {
                _thermalModel.ShowItempBox = true;
            }

            // Must follow InitializeComponent, since FindResource looks the storyboards up in the
            // resources it loads.
            init_storyboard();
            LogHelper.InitLog();
            // BDataMethod.Init runs on a started task that nothing in this class waits for, so the
            // constructor returns at once.
            Task init_bigdata = new Task(() => {
                BDataMethod.Init();
            });
            init_bigdata.Start();
        }

        bool IsfristOpen = true;
        /// <summary>
        /// Re-queries the mode when a scene change comes from any module other than this plugin's
        /// own.
        /// </summary>
        private void Scene_SceneChanged(int moduleId, int scene)
        {
            if (moduleId == (int)_moduleId)
            {
                return;
            }
            SendGetITSModeCmd();
        }

        void UCIntelligentThermal_Unloaded(object sender, RoutedEventArgs e)
        {
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
        }

        /// <summary>
        /// Opens the F1001 loading indicator that LoadSetting closes after a parsed reply,
        /// subscribes to scene changes, requests the mode and resets the Geek first-show state.
        /// </summary>
        void UCIntelligentThermal_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingTasks.Instance.UILoad("F1001");
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            SendGetITSModeCmd();

            SetFirstGeek();
            switch (_thermalModel.Mode)
            {
                case CPUMode.Quiet:
                    (FindResource("_Quiet") as Storyboard).Begin();
                    break;
                case CPUMode.Smart:
                    (FindResource("_Smart") as Storyboard).Begin();
                    break;
                case CPUMode.Monster:
                    (FindResource("_Monster") as Storyboard).Begin();
                    break;
                case CPUMode.Geek:
                    (FindResource("_Geek") as Storyboard).Begin();
                    break;
            }
        }

        /// <summary>
        /// Parks the current EnabledGeek value and enables the Geek button until
        /// GeekRadioButton_Checked first runs and applies the parked value.
        /// </summary>
        void SetFirstGeek()
        {
            isFirstShowGeek = true;
            realEnabledGeek = _thermalModel.EnabledGeek;
            _thermalModel.EnabledGeek = true;
        }

        /// <summary>
        /// The mode is sent only while _OnChanging is false, so modes written by LoadSetting are
        /// not echoed back; the storyboard runs either way.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            if (!_OnChanging)
            {
                SendSettingCmd(_thermalModel.Mode);
            }
            SetModeStoryboard();
        }

        void GeekRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // On the first Geek check since loading, a parked disabled state undoes the selection:
            // the mode returns to _oldMode, the button is disabled and nothing is sent.
            if (isFirstShowGeek)
            {
                isFirstShowGeek = false;
                if (!realEnabledGeek)
                {
                    LogHelper.WriteLog(string.Format("{0}：{1}", "ITS GeekRadioButton_Checked _oldMode", _oldMode));

                    _thermalModel.Mode = _oldMode;
                    _thermalModel.EnabledGeek = false;
                    return;
                }
            }

            if (!_OnChanging)
            {
                SendSettingCmd(_thermalModel.Mode);
            }
            SetModeStoryboard();
        }

        private void init_storyboard()
        {
            to_quiet = this.FindResource("_to_quiet") as Storyboard;
            to_smart = this.FindResource("_to_smart") as Storyboard;
            to_monster = this.FindResource("_to_monster") as Storyboard;
            to_geek = this.FindResource("_to_geek") as Storyboard;
            monster = this.FindResource("_Monster") as Storyboard;
            monster_left = this.FindResource("_Monster_left") as Storyboard;
            quiet = this.FindResource("_Quiet") as Storyboard;
            smart = this.FindResource("_Smart") as Storyboard;
            smart_right = this.FindResource("_Smart_right") as Storyboard;
            geek = this.FindResource("_Geek") as Storyboard;
        }
        private void SetModeStoryboard()
        {
            // An unchanged mode skips the transition and goes straight to the resting storyboard;
            // LoadSetting relies on this.
            if (_oldMode == _thermalModel.Mode)
            {
                Storyboard_Completed(null, null);
                return;
            }
            switch (_thermalModel.Mode)
            {
                case CPUMode.Quiet:
                    to_quiet.Stop();
                    to_quiet.Begin();
                    break;
                case CPUMode.Smart:
                    to_smart.Stop();
                    to_smart.Begin();
                    break;
                case CPUMode.Monster:
                    to_monster.Stop();
                    to_monster.Begin();
                    break;
                case CPUMode.Geek:
                    to_geek.Stop();
                    to_geek.Begin();
                    break;
            }
        }

        private void Storyboard_Completed(object sender,EventArgs e)
        {
            // Example: Quiet to Smart plays smart_right and any other source plays smart; Monster
            // plays monster only when coming from Geek, monster_left otherwise.
            switch (_thermalModel.Mode)
            {
                case CPUMode.Quiet:
                    quiet.Begin();
                    break;
                case CPUMode.Smart:
                    if (_oldMode == CPUMode.Quiet)
                    {
                        smart_right.Begin();
                    }
                    else
                    {
                        smart.Begin();
                    }
                    break;
                case CPUMode.Monster:
                    if (_oldMode == CPUMode.Geek)
                    {
                        monster.Begin();
                    }
                    else
                    {
                        monster_left.Begin();
                    }
                    break;
                case CPUMode.Geek:
                    geek.Begin();
                    break;
            }
            _oldMode = _thermalModel.Mode;
        }

        /// <summary>
        /// Parses a JSON reply into ITSArgs and returns false when it cannot; otherwise closes the
        /// loading indicator and returns true, and only GET and FNQ replies change the view.
        /// </summary>
        private bool LoadSetting(string jsondata)
        {
            ITSArgs model = null;
            try
            {
                model = JsonConvert.DeserializeObject<ITSArgs>(jsondata);
                LogHelper.WriteLog(string.Format("analysis Completed CMD:{0} Mode:{1}", model.Cmd, model.ITS_Mode));
            }
            catch { }
            if (model == null)
            {
                LogHelper.WriteLog("Failed: analysis \rjsondata:" + jsondata);
                return false;
            }
            LoadingTasks.Instance.UICloseLoad("F1001");

            if (model.Cmd == CmdType.GET_ITS_MODE || model.Cmd == CmdType.FNQ_ITS_MODE)
            {
                if (model.Cmd == CmdType.FNQ_ITS_MODE)
                {
                    LPCMsgHelper.Instance.SendGetAbilityToService();
                }

                _OnChanging = true;

                if (_thermalModel.Mode != model.ITS_Mode)
                {
                    _thermalModel.Mode = model.ITS_Mode;
                    // Setting _oldMode first makes SetModeStoryboard take its unchanged branch, so
                    // a mode from the service shows its resting animation without a transition.
                    _oldMode = _thermalModel.Mode;
                    SetModeStoryboard();
                }
                _thermalModel.ShowItempBox = model.Check_Box_Show == 1;
                _thermalModel.Iepmbox = model.Check_Box_Iepm == 1;

                // Geek_Show 0 or below hides Geek, 2 shows it disabled, and 1 or anything above 2
                // shows it enabled.
                _thermalModel.ShowGeek = model.Geek_Show >= 1;
                // During the first display the reported state is parked rather than applied,
                // keeping the Geek button enabled.
                if (isFirstShowGeek)
                {
                    realEnabledGeek = (model.Geek_Show == 2) ? false : true;
                }
                else
                {
                    _thermalModel.EnabledGeek = (model.Geek_Show == 2) ? false : true;
                }

                // Re-applied because the Check_Box_Show line above overwrites the override.
                if (EnableAllFeatures)
                {
                    _thermalModel.ShowItempBox = true;
                }

                LogHelper.WriteLog(string.Format("Set ITS Mode: {0}", _thermalModel.Mode));
                _OnChanging = false;
            }

            return true;
        }

        private void SendGetITSModeCmd()
        {
            String Cmd = CmdType.GET_ITS_MODE.ToString().ToLower();
            PluginAPI.LPCMsgHelper.Instance.SendMsgToModule(Cmd, PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
            LogHelper.WriteLog(string.Format("ITS Send Cmd {0}", Cmd));
        }

        /// <summary>
        /// Maps a mode to a protocol code and a usage-event value, which differ from each other and
        /// from the CPUMode numbers, so neither is a cast. Example: Smart sends
        /// {"F1001":{"F1001":4}} as set_its and reports "2"; None sends nothing.
        /// </summary>
        private void SendSettingCmd(CPUMode cpuMode)
        {
            String Cmd = "set_its";
            string everydata = "";
            string itsmode = "";
            switch (cpuMode)
            {
                case CPUMode.Quiet:
                    everydata = "1";
                    itsmode = "2";
                    break;
                case CPUMode.Smart:
                    everydata = "2";
                    itsmode = "4";
                    break;
                case CPUMode.Monster:
                    everydata = "3";
                    itsmode = "3";

                    break;
                case CPUMode.Geek:
                    everydata = "4";
                    itsmode = "5";
                    break;
                default:
                    return;
            }
            string msgData = "{\"" + _strModuleId + "\":" + itsmode + "}";
            msgData = GetMsgProtoFormat(msgData);

            PluginAPI.LPCMsgHelper.Instance.SendMsgToModule(Cmd, msgData, PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
            PluginAPI.BDataMethod.clickEvent("ITS1001", "Value", everydata);
            LogHelper.WriteLog(string.Format("ITS Send Cmd {0}, bigdatamode = {1}", Cmd, everydata));
        }

        /// <summary>
        /// Sends set_its twice, first with code 4 alone, then with code 4 plus check_iepmbox as 1
        /// or 0 from Iepmbox, reporting the checkbox state in between.
        /// </summary>
        private void SendSettingItempBoxCmd()
        {
            String Cmd = "set_its";
            string msgData = "{\"" + _strModuleId + "\":4}";
            msgData = GetMsgProtoFormat(msgData);
            PluginAPI.LPCMsgHelper.Instance.SendMsgToModule(Cmd, msgData, PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);

            Cmd = "set_its";
            string modeCmd = "{\"" + _strModuleId + "\":4,\"check_iepmbox\":" + ((_thermalModel.Iepmbox) ? "1" : "0") + "}";
            modeCmd = GetMsgProtoFormat(modeCmd);
            PluginAPI.BDataMethod.clickEvent("ITS1002", "Value", _thermalModel.Iepmbox ? "1" : "0");
            PluginAPI.LPCMsgHelper.Instance.SendMsgToModule(Cmd, modeCmd, PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
        }

        /// <summary>
        /// Wraps a JSON value in an object keyed by the module id; msgpro is inserted verbatim, so
        /// it must already be valid JSON.
        /// </summary>
        private string GetMsgProtoFormat(string msgpro)
        {
            return "{\"" + _strModuleId + "\":" + msgpro + "}";
        }

        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return (int)_moduleId;
        }

        public bool GetCapability()
        {
            return false;
        }

        public int Preload()
        {
            return 0;
        }

        public void SetCapability(string abilityStr)
        {
        }

        /// <summary>
        /// The first status containing SendCmd only triggers a mode request and returns true; every
        /// later status, even one with SendCmd, goes to LoadSetting.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("ITS Call Back Proto ... " + status);
            if (IsfristOpen && status.Contains("SendCmd"))
            {
                IsfristOpen = false;
                SendGetITSModeCmd();
                return true;
            }
            return LoadSetting(status);
        }
        public bool DisposePlugin()
        {
            return true;
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_OnChanging)
            {
                SendSettingItempBoxCmd();
            }
        }
    }
}
