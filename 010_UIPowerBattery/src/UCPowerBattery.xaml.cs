/*
 * Hosts the charging mode page as a plugin. It asks the battery module for its mode when loaded
 * and whenever another module changes scene, then applies replies through SetPluginStatus and
 * LoadSetting. A reply updates the view model bound to the radio buttons, decides which mode
 * buttons are visible and starts the matching animation. A user's pick sends a set command. The
 * _OnChanging flag ties these together: while it is true, Checked events raised by code are
 * ignored, so a reply is not echoed back as a new set command.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UIPowerBattery.Common;
using UIPowerBattery.ViewModels;

namespace UIPowerBattery
{
    /// <summary>
    /// UCPowerBattery.xaml 的交互逻辑
    /// </summary>
    public partial class UCPowerBattery : UserControl, IPluginAPI
    {            
        /// <summary>
        /// It is the DataContext, so XAML bindings read and write its Mode and Version.
        /// </summary>
        private BatteryViewModel _batteryViewModel;

        //=====动画部分======
        private Storyboard _fastStoryboard;
        private Storyboard _normalStoryboard;
        private Storyboard _careStoryboard;
        private Storyboard _nightStoryboard;

        /// <summary>
        /// Set from config.ini in the constructor; when true, LoadFunSetting shows every mode
        /// button whatever the service reports.
        /// </summary>
        private bool EnableAllFunction = false;  //显示模式全部开放标志                    
        /// <summary>
        /// Together with Is_play_mode, this lets StoryboardBegin skip restarting a mode that is
        /// still playing; Storyboard_Completed clears it.
        /// </summary>
        private bool Is_play_storyboard = false;
        private BatteryMode Is_play_mode;
        private string path = string.Empty;
        private bool _status = true;
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleSmartbattery;
        /// <summary>
        /// The module number is zero-padded to four digits after "F", so 1002 gives "F1002".
        /// </summary>
        private string _strModuleId = string.Format("F{0:0000}", (int)PCMMessageModule.PcmMessageModuleSmartbattery);

        /// <summary>
        /// Starts true, so no set command is sent before the first GET_CHARGING_MODE reply has been
        /// applied.
        /// </summary>
        private bool _OnChanging = true;

        public UCPowerBattery()
        {           
            InitializeComponent();

            _batteryViewModel = new BatteryViewModel();
            this.DataContext = _batteryViewModel;

            // Removing before adding keeps the Loaded handler from being attached twice.
            this.Loaded -= UCPowerBattery_Loaded;
            this.Loaded += UCPowerBattery_Loaded;
            this.Unloaded += UCPowerBattery_Unloaded;

            // Only a ShowAllControl value of 1 in the config section turns this on; 0 is passed as
            // the default.
            EnableAllFunction = APIWraper.GetPrivateProfileInt("config", "ShowAllControl", 0, @"C:\programdata\evritra\SmartEngine\config\config.ini") == 1;

            // 初始化log
            LogHelper.InitLog();

            // Data collection setup runs on a task started here, so the constructor does not wait
            // for it.
            Task task = new Task(() =>
            {
                //数据采集
                BDataMethod.Init();
            });

            task.Start();
            // The as casts leave a field null if the resource is not a Storyboard, which is why
            // StoryboardBegin uses ?. on each one.
            _fastStoryboard = FindResource("FastStoryboard") as Storyboard;
            _normalStoryboard = FindResource("NormalStoryboard") as Storyboard;
            _careStoryboard = FindResource("CareStoryboard") as Storyboard;
            _nightStoryboard = FindResource("NightStoryboard") as Storyboard;
        }    

        /// <summary>
        /// 卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UCPowerBattery_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription in UCPowerBattery_Loaded, so a control loaded again does
            // not handle each scene change twice.
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UCPowerBattery_Loaded(object sender, RoutedEventArgs e)
        {
            // The loading indicator opened here is closed by LoadSetting once a reply
            // deserializes.
            LoadingTasks.Instance.UILoad("F1002");
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            // The mode is requested, and the animation for the mode the view model already holds
            // starts at once; the reply restarts it if the mode differs.
            SendGetPowerBatteryModeCmd();
            StoryboardBegin(_batteryViewModel.Mode);
        }       

        #region 动画处理

        /// <summary>
        /// 点击Radbutton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            // While _OnChanging is true, the Checked event came from LoadSetting assigning Mode
            // rather than from the user, so nothing is sent.
            if (_OnChanging == true)
            {
                return;
            }

            // The command is sent for the mode now held in the view model, then that mode's
            // animation is started.
            SendSettingCmd(_batteryViewModel.Mode);
            StoryboardBegin(this._batteryViewModel.Mode);
        }

        #endregion

        #region 场景变量监听

        /// <summary>
        /// 场景切换时
        /// </summary>
        /// <param name="scene"></param>
        private void Scene_SceneChanged(int moduleId, int scene)
        {
            // Scene changes from this module are ignored; a change from any other module may have
            // altered the charging mode, so it is read again.
            if (moduleId == (int)_moduleId)
            {
                return;
            }

            SendGetPowerBatteryModeCmd();
        }
        #endregion

        #region 处理事件

        private void LoadSetting(int data)
        {
            // The number is cast straight to BatteryMode, so 3 selects Fast.
            _batteryViewModel.Mode = (BatteryMode)data;
            StoryboardBegin(_batteryViewModel.Mode);
        }

        /// <summary>
        /// 模式功能
        /// </summary>
        /// <param name="data"></param>
        private void LoadFunSetting(int data)
        {
            // 如果设置文件打开全部显示

            if (EnableAllFunction)
            {
                // The config override wins: all three buttons are shown and the reported ModeName
                // is not applied.
                radBtnQuick.Visibility = Visibility.Visible;
                radBtnStorage.Visibility = Visibility.Visible;
                radBtnNight.Visibility = Visibility.Visible;

                return;
            }

            // ModeName only hides buttons and never shows them again: 1 hides Quick and Storage, 2
            // hides Quick, 3 hides Storage, and 0 or any other value leaves visibility unchanged.
            switch (data)
            {
                case 0:
                    break;
                case 1:
                    radBtnQuick.Visibility = Visibility.Collapsed;
                    radBtnStorage.Visibility = Visibility.Collapsed;

                    break;
                case 2:

                    radBtnQuick.Visibility = Visibility.Collapsed;


                    break;
                case 3:

                    radBtnStorage.Visibility = Visibility.Collapsed;


                    break;



                default:
                    break;
            }
        }



        /// <summary>
        /// 读取设置
        /// </summary>
        /// <param name="jsondata"></param>
        private bool LoadSetting(string jsondata)
        {
            var args = JsonConvert.DeserializeObject<SmartBatteryArgs>(jsondata);

            // A null result is logged and reported as failure without closing the loading
            // indicator.
            if (args == null)
            {
                LogHelper.WriteLog("Failed: analysis response jsondata:" + jsondata);
                return false;
            }
            LoadingTasks.Instance.UICloseLoad("F1002");

            // A message containing both ability and CSEPowerBatteryPlugin is accepted as handled
            // without touching the view.
            if (jsondata.Contains("ability") && jsondata.Contains("CSEPowerBatteryPlugin"))
            {
                return true;
            }

            switch (args.Cmd)
            {
                case CmdType.GET_CHARGING_MODE:

                    // Held true while Mode is assigned, so a Checked event raised through the
                    // binding does not send a set command back.
                    _OnChanging = true;

                    _batteryViewModel.Mode = args.Charging_Mode;
                    _batteryViewModel.Version = args.Version;

                    // Night visibility comes only from nightbility, where 1 shows the button and
                    // any other value hides it; LoadFunSetting below shows it again when
                    // EnableAllFunction is set.
                    radBtnNight.Visibility = args.nightbility == 1 ? Visibility.Visible : Visibility.Collapsed;

                    LoadFunSetting(args.ModeName);

                    StoryboardBegin(_batteryViewModel.Mode);

                    _OnChanging = false;

                    break;
                // Replies to set commands change nothing here; their Result is returned below.
                case CmdType.SET_NORMAL_MODE:
                case CmdType.SET_STORAGE_MODE:
                case CmdType.SET_QUICKCHARGING_MODE:
                case CmdType.SET_NIGHT_MODE:
                    break;
                default:
                    break;
            }

            // For GET_CHARGING_MODE this yields true, because _OnChanging was just cleared; other
            // commands return the service's Result flag.
            return args.Cmd == CmdType.GET_CHARGING_MODE ? _OnChanging != true : args.Result;
        }           


        #endregion  
        
        #region 消息通讯
                
        /// <summary>
        /// 读取充电模式
        /// </summary>
        private void SendGetPowerBatteryModeCmd()
        {
            // The enum name is sent in lower case, so GET_CHARGING_MODE goes out as
            // get_charging_mode.
            LPCMsgHelper.Instance.SendMsgToModule(CmdType.GET_CHARGING_MODE.ToString().ToLower(), PCMMessageModule.PcmMessageModuleSmartbattery);

        }

        /// <summary>
        /// 设置充电模式
        /// </summary>
        /// <param name="batteryMode"></param>
        private void SendSettingCmd(BatteryMode batteryMode)
        {
            string CmdOpera = "set_battery";
            string cfg = "";
            string qd = "";
            // cfg equals the numeric BatteryMode value and is only passed to
            // BDataMethod.clickEvent.
            switch (batteryMode)
            {
                case BatteryMode.Care:
                    cfg = "2";
                    qd = "4";
                    break;
                case BatteryMode.Normal:
                    cfg = "1";
                    qd = "2";
                    break;
                case BatteryMode.Fast:
                    cfg = "3";
                    qd = "3";
                    break;
                case BatteryMode.Night:
                    cfg = "4";
                    qd = "5";
                    break;
            }
            // qd is the code sent to the service: Normal 2, Fast 3, Care 4, Night 5. For Care, the
            // two wraps give {"F1002":{"F1002":4}}.
            string cmd = "{\"" + _strModuleId + "\":" + qd + "}";

            cmd = GetMsgProtoFormat(cmd);

            // Sent as a set_battery operation to the smart battery module, before the choice is
            // recorded for data collection.
            LPCMsgHelper.Instance.SendMsgToModule(CmdOpera, cmd, PCMMessageModule.PcmMessageModuleSmartbattery);

            BDataMethod.clickEvent("SBT1001", "Value", cfg);

        }

        /// <summary>
        /// Wraps msgpro as the value of an object keyed by _strModuleId; msgpro is inserted as it
        /// stands, without escaping or validation.
        /// </summary>
        private string GetMsgProtoFormat(string msgpro)
        {
            return "{\"" + _strModuleId + "\":" + msgpro + "}";
        }

        #endregion

        #region 动画

        /// <summary>
        /// 播放对应模式的动画
        /// </summary>
        /// <param name="mode"></param>
        private void StoryboardBegin(BatteryMode mode)
        {
            // A repeat call for the mode still playing returns early. A different mode, or one
            // whose storyboard has completed, restarts from the beginning.
            if (Is_play_storyboard && Is_play_mode == mode)
            {
                return;
            }

            Is_play_storyboard = true;
            Is_play_mode = mode;

            // All four animations are stopped first, so only the selected mode's animation runs;
            // None leaves every one stopped.
            _careStoryboard?.Stop();
            _nightStoryboard?.Stop();
            _fastStoryboard?.Stop();
            _normalStoryboard?.Stop();

            switch (mode)
            {
                case BatteryMode.None:
                    break;
                case BatteryMode.Normal:
                    _normalStoryboard?.Begin();
                    break;
                case BatteryMode.Care:
                    _careStoryboard?.Begin();
                    break;
                case BatteryMode.Fast:
                    _fastStoryboard?.Begin();
                    break;
                case BatteryMode.Night:
                    _nightStoryboard?.Begin();
                    break;
                default:
                    break;
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Clearing the flag lets the next StoryboardBegin call for the same mode play it
            // again.
            Is_play_storyboard = false;
        }

        #endregion

        #region IPluginAPI实现
        /// <summary>
        /// 返回界面
        /// </summary>
        /// <returns></returns>
        public UIElement GetCurrentControl()
        {
            return this;
        }

        /// <summary>
        /// 返回模块编号
        /// </summary>
        /// <returns></returns>
        public int GetMessageModule()
        {
            // This is the number Scene_SceneChanged compares against to skip this module's own
            // scene changes.
            return (int)_moduleId;
        }

        /// <summary>
        /// 预加载
        /// </summary>
        /// <returns>ErrorCode</returns>
        public int Preload()
        {
            return 0;
        }

        /// <summary>
        /// 设置能力信息
        /// </summary>
        /// <param name="abilityStr"></param>
        public void SetCapability(string abilityStr)
        {
            try
            {
                if (string.IsNullOrEmpty(abilityStr))
                {
                    return;
                }
                // The text is parsed only to check that it is JSON; the parsed result is
                // discarded, and a parse error is logged rather than thrown.
                JObject.Parse(abilityStr);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("SMARTBATTERY->SetCapability ERROR" + e.Message);
            }
        }

        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// 主动给插件设置数据
        /// </summary>
        /// <param name="status"></param>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("SmartBattery Call Back Proto ... " + status);
            // A status that is just the module id is acknowledged without parsing; anything else
            // goes to LoadSetting, whose result is returned.
            if (status == "F1002")
            {
                return true;
            }

            return LoadSetting(status);
        }

        /// <summary>
        /// 释放掉插件
        /// </summary>
        /// <returns></returns>
        public bool DisposePlugin()
        {
            return true;
        }
        #endregion
    }
}
