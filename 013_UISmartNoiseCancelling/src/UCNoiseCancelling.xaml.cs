/*
 * A WPF user control for noise-cancelling settings. It keeps the backend modules _moduleId and
 * _dolbyModuleId and the view-model ncVM in step through LPCMsgHelper. Replies arrive through
 * SetCapability and SetPluginStatus, are parsed into ncVM, and the bindings show them. User
 * actions build nested JSON and send set_nc or set_dolby. While the control is loaded, a
 * background task re-queries status about every four seconds; RecordVoice pauses it during a
 * recording. The _OnChanging flag stops the checked handlers from sending commands back while a
 * status reply is being applied.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NAudio.CoreAudioApi;
using PluginAPI;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UISmartNoiseCancelling.ViewModels;

namespace UISmartNoiseCancelling
{
    /// <summary>
    /// UCNoiseCancelling.xaml 的交互逻辑
    /// </summary>
    public partial class UCNoiseCancelling : UserControl, IPluginAPI, ISceneUI
    {
        #region Fields

        /// <summary>
        /// The same object as DataContext, so every view-model value written here reaches the
        /// bindings.
        /// </summary>
        private NoiseCancellingModel ncVM;
        /// <summary>
        /// The polling task started by StartListenerNCStatus; a new task is created on each start.
        /// </summary>
        private Task hearsetTask;
        private CancellationTokenSource _cancelSource;
        private CancellationToken _cancelToken;
        /// <summary>
        /// True only when the ShowAllControl key in the config file reads 1. SetPluginStatus then
        /// forces every feature flag on after each reply.
        /// </summary>
        private bool EnableAllFunction;
        private Storyboard _dolbyStoryboard;
        /// <summary>
        /// Reset on each Loaded so that SetCapability switches to the microphone tab at most once
        /// per load.
        /// </summary>
        private bool isFirstSelectItem;
        private const string regConfigPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone";
        private const string regabilityProperty = "Value";
        /// <summary>
        /// The tip radio button checked by TipsCheckBox_Click, which close_tip unchecks again.
        /// </summary>
        private RadioButton last_rad_btn;
        /// <summary>
        /// Starts true, so the mode handlers ignore events until the first Get_NC_Status reply
        /// clears it. LoadSetting sets it again while it writes mode and radio state, so those
        /// writes do not echo back as set commands.
        /// </summary>
        private bool _OnChanging = true;
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleNoisecancelling;
        private PCMMessageModule _dolbyModuleId = PCMMessageModule.PcmMessageModuleDolby;
        /// <summary>
        /// The format "{0:0000}" pads 4006 to four digits, giving "F4006". The next lines give
        /// "F40061" and "F40062" (a literal digit appended) and "F4008". They serve as JSON keys in
        /// messages and as markers in capability strings.
        /// </summary>
        private string _strModuleId = string.Format("F{0:0000}", 4006);
        private string _strMicroPhoneModuleId = string.Format("F{0:0000}1", 4006);
        private string _strMicroSpeakerModuleId = string.Format("F{0:0000}2", 4006);
        private string _strDolbyModuleId = string.Format("F{0:0000}", 4008);
        /// <summary>
        /// The polling loop waits on this event. StopListenerNCStatus sets it so a waiting loop
        /// wakes at once and sees cancellation instead of sleeping out its four seconds.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);

        #endregion

        public UCNoiseCancelling()
        {
            InitializeComponent();
            Loaded += UCNoiseCancelling_Loaded;
            Unloaded += UCNoiseCancelling_Unloaded;
            // Reads an integer with default 0, so a missing file or key leaves EnableAllFunction
            // false.
            EnableAllFunction = APIWraper.GetPrivateProfileInt("config", "ShowAllControl", 0, @"C:\programdata\evritra\SmartEngine\config\config.ini") == 1;

            DataContext = new NoiseCancellingModel();
            ncVM = DataContext as NoiseCancellingModel;
            // Played on the DolbyItem tab through dolbyStoryboardBegin, which tolerates a null
            // here.
            _dolbyStoryboard = FindResource("DolbyStoryboard") as Storyboard;
        }

        #region Initialize

        /// <summary>
        /// Shows the loading indicator keyed "F4006"; LoadSetting closes it when the first
        /// Get_NC_Status reply arrives. Both modules are queried at once, and the poll then repeats
        /// the queries.
        /// </summary>
        private void UCNoiseCancelling_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingTasks.Instance.UILoad(_strModuleId);
            isFirstSelectItem = true;
            // Brings the radio buttons in line with the view-model. On a reload the mode checks in
            // RadioButton_Checked find no change, so nothing is sent.
            UpdateMicrophoneUI(ncVM.MicroPhoneMode);
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            LogHelper.WriteLog("Init UCNoiseCancelling plugin finished");
            LPCMsgHelper.Instance.SendMsgToModule("get_dolby", _dolbyModuleId);
            LPCMsgHelper.Instance.SendMsgToModule(NCCmd.Get_NC_Status.ToString().ToLower(), _moduleId);
            StartListenerNCStatus();
        }

        private void UCNoiseCancelling_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps repeated Load and Unload cycles from stacking duplicate
            // SceneChanged handlers on the shared LPCMsgHelper instance.
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
            StopListenerNCStatus();
            close_tip();
        }
        #endregion

        #region LPC
        /// <summary>
        /// Scene changes reported by this control's own two modules are ignored. A change from any
        /// other module triggers a fresh status query, and _dolbyModuleId is queried only when
        /// ncVM.DolbyEnabled is set.
        /// </summary>
        private void Scene_SceneChanged(int moduleId, int scene)
        {
            if ((PCMMessageModule)moduleId == _moduleId)
            {
                return;
            }

            if ((PCMMessageModule)moduleId == _dolbyModuleId)
            {
                return;
            }
            if (ncVM.DolbyEnabled)
            {
                LPCMsgHelper.Instance.SendMsgToModule("get_dolby", _dolbyModuleId);
            }
            LPCMsgHelper.Instance.SendMsgToModule(NCCmd.Get_NC_Status.ToString().ToLower(), _moduleId);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection that is not a TabItem is ignored.
            if (!(tabcontrol.SelectedItem is TabItem selectItem))
            {
                return;
            }
            // The animation restarts every time the DolbyItem tab is selected. The open tip is
            // closed on every tab change.
            if (selectItem.Name.Contains("DolbyItem"))
            {
                dolbyStoryboardBegin(true);
            }
            close_tip();
        }

        #endregion

        #region Implement Interface

        public int Preload()
        {
            return 0;
        }

        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            // Returns the numeric value of _moduleId, the same module that the status and set
            // messages target.
            return (int)_moduleId;
        }

        /// <summary>
        /// The string is routed by substring, with "F4008" tested first, so a capability string
        /// holding both keys goes only to LoadDolbySetting. For {"F4006":0}, json_int returns 0 and
        /// the microphone is unsupported. For {"F4006":1}, or a value that is not an integer
        /// (json_int gives -1), it is supported.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            LogHelper.WriteLog("NoiseCancelling Receive Proto ... " + abilityStr);

            if (abilityStr?.Contains(_strDolbyModuleId) == true)
            {
                LoadDolbySetting(abilityStr);
            }
            else if (abilityStr?.Contains(_strModuleId) == true)
            {
                try
                {
                    if (string.IsNullOrEmpty(abilityStr))
                        return;
                    var jobj = JObject.Parse(abilityStr);
                    if (jobj != null)
                    {
                        if (json_int(jobj, _strModuleId) == 0)
                        {
                            ncVM.IsSupportMicrophone = false;
                        }
                        else
                        {
                            ncVM.IsSupportMicrophone = true;
                        }
                        // The microphone tab is selected only on the first supporting reply after
                        // Loaded; later capability strings leave the user's tab alone.
                        if (isFirstSelectItem && ncVM.IsSupportMicrophone)
                        {
                            this.tabcontrol.SelectedItem = MicrophoneItem;
                            isFirstSelectItem = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("NoiseCancelling SetCapability F4006 " + ex.Message);
                }
            }
        }        

        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// Handles three kinds of input: get_dolby replies, which return early; a bare page id
        /// equal to "F40061", "F40062" or "F4008", which selects a tab and then falls through; and
        /// JSON status replies for LoadSetting. A bare id does not deserialize to NCArgs, so
        /// LoadSetting returns false for it.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("NoiseCancelling Call Back Proto ... " + status);

            if (status?.Contains("get_dolby") == true)
            {
                LoadingTasks.Instance.UICloseLoad(_strDolbyModuleId);
                return LoadDolbySetting(status);
            }
            if (status?.Equals(_strMicroPhoneModuleId) == true || status?.Equals(_strMicroSpeakerModuleId) == true || status?.Equals(_strDolbyModuleId) == true)
            {
                OpenPage(status);
            }

            bool ret = LoadSetting(status);
            // Applied after LoadSetting, so this override wins over whatever the reply said.
            if (EnableAllFunction)
            {

                ncVM.IsSupportMicrophone = true;
                ncVM.IsSupportSpeaker = true;
                ncVM.IsSupportVoiceId = true;
                ncVM.DolbyEnabled = true;
                ncVM.VoiceidEnabled = true;
            }

            // Counts the visible tabs. With exactly one, for example DolbyItem alone, all three
            // Tags are cleared; with two or three they are all set to "Hand".
            int visibleTabs = 0;
            if (MicrophoneItem.Visibility == Visibility.Visible)
            {
                visibleTabs++;
            }
            if (SpeakerItem.Visibility == Visibility.Visible)
            {
                visibleTabs++;
            }
            if (DolbyItem.Visibility == Visibility.Visible)
            {
                visibleTabs++;
            }
            if (visibleTabs == 1) {
                DolbyItem.Tag = String.Empty;
                MicrophoneItem.Tag = String.Empty;
                SpeakerItem.Tag = String.Empty;
            } else
            {
                DolbyItem.Tag = "Hand";
                MicrophoneItem.Tag = "Hand";
                SpeakerItem.Tag = "Hand";
            }
            return ret;
        }

        public bool DisposePlugin()
        {
            return true;
        }

        public UIElement GetSceneControl()
        {
            // Each call returns a new, empty, hidden Grid.
            return new Grid() { Visibility = Visibility.Hidden };
        }
        #endregion

        #region Communication

        /// <summary>
        /// Deserializes the reply into NCArgs and acts on its Cmd. Any reply that parses returns
        /// true, even with a Cmd not handled below; a parse failure logs the raw text and returns
        /// false.
        /// </summary>
        private bool LoadSetting(string jsondata)
        {
            NCArgs arg = null;
            try
            {
                arg = JsonConvert.DeserializeObject<NCArgs>(jsondata);
                LogHelper.WriteLog($"Analysis Completed CMD:{arg.Cmd}");
            }
            catch
            {
            }
            if (arg == null)
            {
                LogHelper.WriteLog("Failed: analysis \r" + "jsondata:" + jsondata);
                return false;
            }
            if (arg.Cmd == NCCmd.Get_NC_Status)
            {
                LoadingTasks.Instance.UICloseLoad(_strModuleId);
                // Holding _OnChanging true while mode and radio buttons are written keeps
                // RadioButton_Checked and the click handlers from sending set commands in
                // response.
                _OnChanging = true;
                // The radio buttons are touched only when the mode really changed, so a poll reply
                // does not disturb them.
                if (ncVM.MicroPhoneMode != arg.Microphone_mode)
                {
                    ncVM.MicroPhoneMode = arg.Microphone_mode;
                    UpdateMicrophoneUI(ncVM.MicroPhoneMode);
                }
                // Only ON and OFF mark voice ID as supported. Nothing here clears the flag again
                // once it is set.
                if (arg.Voiceid_Mode == NOISECANCELLING_RETURNSTATUS.OFF || arg.Voiceid_Mode == NOISECANCELLING_RETURNSTATUS.ON)
                {
                    ncVM.IsSupportVoiceId = true;
                }
                ncVM.VoiceIdStatus = arg.Voiceid_Mode;
                // One headset value drives both extend flags. When they turn off, the tip checkbox
                // is unchecked as well.
                ncVM.ExtendSpeakerEnable = ncVM.ExtendMicroPhoneEnable = arg.Hearset_Mode == NOISECANCELLING_RETURNSTATUS.ON;
                if (!ncVM.ExtendMicroPhoneEnable)
                {
                    TipCbx.IsChecked = false;                    
                }
                ncVM.SpeakerCancelling = arg.Speaker_Mode == NOISECANCELLING_RETURNSTATUS.ON;
                // Any Speaker_Mode other than ON or OFF marks the speaker feature as unsupported.
                if (arg.Speaker_Mode == NOISECANCELLING_RETURNSTATUS.ON || arg.Speaker_Mode == NOISECANCELLING_RETURNSTATUS.OFF)
                {
                    ncVM.IsSupportSpeaker = true;
                }
                else
                {
                    ncVM.IsSupportSpeaker = false;
                }
                ncVM.IsSupportMicrophone = arg.Ability;
                // ON or OFF sets the meeting state. Any other value hides the meeting panel, and
                // nothing in this code shows it again.
                if (arg.MHRaw_mode == NOISECANCELLING_RETURNSTATUS.ON)
                {
                    ncVM.MeetingState = true;
                }
                else if (arg.MHRaw_mode == NOISECANCELLING_RETURNSTATUS.OFF)
                {
                    ncVM.MeetingState = false;
                }
                else
                {
                    stackPanel_meeting.Visibility = Visibility.Hidden;
                }
                ncVM.VoiceidEnabled = arg.Voiceid_Enabled;
                // The shared-mode border is only ever disabled here, never re-enabled.
                if  (!arg.IsSupport_Spacial)
                {
                    border_shared.IsEnabled = false;
                }
                ncVM.Vendorid = arg.vendorid;
                _OnChanging = false;
            }
            else if (arg.Cmd == NCCmd.Get_Hearset_Status)
            {
                ncVM.ExtendSpeakerEnable = ncVM.ExtendMicroPhoneEnable = arg.Hearset_Mode == NOISECANCELLING_RETURNSTATUS.ON;
            }
            else if(arg.Cmd == NCCmd.Set_VoiceId)
            {
                // A failed voice-ID result is recorded as click event NC1002. The result then
                // reaches the open RecordWindow through CaculateResultAction, which is null when
                // no window is open.
                if (!arg.Result)
                {
                    BDataMethod.clickEvent("NC1002", "1", "1");
                }
                CaculateResultAction?.Invoke(arg.Result);
            }
            LogHelper.WriteLog("Set NC Status Finished");
            return true;
        }

        /// <summary>
        /// Reads two integer keys, where -1 means the key is missing or not an integer. For the
        /// availability key, 0 means unavailable, 2 means enabled and on, and any other value means
        /// enabled and off. For example, {"F4008":2,"dolby_mode":3} gives enabled, on and profile
        /// 3. It returns false only on empty input; parse errors are logged and still return true.
        /// </summary>
        private bool LoadDolbySetting(string status)
        {
            try
            {
                LogHelper.WriteLog("Dolby SetCapability begin: " + status);
                if (string.IsNullOrEmpty(status))
                    return false;
                var jobj = JObject.Parse(status);
                if (jobj != null)
                {
                    var mode = json_int(jobj, "dolby_mode");
                    var dolbyMode = json_int(jobj, _strDolbyModuleId);

                    if (dolbyMode != -1)
                    {
                        ncVM.DolbyEnabled = dolbyMode != 0;
                        ncVM.DolbyOnOff = dolbyMode == 2;
                        checkBoxDolby.IsEnabled = ncVM.DolbyEnabled;

                        // With no microphone support, DolbyItem becomes the selected, visible tab.
                        // With a microphone and no DolbyEnabled, the microphone tab is selected
                        // and DolbyItem is hidden. When both are available, the current tab stays.
                        if (!ncVM.IsSupportMicrophone)
                        {
                            tabcontrol.SelectedItem = DolbyItem;
                            DolbyItem.Visibility = Visibility.Visible;
                        }
                        else if (!ncVM.DolbyEnabled && ncVM.IsSupportMicrophone)
                        {
                            tabcontrol.SelectedItem = MicrophoneItem;
                            DolbyItem.Visibility = Visibility.Hidden;
                        }
                    }
                    if (mode != -1)
                    {
                        ncVM.DolbyMode = (ActiveProfile)mode;
                        // Every child of DolbyProfilePanel must be a RadioButton whose Tag is an
                        // ActiveProfile. Anything else throws here and is caught and logged below.
                        foreach (RadioButton profile in DolbyProfilePanel.Children)
                        {
                            profile.IsChecked = (ActiveProfile)profile.Tag == ncVM.DolbyMode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Dolby->SetCapability ERROR" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Any id other than the speaker or DolbyItem id falls back to the microphone tab.
        /// </summary>
        private void OpenPage(string moduleId)
        {
            if (moduleId.Equals(_strMicroSpeakerModuleId))
            {
                SpeakerItem.IsSelected = true;
            }
            else if (moduleId.Equals(_strDolbyModuleId))
            {
                DolbyItem.IsSelected = true;
            }
            else
            {
                MicrophoneItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Always sends the microphone mode together with the current speaker flag. For mode value
        /// m with speaker cancelling on, the payload is {"F4006":{"F40061":m,"F40062":1}}. Click
        /// event NC1001 is recorded with category "0" and the mode value.
        /// </summary>
        private void SendSetMicrophoneMode(MicroPhoneMode mode)
        {
            string cmd = "set_nc";
            var config = ((int)mode).ToString();

            string msgpro = "{\"" + _strMicroPhoneModuleId + "\":" + ((int)mode).ToString() + string.Format(",\"{0}\":{1}}}", _strMicroSpeakerModuleId, ncVM.SpeakerCancelling ? 1 : 0);
            msgpro = GetMsgProtoFormat(msgpro);
            LPCMsgHelper.Instance.SendSetMsgToModule(cmd, msgpro, _moduleId);           

            BDataMethod.clickEvent("NC1001", "0", config);
            LogHelper.WriteLog("NoiseCancelling Send Cmd " + cmd + ", Bigdata: " + config);
        }

        /// <summary>
        /// Builds the same payload as SendSetMicrophoneMode, using the view-model's current mode,
        /// and records click event NC1001 with category "1" and the 0/1 speaker flag.
        /// </summary>
        private void SendSetSpeakerMode()
        {
            string cmd = NCCmd.Set_NC.ToString().ToLower();
            var config = ncVM.SpeakerCancelling ? 1 : 0;

            string msgpro = "{\"" + _strMicroPhoneModuleId + "\":" + ((int)ncVM.MicroPhoneMode).ToString() + string.Format(",\"{0}\":{1}}}", _strMicroSpeakerModuleId, ncVM.SpeakerCancelling ? 1 : 0);
            msgpro = GetMsgProtoFormat(msgpro);
            LPCMsgHelper.Instance.SendSetMsgToModule(cmd, msgpro, _moduleId);

            BDataMethod.clickEvent("NC1001", "1", config.ToString());
        }

        /// <summary>
        /// Adds "enhance" between the two keys. Convert.ToInt32 turns the meeting flag into 1 or 0,
        /// giving for example {"F4006":{"F40061":m,"enhance":1,"F40062":0}}. This path uses
        /// SendMsgToModule rather than SendSetMsgToModule.
        /// </summary>
        private void SetMeetingEnhanceMode(object sender, RoutedEventArgs e)
        {
            string cmd = NCCmd.Set_NC.ToString().ToLower();
            var config = ((int)ncVM.MicroPhoneMode).ToString();

            string msgpro = "{\"" + _strMicroPhoneModuleId + "\":" + ((int)ncVM.MicroPhoneMode).ToString() + string.Format(",\"enhance\":{0}", Convert.ToInt32(ncVM.MeetingState)) + string.Format(",\"{0}\":{1}}}", _strMicroSpeakerModuleId, ncVM.SpeakerCancelling ? 1 : 0);
            msgpro = GetMsgProtoFormat(msgpro);
            LPCMsgHelper.Instance.SendMsgToModule(cmd, msgpro, _moduleId);            

            BDataMethod.clickEvent("NC1001", "0", "5");
            LogHelper.WriteLog("NoiseCancelling Send Cmd " + cmd + ", Bigdata: " + config);
        }

        /// <summary>
        /// Wraps an inner JSON object under the "F4006" key, which every noise-cancelling set
        /// payload needs.
        /// </summary>
        private string GetMsgProtoFormat(string msgpro)
        {
            return "{\"" + _strModuleId + "\":" + msgpro + "}";
        }

        /// <summary>
        /// A callback for RecordWindow. JObject builds {"file_path": ...} with proper JSON escaping
        /// of the path, and unlike the other payloads it is not wrapped under the module key.
        /// </summary>
        private void SendSetVoiceIdHandle(string filepath)
        {
             
            string method = NCCmd.Set_VoiceId.ToString().ToLower();
            string msgpro= new JObject { { "file_path", filepath } }.ToString();
            LPCMsgHelper.Instance.SendSetMsgToModule(method, msgpro, _moduleId);
        }

        /// <summary>
        /// A callback for RecordWindow that always sends Environmental mode with the current
        /// speaker flag and leaves ncVM.MicroPhoneMode untouched.
        /// </summary>
        private void SendSetEnvironmentModeHandle()
        {
            var mode = MicroPhoneMode.Environmental;
            string cmd = "set_nc";

            string msgpro = "{\"" + _strMicroPhoneModuleId + "\":" + ((int)mode).ToString() + string.Format(",\"{0}\":{1}}}", _strMicroSpeakerModuleId, ncVM.SpeakerCancelling ? 1 : 0);
            msgpro = GetMsgProtoFormat(msgpro);
            LPCMsgHelper.Instance.SendMsgToModule(cmd, msgpro, _moduleId);
        }

        /// <summary>
        /// A callback for RecordWindow, like SendSetEnvironmentModeHandle but fixed to VoiceID
        /// mode.
        /// </summary>
        private void SendSetVoiceIdModeHandle()
        {
            var mode = MicroPhoneMode.VoiceID;
            string cmd = "set_nc";

            string msgpro = "{\"" + _strMicroPhoneModuleId + "\":" + ((int)mode).ToString() + string.Format(",\"{0}\":{1}}}", _strMicroSpeakerModuleId, ncVM.SpeakerCancelling ? 1 : 0);
            msgpro = GetMsgProtoFormat(msgpro);
            LPCMsgHelper.Instance.SendMsgToModule(cmd, msgpro, _moduleId);
        }

        /// <summary>
        /// Sends the remove command with no payload. RecordVoice calls it when a recording ends
        /// without voice ID being on.
        /// </summary>
        private void SendRemoveVoiceId()
        {
            string method = NCCmd.Remove_VoiceId.ToString().ToLower();
            LPCMsgHelper.Instance.SendSetMsgToModule(method, _moduleId);
        }
        #endregion

        #region LPC msg


        #region TimerGetStatus

        /// <summary>
        /// Creates a new token source on each call. The loop queries DolbyItem status only while
        /// DolbyEnabled is set, and NC status only while the microphone is supported; both flags
        /// are re-read on each pass.
        /// </summary>
        private void StartListenerNCStatus()
        {
            _cancelSource = new CancellationTokenSource();
            _cancelToken = _cancelSource.Token;
            // Each loop keeps its own token, so a later start cannot revive a stopped loop.
            CancellationToken cancelToken = _cancelToken;
            hearsetTask = new Task(() =>
            {
                Console.Write("线程: " + Thread.GetDomainID().ToString() + " 开始");
                while (!cancelToken.IsCancellationRequested)
                {
                    if (ncVM.DolbyEnabled)
                    {
                        LPCMsgHelper.Instance.SendMsgToModule("get_dolby", _dolbyModuleId);
                    }
 
                    if (ncVM.IsSupportMicrophone)
                    {
                        string str = NCCmd.Get_NC_Status.ToString().ToLower();
                        LPCMsgHelper.Instance.SendMsgToModule(str, _moduleId);
                        LogHelper.WriteLog("NoiseCancelling Send Cmd " + str);
                    }
                    // Returns early when StopListenerNCStatus sets the event. The Reset then
                    // clears it so the next pass waits a full interval again.
                    _resetEvent.WaitOne(4000);
                    _resetEvent.Reset();
                }
            }, _cancelToken);
            hearsetTask.Start();
        }

        /// <summary>
        /// Cancel is followed by Set, so a loop blocked in WaitOne exits at once. A call before any
        /// start finds _cancelSource null, and the catch absorbs that.
        /// </summary>
        private void StopListenerNCStatus()
        {
            try
            {
                _cancelSource.Cancel();
                _resetEvent.Set();
            }
            catch { }
        }
        #endregion


        #endregion

        #region Microphone event handle

        /// <summary>
        /// The UI has two levels. Private carries a VoiceId sub-toggle and Shared a Spacial
        /// sub-toggle, so each mode checks its primary button and sets its sub-toggle.
        /// Environmental checks only OffModeBtn, and any other value changes nothing.
        /// </summary>
        private void UpdateMicrophoneUI(MicroPhoneMode args)
        {
            switch (args)
            {
                case MicroPhoneMode.VoiceID:
                    PrivateModeBtn.IsChecked = true;
                    VoiceIdModeBtn.IsChecked = true;
                    break;
                case MicroPhoneMode.Spacial:
                    SharedModeBtn.IsChecked = true;
                    SpacialModeBtn.IsChecked = true;
                    break;
                case MicroPhoneMode.Private:
                    PrivateModeBtn.IsChecked = true;
                    VoiceIdModeBtn.IsChecked = false;
                    break;
                case MicroPhoneMode.Shared:
                    SharedModeBtn.IsChecked = true;
                    SpacialModeBtn.IsChecked = false;
                    break;
                case MicroPhoneMode.Environmental:
                    OffModeBtn.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the checked primary button and the state of its sub-toggle to a mode. For example,
        /// PrivateModeBtn with VoiceIdModeBtn checked maps to VoiceID. Each branch requires the
        /// mode to change, so re-checking the current mode returns without sending.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadioButton radBtn))
            {
                return;
            }
            if (!_OnChanging)
            {
                if (radBtn == OffModeBtn && ncVM.MicroPhoneMode != MicroPhoneMode.Environmental)
                {
                    ncVM.MicroPhoneMode = MicroPhoneMode.Environmental;
                }
                else if (radBtn == PrivateModeBtn && VoiceIdModeBtn.IsChecked != true && ncVM.MicroPhoneMode != MicroPhoneMode.Private)
                {
                    ncVM.MicroPhoneMode = MicroPhoneMode.Private;
                }
                else if (radBtn == PrivateModeBtn && VoiceIdModeBtn.IsChecked == true && ncVM.MicroPhoneMode != MicroPhoneMode.VoiceID)
                {
                    // Saved so that RecordVoice can restore this mode if the recording is
                    // cancelled.
                    ncVM.LastMicroPhoneMode = ncVM.MicroPhoneMode;
                    ncVM.MicroPhoneMode = MicroPhoneMode.VoiceID;
                }
                else if (radBtn == SharedModeBtn && SpacialModeBtn.IsChecked != true && ncVM.MicroPhoneMode != MicroPhoneMode.Shared)
                {
                    ncVM.MicroPhoneMode = MicroPhoneMode.Shared;
                }
                else if (radBtn == SharedModeBtn && SpacialModeBtn.IsChecked == true && ncVM.MicroPhoneMode != MicroPhoneMode.Spacial)
                {
                    ncVM.MicroPhoneMode = MicroPhoneMode.Spacial;
                }
                else
                {
                    return;
                }
                // A non-VoiceID mode, or VoiceID with status ON, is sent directly. VoiceID with
                // status OFF opens the recording flow instead. Any other status sends nothing,
                // although the view-model already holds VoiceID.
                if (ncVM.MicroPhoneMode != MicroPhoneMode.VoiceID || ncVM.VoiceIdStatus == NOISECANCELLING_RETURNSTATUS.ON)
                {
                    SendSetMicrophoneMode(ncVM.MicroPhoneMode);
                }
                else
                {
                    if (ncVM.VoiceIdStatus == NOISECANCELLING_RETURNSTATUS.OFF)
                    {
                        RecordVoice();
                    }
                }
            }
        }

        /// <summary>
        /// Clicking the Spacial sub-toggle checks SharedModeBtn, keeping the primary button in
        /// step. It then sends Shared or Spacial depending on the new toggle state, but only when
        /// the mode actually changes.
        /// </summary>
        private void SpacialModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_OnChanging)
            {
                if (SpacialModeBtn.IsChecked != true && ncVM.MicroPhoneMode != MicroPhoneMode.Shared)
                {
                    SharedModeBtn.IsChecked = true;
                    ncVM.MicroPhoneMode = MicroPhoneMode.Shared;
                }
                else if (SpacialModeBtn.IsChecked == true && ncVM.MicroPhoneMode != MicroPhoneMode.Spacial)
                {
                    SharedModeBtn.IsChecked = true;
                    ncVM.MicroPhoneMode = MicroPhoneMode.Spacial;
                }
                else
                {
                    return;
                }
                SendSetMicrophoneMode(ncVM.MicroPhoneMode);
            }
        }

        /// <summary>
        /// This is the Private counterpart of SpacialModeBtn_Click. Turning VoiceId on saves the
        /// previous mode and, as in RadioButton_Checked, records instead of sending when voice ID
        /// is OFF.
        /// </summary>
        private void VoiceIdMode_Click(object sender, RoutedEventArgs e)
        {
            if (!_OnChanging)
            {
                if (VoiceIdModeBtn.IsChecked != true && ncVM.MicroPhoneMode != MicroPhoneMode.Private)
                {
                    PrivateModeBtn.IsChecked = true;
                    ncVM.MicroPhoneMode = MicroPhoneMode.Private;
                }
                else if (VoiceIdModeBtn.IsChecked == true && ncVM.MicroPhoneMode != MicroPhoneMode.VoiceID)
                {
                    PrivateModeBtn.IsChecked = true;
                    ncVM.LastMicroPhoneMode = ncVM.MicroPhoneMode;
                    ncVM.MicroPhoneMode = MicroPhoneMode.VoiceID;
                }
                else
                {
                    return;
                }
                if (ncVM.MicroPhoneMode != MicroPhoneMode.VoiceID || ncVM.VoiceIdStatus == NOISECANCELLING_RETURNSTATUS.ON)
                {
                    SendSetMicrophoneMode(ncVM.MicroPhoneMode);
                }
                else
                {
                    if (ncVM.VoiceIdStatus == NOISECANCELLING_RETURNSTATUS.OFF)
                    {
                        RecordVoice();
                    }
                }
            }
        }

        private void RecordBtn_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled recording without enrolment goes back to the mode the user was in.
            ncVM.LastMicroPhoneMode = ncVM.MicroPhoneMode;
            RecordVoice();
        }

        /// <summary>
        /// Forwards a Set_VoiceId result to the open RecordWindow. It is set only while that window
        /// exists and is cleared once the dialog ends.
        /// </summary>
        private Action<bool> CaculateResultAction;
        /// <summary>
        /// Masks the home UI, stops polling so status replies cannot overwrite the UI
        /// mid-recording, and switches the backend to Environmental while recording. It then shows
        /// RecordWindow modally. On success the current mode is resent. On cancel, or if the window
        /// could not be created, the saved mode is restored in the backend, the view-model and the
        /// radios unless voice ID is ON, and status is re-queried. Polling restarts and the mask
        /// clears in every case. It returns whether the dialog returned true.
        /// </summary>
        private bool RecordVoice()
        {
            bool login_state = true;
            LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "true");
            StopListenerNCStatus();
            SendSetMicrophoneMode(MicroPhoneMode.Environmental);
            RecordWindow voiceWindow = null;
            try
            {
                // If permission is denied, a MessageWindow is shown and voiceWindow stays null, so
                // the flow continues along the cancel path below.
                if (GetMicrophonePermission(regConfigPath, regabilityProperty))
                {
                    voiceWindow = new RecordWindow(SendSetVoiceIdHandle, SendSetEnvironmentModeHandle, SendSetVoiceIdModeHandle, ncVM.Vendorid);
                    CaculateResultAction = voiceWindow?.CalculateFinished;
                    voiceWindow.Owner = Window.GetWindow(this);
                }
                else
                {
                    LogHelper.WriteLog("GetMicrophonePermission: false");
                    MessageWindow window = new MessageWindow(1)
                    {
                        Owner = Window.GetWindow(this),
                    };
                    window.ShowDialog();
                    LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"初始化录音窗口失败:\r\n{ex.ToString()}");
                MessageWindow window = new MessageWindow(1)
                {
                    Owner = Window.GetWindow(this),
                };
                window.ShowDialog();
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
            }

            if (voiceWindow != null && voiceWindow.ShowDialog() == true)
            {
                // When the window was opened from the Record button in another mode, that mode is
                // sent back to undo the Environmental switch above.
                if (ncVM.MicroPhoneMode == MicroPhoneMode.VoiceID)
                    SendSetMicrophoneMode(MicroPhoneMode.VoiceID);
                else
                    SendSetMicrophoneMode(ncVM.MicroPhoneMode);
            }
            else
            {
                login_state = false;
                if (ncVM.VoiceIdStatus != NOISECANCELLING_RETURNSTATUS.ON)
                {
                    SendRemoveVoiceId();
                    SendSetMicrophoneMode(ncVM.LastMicroPhoneMode);
                    ncVM.MicroPhoneMode = ncVM.LastMicroPhoneMode;
                    UpdateMicrophoneUI(ncVM.MicroPhoneMode);
                }
                else
                {
                    SendSetMicrophoneMode(ncVM.MicroPhoneMode);
                }
                LPCMsgHelper.Instance.SendMsgToModule(NCCmd.Get_NC_Status.ToString().ToLower(), _moduleId);
            }
            CaculateResultAction = null;
            voiceWindow?.Close();
            StartListenerNCStatus();
            LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
            return login_state;
        }


        private bool GetMicrophonePermission(string regPath, string keyProperty)
        {
            // The machine-wide consent value, where it is set, must contain "Allow"; a missing key
            // or value here is not a denial.
            using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(regPath, false))
            {
                try
                {
                    if (reg != null)
                    {
                        var value = reg.GetValue(keyProperty)?.ToString();
                        if (value != null && !value.Contains("Allow"))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog($"GetMicrophonePermission exception {ex.Message}");
                    return false;
                }
            }
            // The per-user value decides. Only a value containing "Allow" returns true; a missing
            // key, a missing value or a read error all end at return false.
            using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(regPath, false))
            {
                try
                {
                    if (reg != null)
                    {
                        var value = reg.GetValue(keyProperty)?.ToString();
                        if (value.Contains("Allow"))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog($"GetMicrophonePermission exception {ex.Message}");
                }
                return false;
            }
        }
        #endregion

        #region Speaker event handle
        /// <summary>
        /// SendSetSpeakerMode reads ncVM.SpeakerCancelling, so the value sent is whatever the
        /// view-model holds when the click arrives.
        /// </summary>
        private void SpeakerCbx_Click(object sender, RoutedEventArgs e)
        {
            if (!_OnChanging)
            {
                SendSetSpeakerMode();
            }
        }
        #endregion

        #region Dolby event handle
        /// <summary>
        /// Opens the default multimedia playback endpoint only as a probe; NAudio throws when there
        /// is none. The using declarations release both objects at the end of the try block. On
        /// failure DolbyOnOff is forced off and MessageWindow(2) is shown under the home mask.
        /// </summary>
        private void checkBoxDolby_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
                using MMDevice defaultMMD = devEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

                sendDolbyMode(true);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"扬声器不可用;{ex.Message}");
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "true");
                ncVM.DolbyOnOff = false;
                MessageWindow window = new MessageWindow(2)
                {
                    Owner = Window.GetWindow(this),
                };
                window.ShowDialog();
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
            }
        }

        /// <summary>
        /// Each profile RadioButton must carry an ActiveProfile in its Tag. The profile is sent
        /// through the SendSetMsgToModule path and the animation restarts.
        /// </summary>
        private void DolbyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ncVM.DolbyMode = (ActiveProfile)((RadioButton)sender).Tag;
            sendDolbyMode();
            dolbyStoryboardBegin(true);
        }

        /// <summary>
        /// Returns -1 when the key is missing or its token is not an integer. For example, "2" as a
        /// string or 2.0 as a float both give -1; callers treat -1 as "not present".
        /// </summary>
        private int json_int(JToken json, string key)
        {
            var jToken = json[key];
            if (jToken != null && jToken.Type == JTokenType.Integer)
            {
                return jToken.Value<int>();
            }
            return -1;
        }

        /// <summary>
        /// strMode feeds only the click event, and a profile missing from the switch leaves it
        /// empty. The payload carries (int)DolbyMode and encodes on as 2 and off as 1, matching how
        /// LoadDolbySetting reads 2. For example, on with profile p gives
        /// {"F4008":{"F4008":2,"dolby_mode":p}}.
        /// </summary>
        private void sendDolbyMode(bool Initialized = false)
        {
            string cmd = "set_dolby";
            string strMode = string.Empty;
            switch (ncVM.DolbyMode)
            {
                case ActiveProfile.Dynamic:
                    strMode = "6";
                    break;
                case ActiveProfile.Movie:
                    strMode = "7";
                    break;
                case ActiveProfile.Music:
                    strMode = "8";
                    break;
                case ActiveProfile.Games:
                    strMode = "9";
                    break;
                case ActiveProfile.Voip:
                    strMode = "10";
                    break;
            }
            string msgpro = string.Format("{{\"{0}\":{1},\"dolby_mode\":{2}}}", _strDolbyModuleId, ncVM.DolbyOnOff ? 2 : 1, (int)ncVM.DolbyMode);
            msgpro = "{\"" + _strDolbyModuleId + "\":" + msgpro + "}";
            // Initialized selects SendMsgToModule (used by the checkbox); otherwise
            // SendSetMsgToModule (used by profile changes).
            if (Initialized)
            {
                LPCMsgHelper.Instance.SendMsgToModule(cmd, msgpro, _dolbyModuleId);
            }
            else
            {
                LPCMsgHelper.Instance.SendSetMsgToModule(cmd, msgpro, _dolbyModuleId);
            }

            BDataMethod.clickEvent("NC1003", ((ncVM.DolbyOnOff) ? 1 : 0).ToString(), strMode);
            LogHelper.WriteLog("Dolby Send Cmd set_dolby " + msgpro);
        }


        /// <summary>
        /// true stops and then begins, so the animation replays from the start even if it is
        /// already running; false only stops it.
        /// </summary>
        private void dolbyStoryboardBegin(bool beginby)
        {
            if (beginby == true)
            {
                _dolbyStoryboard?.Stop();
                _dolbyStoryboard?.Begin();
            }
            else
            {
                _dolbyStoryboard?.Stop();
            }
        }

        /// <summary>
        /// If the control loads with DolbyItem already selected, the loading indicator keyed
        /// "F4008" is shown; SetPluginStatus closes it when a get_dolby reply arrives.
        /// </summary>
        private void tabcontrol_Loaded(object sender, RoutedEventArgs e)
        {
            var select_tabItem = (tabcontrol.SelectedItem as TabItem);
            if (select_tabItem?.Name == DolbyItem.Name)
            {
                LoadingTasks.Instance.UILoad(_strDolbyModuleId);
                dolbyStoryboardBegin(true);
            }
        }

        private void tabcontrol_Unloaded(object sender, RoutedEventArgs e)
        {
            var select_tabItem = (tabcontrol.SelectedItem as TabItem);
            if (select_tabItem?.Name == DolbyItem.Name)
            {
                dolbyStoryboardBegin(false);
            }
        }

        #endregion

        #region ShowTips

        /// <summary>
        /// Only a RadioButton sender opens the tip. It is checked and remembered so that close_tip
        /// can uncheck it later.
        /// </summary>
        private void TipsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if(sender == null)
            {
                return;
            }
            if (!(sender is RadioButton radBtn))
            {
                return;
            }
            radBtn.IsChecked = true;
            last_rad_btn = radBtn;
            showTips.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the tip panel only; last_rad_btn stays checked until close_tip runs.
        /// </summary>
        private void Border_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            showTips.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on tab changes and on Unloaded, hiding the panel and unchecking the remembered tip
        /// button.
        /// </summary>
        private void close_tip()
        {
            showTips.Visibility = Visibility.Hidden;
            if(last_rad_btn != null)
            {
                last_rad_btn.IsChecked = false;
            }
        }
        #endregion
    }
}
