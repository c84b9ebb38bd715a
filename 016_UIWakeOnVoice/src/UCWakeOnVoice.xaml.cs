/*
 * Hosts the wake-on-voice settings panel as a plugin control. The host pushes a JSON capability
 * string into SetCapability, which sets the switch and records whether a wake word is already
 * registered. The host pushes recording results into SetPluginStatus, which forwards them to any
 * open RecordWindow. Turning the switch on with no registered wake word first checks microphone
 * consent in the registry, then opens RecordWindow modally, and only a successful dialog lets the
 * open command go out. Each switch change shows the tip checkbox for five seconds, restarts the
 * storyboard, sends a command to the wake-on-voice module and reports a click event.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UIWakeOnVoice
{
    /// <summary>
    /// UCWakeOnVoice.xaml 的交互逻辑
    /// </summary>
    public partial class UCWakeOnVoice : UserControl, IPluginAPI, ISceneUI
    {
        /// <summary>
        /// Looked up from resources in the constructor and may be null, so every use goes through
        /// the null-conditional operator.
        /// </summary>
        Storyboard storyboard;
        /// <summary>
        /// Set from the host's register flag in SetCapability and forced to true after a successful
        /// enable; it also chooses the caption of the reenter button.
        /// </summary>
        private bool showRegister = false; // true 就不会弹出录制窗口
        /// <summary>
        /// Non-null only while Recording is showing the dialog; SetPluginStatus uses it to reach
        /// the open window and only logs when it is null.
        /// </summary>
        private RecordWindow recordWindow;
        /// <summary>
        /// Read by GetMicrophonePermission under both LocalMachine and CurrentUser;
        /// regabilityProperty is also passed as the second argument of every click-event report.
        /// </summary>
        private const string regConfigPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone";
        private const string regabilityProperty = "Value";
        /// <summary>
        /// Created lazily by CreateHideTipsTimer and reused by later calls.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerHide = null;

        public UCWakeOnVoice()
        {
            InitializeComponent();
            storyboard = this.FindResource("UCWakeOnVoice") as Storyboard;
            // Removing before adding keeps each handler attached exactly once.
            Loaded -= UIWakeOnVoice_Loaded;
            Loaded += UIWakeOnVoice_Loaded;
            Unloaded -= UIWakeOnVoice_Unloaded;
            Unloaded += UIWakeOnVoice_Unloaded;
        }

        private void UIWakeOnVoice_Unloaded(object sender, RoutedEventArgs e)
        {
            AnimationsPlay(false);
        }
        
        private void UIWakeOnVoice_Loaded(object sender, RoutedEventArgs e)
        {
            // Signals the loading tracker under the same key that SetCapability reads the switch
            // state from.
            LoadingTasks.Instance.UICloseLoad("F4007");
            AnimationsPlay(true);
        }

        private void AnimationsPlay(bool open)
        {
            // Stopping first makes an open restart the storyboard from its beginning; a close also
            // unchecks the tip so it is hidden when the panel comes back.
            storyboard?.Stop();
            if (open)
            {
                storyboard?.Begin();
            }
            else
            {
                cbx_question.IsChecked = false;
            }
        }

        // 0-不支持， 2-支持
        private int json_int(JToken json, string key)
        {
            JToken jToken = json[key];
            if (jToken != null && jToken.Type == JTokenType.Integer)
            {
                return (int)jToken;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 接收功能状态（0-不支持， 2-支持）
        /// </summary>
        /// <param name="abilityStr"></param>
        public void SetCapability(string abilityStr)
        {
            // A malformed string is only logged, and the controls keep their previous state.
            // Example: {"F4007":2,"register":0} checks the switch, leaves showRegister false and
            // sets the first-record caption.
            try
            {
                LogHelper.WriteLog("smartwireless SetCapability begin: " + abilityStr);
                if (string.IsNullOrEmpty(abilityStr))
                {
                    // Null or empty input leaves the current switch and register state untouched.
                    return;
                }

                JObject json = JObject.Parse(abilityStr);
                if (json != null)
                {
                    int wov_status = json_int(json, "F4007"); // wov开关
                    // Only exactly 2 checks the switch; 0, -1 or any other value unchecks it.
                    this.cbx_wov_status.IsChecked = wov_status == 2;

                    int wov_register = json_int(json, "register"); // wov是否已经注册了
                    showRegister = wov_register == 2;
                    LogHelper.WriteLog($"wov status = {wov_status}; wov register status = {showRegister}");

                    this.btn_reenter.Content = showRegister ? "重新录制" : "录制唤醒词";
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SmartWireless->SetCapability ERROR" + ex.Message);
            }
        }

        public bool GetCapability()
        {
            return true;
        }

        /// <summary>
        /// 录制完成 本地记录状态
        /// </summary>
        /// <param name="status">{status:0/1, msg:""}</param>
        /// <returns></returns>
        public bool SetPluginStatus(string status)
        {
            // Example: {"status":1} with a dialog open calls SetRecord(true), while status 0, a
            // missing key or a string value gives SetRecord(false). Once the JSON parses, the
            // method returns false whether or not a window was open; true comes back only when
            // parsing or SetRecord threw.
            try
            {
                LogHelper.WriteLog("smartwireless SetCapability begin: " + status);
                if (string.IsNullOrEmpty(status))
                {
                    // Empty input returns false without touching the record window.
                    return false;
                }

                JObject json = JObject.Parse(status);
                if (json != null)
                {
                    int wov_hist = json_int(json, "status"); // wov状态， 0失败 1成功
                    LogHelper.WriteLog($"wov is register success = {wov_hist}; ");

                    if (recordWindow != null)
                    {
                        this.recordWindow.SetRecord(wov_hist == 1);
                        LogHelper.WriteLog("SetRecord success");
                    }
                    else
                        LogHelper.WriteLog("recordWindow is null, can't to next");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SmartWireless->SetCapability ERROR" + ex.Message);
            }
            return true;
        }
        /// <summary>
        /// 卸载插件
        /// </summary>
        /// <returns></returns>
        public bool DisposePlugin()
        {
            return true;
        }
        /// <summary>
        /// 返回插件控件
        /// </summary>
        /// <returns></returns>
        public UIElement GetCurrentControl()
        {
            return this;
        }

        /// <summary>
        /// 返回插件指向窗口句柄
        /// </summary>
        /// <returns></returns>
        public int GetMessageModule()
        {
            // The same module id that cbx_wov_status_Click sends its commands to.
            return (int)PCMMessageModule.PcmMessageModuleWakeonvoice;
        }


        public int Preload()
        {
            return 1;
        }

        public UIElement GetSceneControl()
        {
            // The mask must leave GridP before being returned, because a WPF element can have only
            // one logical parent. Recording keeps toggling the Visibility of this same element, so
            // wherever the host places it, it acts as the backdrop for the dialogs.
            this.GridP.Children.Remove(borderMask);
            return borderMask;
        }

        /// <summary>
        /// 调用录制窗口
        /// </summary>
        /// <returns>是否录制成功</returns>
        private bool Recording(bool isreenter = false)
        {
            // The mask is shown before any dialog and collapsed again on every exit path below,
            // including both failure branches.
            this.borderMask.Visibility = Visibility.Visible;
            bool record_success = false;

            try
            {
                // 麦克风权限
                if (GetMicrophonePermission(regConfigPath, regabilityProperty))
                {
                    // Stored in the field rather than a local so SetPluginStatus can reach the
                    // window while ShowDialog below blocks.
                    recordWindow = new RecordWindow();
                    recordWindow.Owner = Window.GetWindow(this);
                }
                else
                {
                    LogHelper.WriteLog("GetMicrophonePermission: false");
                    // Without microphone consent, a MessageWindow is shown modally and false is
                    // returned before any RecordWindow exists.
                    MessageWindow messageWindow = new MessageWindow();
                    messageWindow.Owner = Window.GetWindow(this);
                    messageWindow.ShowDialog();
                    this.borderMask.Visibility = Visibility.Collapsed;
                    return record_success;
                }
            }
            catch (Exception e)
            {
                // A registry or window-construction failure takes the same path as a missing
                // permission.
                LogHelper.WriteLog("初始化录音窗口失败:\r\n" + e.ToString());
                MessageWindow messageWindow = new MessageWindow();
                messageWindow.Owner = Window.GetWindow(this);
                messageWindow.ShowDialog();
                this.borderMask.Visibility = Visibility.Collapsed;
                return record_success;
            }

            // Blocks until the dialog closes; only a DialogResult of true counts as success, so
            // false and null both give false.
            var result = recordWindow.ShowDialog();
            if (result == true)
            {
                record_success = true;
            }
            recordWindow.Close();
            // Clearing the field makes any later SetPluginStatus call only log.
            recordWindow = null;
            LogHelper.WriteLog($"record result = {record_success}");

            this.borderMask.Visibility = Visibility.Collapsed;
            return record_success;
        }

        /// <summary>
        /// 麦克风权限
        /// </summary>
        /// <param name="regPath">注册表位置 "SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone"</param>
        /// <param name="keyProperty">注册表位置 "Value"</param>
        /// <returns></returns>
        private bool GetMicrophonePermission(string regPath, string keyProperty)
        {
            // The system-wide value is checked first: if it exists and does not contain "Allow",
            // the result is false, while a missing key or value falls through. The per-user value
            // then decides and must contain "Allow" for true. The Registry64 view is used so that
            // a 32-bit process still reads the 64-bit keys.
            using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey
                            .OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)  // 读注册表
                            .OpenSubKey(regPath, false))  // 权限索引路径，path是路径名字符串
            {
                try
                {
                    if (hklm != null)
                    {
                        var value = hklm.GetValue(keyProperty)?.ToString();
                        if (value != null && !value.Contains("Allow"))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("GetMicrophonePermission exception " + e.Message);
                    return false;
                }
            }

            // A missing per-user key, or any exception while reading it, ends in false.
            using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey
                        .OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64)
                        .OpenSubKey(regPath, false))
            {
                try
                {
                    if (hklm != null)
                    {
                        var value = hklm.GetValue(keyProperty)?.ToString();
                        if (value.Contains("Allow"))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("GetMicrophonePermission exception " + e.Message);
                }
                return false;
            }
        }

        private void btn_reenter_Click(object sender, RoutedEventArgs e)
        {
            // The click is reported before the dialog opens. The result of Recording is not used,
            // so a failed re-record leaves the switch and showRegister as they were.
            BDataMethod.clickEvent("WV0002", regabilityProperty, "2");
            Recording(true);
            LogHelper.WriteLog("user click reenter");
        }

        //创建隐藏时钟
        private void CreateHideTipsTimer()
        {
            // Shows the tip and starts a five-second countdown. A second call within five seconds
            // stops and restarts the same timer, so the tip stays visible for five seconds after
            // the last call.
            cbx_question.IsChecked = true;
            if (timerHide is null)
            {
                timerHide = new System.Windows.Threading.DispatcherTimer();
                timerHide.Tick += new EventHandler(TimerHide_Tick);
                timerHide.Interval = TimeSpan.FromSeconds(5);
                LogHelper.WriteLog("wov create timer.");
            }
            else
            {
                LogHelper.WriteLog("wov stop timer.");
                timerHide.Stop();
            }
            timerHide.Start();
        }

        private void TimerHide_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each CreateHideTipsTimer call fire at most one hide.
            timerHide.Stop();
            cbx_question.IsChecked = false;
        }

        private void cbx_wov_status_Click(object sender, RoutedEventArgs e)
        {
            var cmd = "wovclose";
            var status = "1"; //开关事件必须要是1 2使用
            
            // 打开开关
            if (this.cbx_wov_status.IsChecked == true)
            {
                // Enabling with no wake word on record needs a successful recording first; on
                // failure the checkbox is reverted and nothing is sent or reported.
                if (!showRegister)
                {
                    // 调起录制窗口
                    if (Recording())
                    {
                        LogHelper.WriteLog("recording success.");
                    }
                    else
                    {
                        this.cbx_wov_status.IsChecked = false;
                        LogHelper.WriteLog("recording error. close radio");
                        return;
                    }
                }

                cmd = "set_wov_open";
                status = "1";
                // Marks the wake word as registered so later enables skip the dialog.
                showRegister = true;
                this.btn_reenter.Content = showRegister ? "重新录制" : "录制唤醒词";
            }
            else
            {
                cmd = "set_wov_close";
                status = "0";
            }

            //通知另一个进程状态变更
            CreateHideTipsTimer();
            AnimationsPlay(true);
            // Sent to the same module id that GetMessageModule returns.
            LPCMsgHelper.Instance.SendMsgToModule(cmd, PCMMessageModule.PcmMessageModuleWakeonvoice);
            LogHelper.WriteLog("send " + cmd + " to wov plugin");
            BDataMethod.clickEvent("WV0002", regabilityProperty, status);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dismisses the tip at once; a hide timer that is still running fires later and
            // unchecks it again, with no further effect.
            cbx_question.IsChecked = false;
        }
    }
}
