/*
 * Hosts the settings page for presence-based features: approach and leave, video auto pause, and
 * an attention delay. It also exposes them through the IPluginAPI members. The constructor binds
 * the control to the shared ZeroTouchViewModel singleton, loads the storyboards and hides the
 * zero-touch and video tabs when the ability check fails. On Loaded it subscribes to scene changes
 * and requests the attention settings, which LoadAttentionSetting applies while _OnChanging keeps
 * the slider handlers from echoing them back. Tab selection goes through BeginStoryboard2, which
 * starts the animation that belongs to the selected tab. The storyboard Completed handlers then
 * chain the two person animations together, using index to count rounds. User changes leave as
 * LPCMsgHelper messages, registry writes and starting or killing the helper process.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using UIZeroTouch.ViewModels;
using Microsoft.Win32;


namespace UIZeroTouch
{
    /// <summary>
    /// Interaction logic for UCZeroTouch.xaml
    /// </summary>
    public partial class UCZeroTouch : UserControl, IPluginAPI
    {
        /// <summary>
        /// Set once in the constructor from the ini file; when true, it forces the feature flags of
        /// the view model on.
        /// </summary>
        private bool EnableAllFeatures;
        /// <summary>
        /// Round counter shared by zerotouchmedia_MediaEnded, Storyboard_Completed_1 and
        /// BeginStoryboard2, which resets it to 0 whenever the zero-touch tab is shown.
        /// </summary>
        int index = 1; // 记录动画播放次数

 
        /// <summary>
        /// The storyboard fields come from the control's resources in the constructor; the as casts
        /// leave them null if a resource is not a Storyboard, which is why every use goes through
        /// ?. calls.
        /// </summary>
        private Storyboard storyboardApproach;       // 远离动画
        private Storyboard storyboardPresenceLeave;  // 靠近动画
        private Storyboard _attention_Storyboard;    // 注意力动画

        public UCZeroTouch()
        {
            InitializeComponent();

            // Bindings and this code-behind share the singleton view model, so a flag set here is
            // the same state the XAML shows.
            this.DataContext = ZeroTouchViewModel.Instance;

            // Reads an integer from the ini file with 0 as the default, so only a stored value of
            // exactly 1 enables every feature.
            EnableAllFeatures = APIWraper.GetPrivateProfileInt("config", "EnableAllFeatures", 0, "C:\\programdata\\evritra\\SmartEngine\\config\\config.ini") == 1;
            if (EnableAllFeatures)
            {
                ZeroTouchViewModel.Instance.MoreSetting = false;
                ZeroTouchViewModel.Instance.IsSupportYogaMode = true;
                ZeroTouchViewModel.Instance.ApproachEnabled = true;
                ZeroTouchViewModel.Instance.PresenceLeaveEnabled = true;
                ZeroTouchViewModel.Instance.IsSupportPresenceLeaveDistance = true;
            }

            storyboardApproach = this.FindResource("storyboardApproach") as Storyboard;                 //  远离动画
            storyboardPresenceLeave = this.FindResource("storyboardPresenceLeave") as Storyboard;       // 靠近动画
            video_storyboard = this.FindResource("video_Storyboard") as Storyboard;                     // 视频动画
            _attention_Storyboard = this.FindResource("_attention_Storyboard") as Storyboard;           // 注意力动画

            // Init runs on a thread-pool task so the constructor is not blocked; the task is not
            // awaited, so it may finish before or after the rest of the constructor.
            Task _task = new Task(() =>
            {
                PluginAPI.BDataMethod.Init();
            });
            _task.Start();


            // Without the ability only the attention tab stays reachable, so it is selected
            // explicitly.
            if (ZeroTouchViewModel.Instance.GetAbility())
            {
                tabItem_zeroTouch.Visibility = Visibility.Visible;
                tabItem_video.Visibility = Visibility.Visible;
            }
            else
            {
                tabItem_zeroTouch.Visibility = Visibility.Collapsed;
                tabItem_video.Visibility = Visibility.Collapsed;
                tabcontrol.SelectedItem = attention;
            }
        }

        /// <summary>
        /// Appends one record to the caller's list. Ability is 1 or 0, and each feature is 2 when
        /// enabled and 1 when disabled. With ability, approach on, leave off and video on, the
        /// record is "ability:1;Id:F4001;F4001:2;F40011:1;F40012:2".
        /// </summary>
        private void Instance_OnSceneGetDataEvent(ref List<string> lst_str)
        {
            // 获取当前靠近离开状态  greenZeroTouch  ability:221;Id:F4001;F4001:1;  设置值，根据真实值而定
            int ability = GetCapability() ? 1 : 0;
            string F4001 = ZeroTouchViewModel.Instance.ApproachEnabled ? "2" : "1";
            string F40011 = ZeroTouchViewModel.Instance.PresenceLeaveEnabled ? "2" : "1";
            string F40012 = ZeroTouchViewModel.Instance.VideoAutoPauseResumeEnabled ? "2" : "1";

            string strWebCamCfg = string.Format("ability:{0};Id:F4001;F4001:{1};F40011:{2};F40012:{3}", ability, F4001, F40011, F40012);
            lst_str.Add(strWebCamCfg);
        }

        /// <summary>
        /// Removes the handler added in UCZeroTouch_Loaded, so repeated load and unload cycles do
        /// not stack subscriptions.
        /// </summary>
        private void UCZeroTouch_Unloaded(object sender, RoutedEventArgs e)
        {
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
            showTips.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The subscription comes first; GetAttention then blocks on a synchronous request and
        /// applies the reply before Loaded returns.
        /// </summary>
        private void UCZeroTouch_Loaded(object sender, RoutedEventArgs e)
        {
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            //先显示设定值，再根据设定值请求映射
            GetAttention();
        }

        /// <summary>
        /// Events tagged with this control's own zero-touch module id are ignored. Scenes 2 to 6
        /// turn both features on. Scene 7 reads a custom JSON object from the registry and applies
        /// the entry keyed by _strModuleId: 2 turns both on, 1 turns both off. Any other value,
        /// including -1 for a missing or non-integer entry, changes nothing, and scenes at or below
        /// 1 or above 7 change nothing either.
        /// </summary>
        void Scene_SceneChanged(int moduleId, int scene)
        {
            if ((int)_moduleId == moduleId)
                return;
            if (scene < 7 && scene > 1)
            {
                ZeroTouchViewModel.Instance.PresenceLeaveEnabled = true;
                ZeroTouchViewModel.Instance.ApproachEnabled = true;
            }
            else if (scene == 7)
            {
                string strResult = GetLocalMachineRegValue(@"SOFTWARE\Evritra\SmartEngine\config", "scene_cus");

                if(!string.IsNullOrEmpty(strResult)) {
                    // JObject.Parse throws on malformed JSON, and nothing here catches it, so the
                    // exception reaches whoever raised SceneChanged.
                    var json = JObject.Parse(strResult);
                    int iStatus =  json_int(json, _strModuleId);
                    if (iStatus==1 || iStatus==2) {
                        ZeroTouchViewModel.Instance.PresenceLeaveEnabled = (iStatus == 2) ? true : false;
                        ZeroTouchViewModel.Instance.ApproachEnabled = (iStatus == 2) ? true : false;

                    }
                }
            }
        }
        /// <summary>
        /// Returns -1 when the key is absent or its token is not an integer, so a quoted "2" also
        /// yields -1; callers treat -1 as no value.
        /// </summary>
        int json_int(JToken json, string key)
        {
            var dataobj = json[key];
            if (dataobj == null || dataobj.Type != JTokenType.Integer)
            {
                return -1;
            }
            return dataobj.Value<int>();
        }
        /// <summary>
        /// Reads from the 64-bit view of HKLM. The result is "" when the key or value is missing or
        /// reading throws, since the exception is logged and swallowed.
        /// </summary>
        private string GetLocalMachineRegValue(string path,string property)
        {
            string strResult = "";
            try
            {
                string REG_PATH = path;
                string pKey = property;
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using (var subKey = localKey.OpenSubKey(REG_PATH))
                {
                    if (subKey != null)
                    {
                        strResult = subKey.GetValue(pKey, strResult)?.ToString();
                    }
                    else
                    {
                        using (var Key = localKey.OpenSubKey(REG_PATH))
                        {
                            if (Key != null)
                            {
                                strResult = Key.GetValue(pKey, strResult)?.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return strResult;
        }

        /// <summary>
        /// storyboardApproach 播放并且 storyboardPresenceLeave 监听 storyboardApproach 播放状态，再播放
        /// storyboardPresenceLeave 播放并且 storyboardApproach 监听 storyboardPresenceLeave 播放状态，再播放
        /// </summary>
        /// <param name="play"></param> 
        private void AnimationsPlay(bool play)
        {
            // Both storyboards are stopped first so every call starts from a known state. With
            // play true both images are hidden and only the approach storyboard is begun; the
            // Completed handlers chain the rest. With play false the static "in" image is shown.
            storyboardApproach?.Stop();
            storyboardPresenceLeave?.Stop();

            if (play)
            {
                //首先远离动画
                ImgPersonIn.Opacity = 0;
                imgpersonout.Opacity = 0;
                storyboardApproach?.Begin();
            }
            else
            {
                ImgPersonIn.Opacity = 1;
                imgpersonout.Opacity = 0;
            }
        }

        private void AttentionAnimationsPlay(bool play)
        {
            // Stopping before Begin makes a repeated call restart the animation from its
            // beginning.
            _attention_Storyboard?.Stop();
            if(play)
            {
                _attention_Storyboard?.Begin();
            }
        }

        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            // Reports the zero-touch module id, the same id Scene_SceneChanged uses to skip its
            // own events.
            return (int)_moduleId;
        }

        public bool GetStatus()
        {
            throw new NotImplementedException();
        }

        public int Preload()
        {
            throw new NotImplementedException();
        }

        public void SetCapability(string abilityStr)
        {
        }

        public bool GetCapability()
        {
            try
            {
                // Any exception from the ability check is reported as no capability.
                return ZeroTouchViewModel.Instance.GetAbility();
            }
            catch (Exception)
            {
                return false;
            }
        }

        PCMMessageModule _attentionModuleId = PCMMessageModule.PcmMessageModuleAttention; // 新模块
        /// <summary>
        /// Formats the enum value as "F" plus at least four digits; for example, a value of 12
        /// would give "F0012". The string keys the JSON sent by SetAttentionDelay and
        /// SetAttentionSwitch.
        /// </summary>
        string _strAttentionModuleId = string.Format("F{0:0000}", (UInt32)PCMMessageModule.PcmMessageModuleAttention);
        /// <summary>
        /// A status containing "get_attention" is passed whole to LoadAttentionSetting, which
        /// parses the entire string as JSON. The exact string "F4010" selects the attention tab.
        /// The method returns true in every case.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            if(status.Contains("get_attention"))
				LoadAttentionSetting(status);
			else if(status == "F4010")//外部进来，就切换到audience的tab页面
            {
                tabcontrol.SelectedItem = attention;
            }
            return true;
        }

        /// <summary>
        /// Starts true so the slider handlers ignore events until the first settings load finishes.
        /// </summary>
        bool _OnChanging = true;
        /// <summary>
        /// Closes the F4010 loading indicator opened by TabControl_Loaded, then applies the
        /// settings. The early returns for empty or "{}" input happen before _OnChanging is reset,
        /// so the slider handlers keep ignoring input until a later load succeeds.
        /// </summary>
        private bool LoadAttentionSetting(string status)
        {
            _OnChanging = true;
            LoadingTasks.Instance.UICloseLoad("F4010");

            try
            {
                LogHelper.WriteLog("Attention LoadAttentionSetting begin: " + status);

                if (string.IsNullOrEmpty(status))
                {
                    return false;
                }
                if (status == "{}")
                    return false;

                // Parse either returns an object or throws into the catch below. For
                // {"status":2,"delay":30} the attention tab is visible, the switch is checked and
                // the slider is at 30. A missing status reads as -1 and hides the tab, and a
                // missing delay sets the slider to -1.
                var json = JObject.Parse(status);
                if (json != null)
                {
                    //延时打开
                    int iDelay = json_int(json, "delay");
                    int iStatus = json_int(json, "status");
                    attention.Visibility = iStatus > 0 ? Visibility.Visible : Visibility.Hidden;
                    attention_Status.IsChecked = iStatus == 2 ? true : false;
                    s_value.ProgressValue = iDelay;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("LoadAttentionSetting ERROR" + e.Message);
            }
            _OnChanging = false;

            return true;
        }

        public bool DisposePlugin()
        {
            return true;
        }

        public bool SetStatus(bool currentStatus)
        {
            throw new NotImplementedException();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the backdrop closes both question popups; the more-settings panel closes
            // only when the click is outside its grid.
            showApproachQuestion.IsChecked = false;
            showPresenceLeageQuestion.IsChecked = false;
            if(!moresetting_grid.IsMouseOver)
                ZeroTouchViewModel.Instance.MoreSetting = false;
        }

        private void Border1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The yoga-mode panel closes only when the click lands outside its stack panel.
            if (!yogamode_stackpanel.IsMouseOver)
                ZeroTouchViewModel.Instance.YogaModeSetting = false;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool approchEnable = true;
            // Sends 1 only when both boxes are explicitly unchecked; an indeterminate (null) box
            // counts as enabled, so either box being on sends 2.
            if (presenceleaveenabled.IsChecked == false && approachenabled.IsChecked == false)
                approchEnable = false;

            LPCMsgHelper.Instance.SendMsgToModule("set_zerotouch", $"{(approchEnable ? 2 : 1)}",PCMMessageModule.PcmMessageModuleZerotouch);
        }
        private void zerotouchmedia_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Replays until index reaches 3, then shows the static frame.
            if (index >= 3)//播放3次
            {
                AnimationsPlay(false);
            }
            else
            {
                AnimationsPlay(true);
                index++;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteLog("SetFaceClick");
            // Opens the Windows sign-in settings page for face enrollment through its ms-settings
            // URI.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ms-settings:signinoptions-launchfaceenrollment"));
        }

        private void questionBkg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            showApproachQuestion.IsChecked = false;
            showPresenceLeageQuestion.IsChecked = false;
        }

        public int GetPluginStatus() 
        {
            // Returns 0 without the ability, 2 when it is present and either feature is on, and 1
            // when it is present and both are off.
            if (ZeroTouchViewModel.Instance.GetAbility())
            {
                if (ZeroTouchViewModel.Instance.ApproachEnabled ||
                    ZeroTouchViewModel.Instance.PresenceLeaveEnabled)
                    return 2;
                else
                    return 1;
            }
            else
                return 0;
        }

        // 远离动画执行完毕
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The leave storyboard is begun through the dispatcher from a task, so it starts only
            // after this Completed handler has returned.
            storyboardApproach?.Stop();
            Task _task = new Task(() => {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    storyboardApproach?.Stop();
                    storyboardPresenceLeave?.Begin();
                }));
            });
            _task.Start();
        }

        // 靠近动画执行完毕
        private void Storyboard_Completed_1(object sender, EventArgs e)
        {
            // index is incremented on the task, and the decision runs on the UI thread. Starting
            // from BeginStoryboard2's 0, the leave completions bring it to 1 and 2, each
            // replaying, and the third brings it to 3, which resets it to 0 and shows the static
            // frame, giving three rounds.
            storyboardPresenceLeave?.Stop();
            Task _task = new Task(() =>
            {
                index++;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (index < 3)
                    {
                        //继续循环
                        AnimationsPlay(true);
                    }
                    else
                    {
                        //3次后重置状态
                        index = 0;
                        ImgPersonIn.Opacity = 1;
                        imgpersonout.Opacity = 0;
                        storyboardPresenceLeave?.Stop();
                    }
                }));
            });
            _task.Start();
        }

        private void BorderVideo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the video question popup on any click on the video backdrop.
            video_question.IsChecked = false;
        }

        private void video_status_Click(object sender, RoutedEventArgs e)
        {
            // Records "1" as a DWord under the current user before acting, then starts or kills
            // the helper according to the view-model flag.
            CreateOrSetCurrentUserReg(@"SOFTWARE\Evritra\SmartEngine\Configs", "isusevideo", "1");
            if (ZeroTouchViewModel.Instance.VideoAutoPauseResumeEnabled)
            {
                CallVodeoPause();
            }
            else
            {
                StopVideoPause();
            }
        }

        Storyboard video_storyboard;
        /// <summary>
        /// Kills any running helper first, so this call leaves at most the one it starts. The
        /// executable under the app's Views\VideoPause folder is launched only when the signature
        /// check returns 1; other results and a missing file are just logged.
        /// </summary>
        private void CallVodeoPause()
        {
            try
            {
                StopVideoPause();

                string strvideoPausePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Views\VideoPause\PelviDex.exe");
                if (File.Exists(strvideoPausePath))
                {
                    int nResult = APIWraper.IsEvritraSignature(strvideoPausePath);
                    if (nResult == 1)
                    {
                        LogHelper.WriteLog("call videopause success.");
                        Process.Start(strvideoPausePath);
                    }
                    else
                    {
                        LogHelper.WriteLog($"PelviDex.exe无签名;result = {nResult} path={strvideoPausePath}");
                    }
                }
                else
                {
                    LogHelper.WriteLog("videopause is null.");
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
        }

        /// <summary>
        /// Kills every process with that name; an exception ends the loop early and is only logged.
        /// </summary>
        private static void StopVideoPause()
        {
            try
            {
                LogHelper.WriteLog("stop video pause.");
                var processes = Process.GetProcessesByName("PelviDex");
                foreach (var process in processes)
                {
                    process.Kill();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
        }


        /// <summary>
        /// Creates the key under HKCU if needed and writes the value, a DWord by default, so the
        /// string "1" is stored as the number 1. On an exception it logs and returns false.
        /// </summary>
        public bool CreateOrSetCurrentUserReg(string regPath, string keyProperty, string value, RegistryValueKind kind = RegistryValueKind.DWord)
        {
            var local = Registry.CurrentUser;
            try
            {
                var rk = local.CreateSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree);

                rk.SetValue(keyProperty, value, kind);

                local.Close();
                rk.Close();

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CreateOrSetLocalMachineReg error:" + ex.Message);
                return false;
            }
            finally
            {
                local.Close();
            }
        }

        /// <summary>
        /// The loading indicator opened here for the attention tab is closed by
        /// LoadAttentionSetting. The method then marks the view model initialised and starts the
        /// selected tab's animation.
        /// </summary>
        private void TabControl_Loaded(object sender, RoutedEventArgs e)
        {
            TabItem tabitem = tabcontrol.SelectedItem as TabItem;
            if (tabitem != null && tabitem.Name.Equals("attention"))
            {
                LoadingTasks.Instance.UILoad("F4010");
            }

            ZeroTouchViewModel.Instance.IsInit = true;
            BeginStoryboard2(sender);
        }

        /// <summary>
        /// Closes both settings panels and stops every animation. setProgressValue then commits
        /// whatever delay text was left in the box.
        /// </summary>
        private void TabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ZeroTouchViewModel.Instance.MoreSetting = false;
            ZeroTouchViewModel.Instance.YogaModeSetting = false;
            AnimationsPlay(false);
            video_storyboard?.Stop();

            AttentionAnimationsPlay(false);
            setProgressValue();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BeginStoryboard2(sender);
        }

        /// <summary>
        /// Stops the zero-touch and video animations first, then starts the one matching the
        /// selected tab's name. The names are matched with Contains. The zero-touch tab resets
        /// index to 0 for a fresh three-round loop. The video tab also writes the registry flag and
        /// launches the helper when its checkbox is checked, swallowing any exception.
        /// </summary>
        private void BeginStoryboard2(object control)
        {
            AnimationsPlay(false);
            video_storyboard?.Stop();

            TabControl tabControl = control as TabControl;
            if (tabControl == null)
            {
                return;
            }

            TabItem selctedItem = tabControl.SelectedItem as TabItem;
            if (selctedItem == null)
            {
                return;
            }
            if (selctedItem.Name.Contains("tabItem_zeroTouch"))
            {
                index = 0;
                // 首次进入 播放远离动画
                AnimationsPlay(true);
            }
            else if(selctedItem.Name.Contains("tabItem_video"))
            {
                video_storyboard?.Begin();
                try
                {
                    CreateOrSetCurrentUserReg(@"SOFTWARE\Evritra\SmartEngine\Configs", "isusevideo", "1");

                    if(video_status.IsChecked == true)
                        CallVodeoPause();
                }
                catch(Exception)
                {

                }
            }
            else if(selctedItem.Name.Contains("attention"))
            {
                AttentionAnimationsPlay(true);
            }
        }
        #region 注意力
        PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleZerotouch; // 新模块
        /// <summary>
        /// Registry JSON key for this module, built the same way as _strAttentionModuleId.
        /// </summary>
        string _strModuleId = string.Format("F{0:0000}", (UInt32)PCMMessageModule.PcmMessageModuleZerotouch);

        #region  get_attention

        /// <summary>
        /// The reply is passed unchanged to LoadAttentionSetting; an empty reply there returns
        /// false and leaves _OnChanging set.
        /// </summary>
        void GetAttention()
        {
            string strreturn = "";
            LPCMsgHelper.Instance.SendMsgToModule("get_attention", _attentionModuleId, out strreturn);

            LoadAttentionSetting(strreturn);
        }
        #endregion

        #region  设置延长时间 set_attention_delay
        /// <summary>
        /// For v = 30 the payload is the attention key mapped to {"delay":30}. The statistics value
        /// is v divided by 10 rounded up, so 30 gives 3, 35 gives 4 and 60 gives 6.
        /// </summary>
        void SetAttentionDelay(int v)
        {
            string cmd = "set_attention_delay";
            string data = $"{{\"delay\":{v}}}";
            data = "{\"" + _strAttentionModuleId + "\":" + data + "}";
            LPCMsgHelper.Instance.SendMsgToModule(cmd, data, _attentionModuleId);
            //支持10\20\30\40\50\60秒
            //1=10秒，2=20秒，3=30秒，,4=40秒,5=50秒，6=60秒
            int nVal = v / 10;
            if (v % 10 > 0)
                nVal++;
            BDataMethod.clickEvent(@"SA1005", "Value", nVal.ToString());

            LogHelper.WriteLog("Attention send set_attention_status " + data);
        }
        #endregion
        void SetAttentionSwitch(bool b)
        {
            string cmd = "set_attention_status";
            // The status is sent as 2 for on and 1 for off, while the statistics value is 1 or 0.
            string data = $"{{\"status\":{(b ? 2 : 1)}}}";
            data = "{\"" + _strAttentionModuleId + "\":" + data + "}";
            LPCMsgHelper.Instance.SendMsgToModule(cmd, data, _attentionModuleId);

            BDataMethod.clickEvent(@"SA1004", "Value", (b ? 1 : 0).ToString());

            LogHelper.WriteLog("Attention send set_attention_status " + data);
        }

        private void attention_Status_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked == true maps an indeterminate switch to off.
            SetAttentionSwitch(attention_Status.IsChecked == true);
        }

        #endregion
        private void TipsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only RadioButton senders are handled; the sender is kept checked so the tips stay
            // marked until Border_PreviewMouseRightButtonDown clears them.
            if (sender == null)
                return;
            var radioButton = sender as RadioButton;
            if (radioButton == null)
                return;
            radioButton.IsChecked = true;
            showTips.Visibility = Visibility.Visible;
        }

        private void Border_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            showTips.Visibility = Visibility.Collapsed;
            attention_Status1.IsChecked = false;
        }

        private void t_value_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input containing any character other than a digit, '.' or '-' is rejected.
            // Regex.CacheSize is a process-wide static that only affects the static Regex methods,
            // not this instance.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            Regex.CacheSize = 3;
            e.Handled = regex.IsMatch(e.Text);
        }

        private void t_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            // "123" becomes "12". Setting Text raises TextChanged again, but with length 2 it
            // stops there.
            if (t_value.Text.Length >= 3)
            {
                t_value.Text = t_value.Text.Substring(0, 2);
            }
        }

        //Slider
        bool is_drag = false;

        /// <summary>
        /// is_drag makes slider_ValueChanged skip changes while the thumb is dragged, so the delay
        /// is sent once when the drag ends.
        /// </summary>
        private void slider_DragCompleted(object sender, RoutedEventArgs e)
        {
            if (_OnChanging)
                return;
            is_drag = false;
            SetAttentionDelay(s_value.ProgressValue);
        }

        private void slider_DragStarted(object sender, RoutedEventArgs e)
        {
            if (_OnChanging)
                return;
            is_drag = true;
        }

        private void slider_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (_OnChanging)
                return;
            if (is_drag)
                return;

            // Each change outside a drag, such as a click on the track, sends the delay at once.
            SetAttentionDelay(s_value.ProgressValue);
        }

        private void grid_t_value_Click(object sender, RoutedEventArgs e)
        {
            setProgressValue();
        }

        /// <summary>
        /// 设置值的时候触发
        /// </summary>
        private void setProgressValue()
        {
            // Empty text sets the slider to 10. Otherwise the text is parsed and clamped to
            // 10..60, so "5" gives 10; a parse failure such as "1." resets both to 10. The edit
            // grid is then hidden.
            try {
                if (string.IsNullOrEmpty(t_value.Text))
                {
                    s_value.ProgressValue = 10;
                    t_value.Text = "10";
                }


                else
                {
                    int actValue = int.Parse(t_value.Text);
                    if (actValue < 10)
                    {
                        actValue = 10;
                    }
                    if (actValue > 60)
                    {
                        actValue = 60;
                    }

                    s_value.ProgressValue = actValue;
                }
            } catch {
                t_value.Text = "10";
                s_value.ProgressValue = 10;
            }
            grid_t_value.Visibility = Visibility.Collapsed;
        }

        private void t_value_GotFocus(object sender, RoutedEventArgs e)
        {
            // Shows the edit grid and selects all the text, so typing replaces the whole value.
            grid_t_value.Visibility = Visibility.Visible;

            t_value.SelectAll();
        }
    }
}
