/*
 * Holds the state behind a zero-touch presence settings page and keeps it in step with the
 * presence detection client. A single lazily created instance builds the client when the
 * SmartSenseHsaRpcClient namespace is loaded. It reads every setting through UpDateStatus, and
 * reads them again on each StatusUpdated event. Bound properties raise change notifications.
 * Commands from the page call private Set methods that read the current property values, push them
 * to the client, record a usage click event and, for the on/off switches, report state to a server
 * module. Distance and timeout properties push to the client from their own setters, so any
 * assignment to them reaches the client, including one made by UpDateStatus.
 */
using System;
using System.Linq;
using System.Reflection;
using SmartSenseHsaRpcClient;
using System.Windows.Input;
using PluginAPI;
using Microsoft.Win32;

namespace UIZeroTouch.ViewModels
{
    /// <summary>
    /// Zero-touch wake & lock data layer
    /// </summary>
    public class ZeroTouchViewModel : ViewModelBase
    {
        /// <summary>
        /// An instance of the current singleton class ZeroTouchViewModel
        /// </summary>

        static ZeroTouchViewModel _instance;
        /// <summary>
        /// Created on first read and then reused. If construction throws, _instance stays null, the
        /// message is logged, null is returned and the next read tries again. The constructor
        /// catches its own failures, so an instance whose client never started can still be
        /// returned.
        /// </summary>
        public static ZeroTouchViewModel Instance
        {
            get
            {
      
                //Singleton pattern
                if (_instance == null)
                {
                    try
                    {
                        _instance = new ZeroTouchViewModel();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(ex.Message);
                    }
                }

                return _instance;
            }
        }
     

        /// <summary>
        /// SDK pass HumanPresenceDetection
        /// </summary>
        HumanPresenceDetection hpd;

        /// <summary>
        /// Set HPD,False for HPD register HPD status change event,true for Set HPD to intercept events
        /// </summary>
        bool setHPD = false;

        /// <summary>
        /// HPD capability
        /// </summary>

        bool hpdCapability;
        /// <summary>
        /// Whether initialization is done; usage events are recorded only then
        /// </summary>
        public bool IsInit { get; set; }
        /// <summary>
        ///  Is supporting yoga scene settings
        /// </summary>
        bool isSupportYogaMode;


        /// <summary>
        /// yoga setting
        /// </summary>
        private bool yogaModeSetting;

        /// <summary>
        ///  normal scene
        /// </summary>
        private bool normalMode;

        /// <summary>
        ///  stand scene
        /// </summary>
        private bool standMode;

        /// <summary>
        ///  tent scene
        /// </summary>
        private bool tentMode;

        /// <summary>
        ///  flat scene
        /// </summary>
        private bool flatMode;

        /// <summary>
        /// Page-only flag with no client counterpart. Its setter records a usage event once IsInit
        /// is true.
        /// </summary>
        bool moreSetting;

        /// <summary>
        /// Mirrors the client's camera assist setting for leaving. It is read by
        /// SetUseFaceRecognition, which writes it to the client and to the registry.
        /// </summary>
        bool useFaceRecognition;

        /// <summary>
        /// Whether to support far-away locking distance settings
        /// </summary>
        bool isSupportPresenceLeaveDistance;

        /// <summary>
        /// FaceIdRegistered
        /// </summary>
        bool faceIdRegistered;

        /// <summary>
        /// Mirrors the client's video auto pause and resume switch. Its state is also sent in the
        /// second server report.
        /// </summary>
        bool videoAutoPauseResumeEnabled;
        /// <summary>
        /// Whether to open approaching wake-up.
        /// </summary>
        bool approachEnabled = true;

        /// <summary>
        /// Whether to open away from the lock screen
        /// </summary>
        bool presenceLeaveEnabled = true;

        /// <summary>
        /// approach Automatic adjust distance
        /// </summary>
        bool approachAutomatic = true;

        /// <summary>
        /// Distance for approaching wake-up
        /// </summary>
        int approachDistance = 1;
        
        /// <summary>
        /// presenceLeave SetPresenceLeaveAutomatic
        /// </summary>
        bool presenceLeaveAutomatic = true;

        /// <summary>
        /// presenceLeave far-away locking distance settings
        /// </summary>
        int presenceLeaveDistance = 1;

        /// <summary>
        /// presenceLeave far-away locking time setting
        /// </summary>
        int presenceLeaveTimeout = 1;

        /// <summary>
        /// Both current-user subkeys receive the same AgreeUseCamera value whenever
        /// SetUseFaceRecognition runs.
        /// </summary>
        private string szUserCameraPath2 = @"SOFTWARE\Evritra\SmartEngine\Configs";
        private string szUserCameraPath3 = @"SOFTWARE\Evritra\PcManager\Configs";
        private string szUserCameraName2 = "AgreeUseCamera";
        /// <summary>
        /// private constructor
        /// </summary>
        private ZeroTouchViewModel()
        {
        
            // Any failure here is logged and swallowed, so the constructor does not throw and the
            // instance keeps its field initializers. That includes the namespace scan, client
            // construction or the first read.
            try
            {
                //If Namespace.HumanPresenceDetection is null, indicating that the old driver is not compatible.
                if (GetNamespace())
                {

                    // Built only when the namespace scan succeeds. Otherwise hpd stays null, and
                    // the Set methods that call through ?. change only the local value.
                    hpd = new HumanPresenceDetection();
                    LogHelper.WriteLog($"Capability = {hpd.Capability}");
                    // Any nonzero capability value counts as support. GetAbility returns this
                    // flag.
                    HpdCapability = (uint)hpd.Capability  != 0 ;
                    // Removing the handler before adding it keeps exactly one StatusUpdated
                    // subscription on this client.
                    hpd.StatusUpdated -= Hpd_StatusUpdated;
                    hpd.StatusUpdated += Hpd_StatusUpdated;
                    // This first read runs while IsInit is still false. The distance and timeout
                    // setters therefore push to the client but record no usage events.
                    var allSetting = hpd.GetAllSetting();
                    UpDateStatus(allSetting);
                }
                else
                {
                    LogHelper.WriteLog($"no HumanPresenceDetection namespace, lack dll");
                }
            }
            catch(Exception e)
            {
                LogHelper.WriteLog($"init smart hpd error;{e.Message}");
            }
        }

       

        /// <summary>
        /// HPD Trigger notification,only status update
        /// </summary>
        private void Hpd_StatusUpdated()
        {
            // While setHPD is true the notification is only logged. Otherwise every setting is
            // fetched again and applied, and only the fields the client reports are changed.
            if (setHPD)
            {              
                LogHelper.WriteLog("Set hpd Trigger notification event, no start");
            }
            else
            {
                LogHelper.WriteLog("ZeroTouch receive status update event");
                if (hpd != null)
                {

                    var allSetting = hpd.GetAllSetting();
                    UpDateStatus(allSetting);
                }
            }
        }
        
        /// <summary>
        /// Get Namespace
        /// </summary>
        /// <returns></returns>
        private bool GetNamespace()
        {
            var namespaceName = "SmartSenseHsaRpcClient";
            // Scans the types of every assembly already loaded into the app domain and returns
            // true if any type has exactly this namespace. Assemblies that are not loaded yet are
            // not seen. If GetTypes throws on a type that fails to load, that exception reaches
            // the constructor's catch.
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type })
           .Where(b => b.type.Namespace == namespaceName)
           .Select(b => b.type)
           .Any();

        }


        /// <summary>
        /// Init zero-touch property
        /// </summary>
        /// <param name="setting">HPD setting modole</param>
        private void UpDateStatus(HumanPresenceDetection.HumanPresenceDetectionSetting setting)
        {
            try
            {
                
                // Each block applies a field only when the client reports it. A null field leaves
                // the property at its current value, which at startup is the field initializer,
                // true for both enable flags.
                if (setting.ApproachEnabled.HasValue == true)
                {
                    ApproachEnabled = (bool)setting.ApproachEnabled;
                    LogHelper.WriteLog($"Login = {setting.ApproachEnabled};");
                }

                if (setting.PresenceLeaveEnabled.HasValue == true)
                {
                    PresenceLeaveEnabled = (bool)setting.PresenceLeaveEnabled;
                    LogHelper.WriteLog($"LoginOut = {setting.PresenceLeaveEnabled}");
                }

       
                // Leave-distance support follows the sensor type. A reported Vc turns it on, and
                // any other reported type turns it off.
                if (setting.SensorType.HasValue == true)
                {
                    IsSupportPresenceLeaveDistance = ((HumanPresenceDetection.SensorType)setting.SensorType) == HumanPresenceDetection.SensorType.Vc ? true : false;
                    LogHelper.WriteLog($"SensorType = {setting.SensorType}; SupportLoginout = {IsSupportPresenceLeaveDistance}");
                }

                if (setting.ApproachDistanceAutoAdjust.HasValue == true)
                {
                    ApproachAutomatic = (bool)setting.ApproachDistanceAutoAdjust;
                    LogHelper.WriteLog($"login -> 自动 = {ApproachAutomatic}; 手动 = {!ApproachAutomatic}");
                }

                if (setting.PresenceLeaveDistanceAutoAdjust.HasValue == true)
                {
                    PresenceLeaveAutomatic = (bool)setting.PresenceLeaveDistanceAutoAdjust;
                    LogHelper.WriteLog($"loginout -> 自动 = {PresenceLeaveAutomatic}; 手动 = {!PresenceLeaveAutomatic}");
                }


                // The camera assist value feeds UseFaceRecognition only. The registry copies are
                // written when the command runs, not here.
                if (setting.PresenceLeaveCameraAssist.HasValue == true)
                {
                    UseFaceRecognition = (bool)setting.PresenceLeaveCameraAssist;
                    LogHelper.WriteLog($"PresenceLeaveCameraAssist = {setting.PresenceLeaveCameraAssist}");
                }

                if (setting.VideoAutoPauseResumeEnabled.HasValue == true)
                {
                    VideoAutoPauseResumeEnabled = (bool)setting.VideoAutoPauseResumeEnabled;
                }

                if (setting.FaceIdRegistered.HasValue == true)
                {
                    FaceIdRegistered = (bool)setting.FaceIdRegistered;
                    LogHelper.WriteLog($"FaceIdRegistered = {FaceIdRegistered}");
                }

                //Setting the Yoga scene
                if (setting.EnabledYogaMode.HasValue == true)
                {
                    // A reported value alone marks yoga support. Each scene flag is then the test
                    // of its own bit, so a value holding Normal and Tent sets NormalMode and
                    // TentMode true and the other two false. When no value is reported, support
                    // and the scene flags keep what they had.
                    IsSupportYogaMode = true;
                    HumanPresenceDetection.YogaModeType value = (HumanPresenceDetection.YogaModeType)setting.EnabledYogaMode;
                    LogHelper.WriteLog($"has yoga mode mode = {(int)value}");
                    NormalMode = ((value & HumanPresenceDetection.YogaModeType.Normal) == HumanPresenceDetection.YogaModeType.Normal);
                    StandMode = ((value & HumanPresenceDetection.YogaModeType.Stand) == HumanPresenceDetection.YogaModeType.Stand);
                    TentMode = ((value & HumanPresenceDetection.YogaModeType.Tent) == HumanPresenceDetection.YogaModeType.Tent);
                    FlatMode = ((value & HumanPresenceDetection.YogaModeType.Flat) == HumanPresenceDetection.YogaModeType.Flat);
                    LogHelper.WriteLog($"YogaMode = {setting.EnabledYogaMode}");
                }
                else
                {//no yoga mode config

                    LogHelper.WriteLog($"------- no yoga mode -------");
                }


                // The three setters below push through their Update methods, so each reported
                // value is sent straight back to hpd. Those Update methods catch their own errors.
                try
                {
                    if (setting.PresenceLeaveWaitTime.HasValue == true)
                    {
                        // The wait time is mapped through GetTimeOutValue here. The
                        // PresenceLeaveTimeout setter then maps the stored number again in
                        // UpdateLeaveTimeout before sending it.
                        var waitTime = (int)setting.PresenceLeaveWaitTime;
                        var timeout = GetTimeOutValue(waitTime);
                        LogHelper.WriteLog($"update PresenceLeaveTimeout = {PresenceLeaveTimeout}; new = {timeout}");
                        PresenceLeaveTimeout = timeout;
                    }

                    if (setting.ApproachDistance.HasValue == true)
                    {
                        // The assignment goes through the ApproachDistance setter, which both
                        // stores the value and calls the client.
                        var approachDistance = (int)setting.ApproachDistance;
                        LogHelper.WriteLog($"update ApproachDistance = {ApproachDistance}; new = {approachDistance}");
                        ApproachDistance = approachDistance;
                    }

                    if (setting.PresenceLeaveDistance.HasValue == true)
                    {
                        var leaveDistance = (int)setting.PresenceLeaveDistance;
                        LogHelper.WriteLog($"update PresenceLeaveTimeout = {PresenceLeaveDistance}; new = {leaveDistance}");
                        PresenceLeaveDistance = leaveDistance;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("UpDateStatus (ApproachDistance & PresenceLeaveDistance) ERROR -> " + ex.Message);
                }
               
            }
            catch (Exception ex)
            {
                // An error above stops the remaining fields of this pass. Values already applied
                // stay applied.
                LogHelper.WriteLog("UpDateStatus ERROR -> " + ex.Message);
            }
        }

        //Approach and leave status is reported to the server
        private void updateZeroTouchServerReq()
        {
            // Sends two messages to the ability_server_rep module: first the approach and leave
            // switches, then video pause. For example, approach on and leave off produce items
            // F40011 = 2 and F40012 = 1. Errors are logged, not thrown, so a failed report does
            // not affect the client call made before it.
            try
            {
                // If the Approach status is not open, the value is the default 1
                // if opened, the value is set to 2
                string approach = ApproachEnabled ? "2" : "1";

                // If Leave status is not opened, the value is the default 1
                // if opened, the value is set to 2
                string leave = PresenceLeaveEnabled ? "2" : "1";

                LogHelper.WriteLog("ApproachEnabled status = " + approach + ", PresenceLeaveEnabled status = " + leave);

                // Splicing data
                string strMsg = "[{\"ability\":1,\"id\":\"F4001\",\"items\":{\"F40011\":" + approach + ",\"F40012\":" + leave + "},\"plugin\":\"ZeroTouch\"}]";
                LogHelper.WriteLog("report msg = " + strMsg);

                // Pass to server
                LPCMsgHelper.Instance.SendMsgToModule("ability_server_rep", strMsg);


                // The video pause report is sent on every call, including calls caused by the
                // approach or leave switches.
                string videoState = VideoAutoPauseResumeEnabled ? "2" : "1";
                LogHelper.WriteLog("videoPause status = " + videoState);
                string strMsg2 = "[{\"ability\":1,\"id\":\"F4009\",\"items\":{\"F4009\":" + videoState + "},\"plugin\":\"VideoPause\"}]";
                LogHelper.WriteLog("report msg = " + strMsg2);

                // Pass to server
                LPCMsgHelper.Instance.SendMsgToModule("ability_server_rep", strMsg2);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// Set Login Enable
        /// </summary>
        private void SetApproachEnable()
        {
            // Reads ApproachEnabled as it stands when the command runs, so the binding must
            // already hold the new state. The order is client, usage event, log, then server
            // report. Nothing in this method catches, so a throw from the client skips the rest.
            hpd?.SetApproachEnabled(ApproachEnabled);
            BDataMethod.clickEvent("SA1001", "21", ApproachEnabled ? "1" : "0");
            LogHelper.WriteLog($"SetApproachEnable Login Value = {ApproachEnabled}");

            // Synchronous UDA & approaching and away from the status of the lock screen
            LogHelper.WriteLog("----synchronization zero touch settings");
            updateZeroTouchServerReq();
            LogHelper.WriteLog("end synchronization zero touch settings");
        }

        /// <summary>
        /// Set Lock Enable
        /// </summary>
        private void SetPresenceLeaveEnabled()
        {
            // Same sequence as SetApproachEnable, with the leave switch and its own event code.
            hpd?.SetPresenceLeaveEnabled(PresenceLeaveEnabled);
            BDataMethod.clickEvent("SA1001", "23", PresenceLeaveEnabled ? "1" : "0");
            LogHelper.WriteLog($"SetPresenceLeaveEnabled Lock Value = {PresenceLeaveEnabled}");
  
            // Synchronous UDA & approaching and away from the status of the lock screen
            LogHelper.WriteLog("----synchronization zero touch settings");
            updateZeroTouchServerReq();
            LogHelper.WriteLog("end synchronization zero touch settings");
        }

 /// <summary>
 /// Opens the subkey under the current user for writing and does not create it. A missing key, a
 /// null name or a null value returns false. The string is written with the given kind, so for
 /// DWord it must convert to a number. A conversion or access error is logged and also returns
 /// false. The using block disposes the key on every path.
 /// </summary>
 public bool SetCurrentUserRegValue(string regPath, string keyProperty, string keyValue, Microsoft.Win32.RegistryValueKind kind = Microsoft.Win32.RegistryValueKind.DWord)
        {
            bool retVal = false;
            using (Microsoft.Win32.RegistryKey rkLocalMachine = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regPath, true))
            {
                try
                {
                    if (rkLocalMachine != null && keyProperty != null && keyValue != null)
                    {
                        LogHelper.WriteLog("tqw to SetCurrentUserRegValue path = " + regPath + ", name = " + keyProperty + ",value = " + keyValue);
                        rkLocalMachine.SetValue(keyProperty, keyValue, kind);
                        retVal = true;
                    }
                    else
                    {
                        LogHelper.WriteLog("tqw SetCurrentUserRegValue ->RegKey is null");
                        retVal = false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("tqw SetCurrentUserRegValue Error:regPath=" + regPath + ",keyProperty=" + keyProperty + ",keyValue=" + keyValue + "," + ex.Message);
                    retVal = false;
                }
            }
            return retVal;
        }




        /// <summary>
        /// Setting yoga Mode
        /// </summary>
        /// <param name="inType">object，the scene type.</param>
        private void SetYogaMode(object inType)
        {
            // A null parameter becomes the empty string. Like any unknown name, it falls to the
            // normal case and records the normal-scene event.
            var type = inType?.ToString() ?? "";
            switch (type.ToString())
            {

                case "stand":
                    BDataMethod.clickEvent("SA1001", "11", StandMode ? "1" : "0");
                    break;

                case "tent":
                    BDataMethod.clickEvent("SA1001", "12", TentMode ? "1" : "0");
                    break;
                case "flat":
                    BDataMethod.clickEvent("SA1001", "13", FlatMode ? "1" : "0");
                    break;
                case "normal":
                default:
                    BDataMethod.clickEvent("SA1001", "10", NormalMode ? "1" : "0");
                    break;
            }

            // The client receives the combined mask of all four scenes, not just the toggled one.
            // For example, StandMode and FlatMode true alone give Stand | Flat, and all four false
            // send 0.
            var value = 0;
            if(NormalMode)
            {
                value |= (int)HumanPresenceDetection.YogaModeType.Normal;
            }

            if (StandMode)
            {
                value |= (int)HumanPresenceDetection.YogaModeType.Stand;
            }

            if (TentMode)
            {
                value |= (int)HumanPresenceDetection.YogaModeType.Tent;
            }

            if (FlatMode)
            {
                value |= (int)HumanPresenceDetection.YogaModeType.Flat;
            }

            LogHelper.WriteLog($" Enable Yoga Mode = {value}");
            hpd?.SetEnabledYogaMode((HumanPresenceDetection.YogaModeType)value);
        }

        /// <summary>
        /// Set Approach Automatic
        /// </summary>
        private void SetApproachAutomatic()
        {
            // Reads ApproachAutomatic as it stands when the command runs. Unlike the enable
            // switches, no server report follows.
            hpd?.SetApproachDistanceAutoAdjust(ApproachAutomatic);
            BDataMethod.clickEvent("SA1001", "31", ApproachAutomatic ? "1" : "0");
            LogHelper.WriteLog($"SetApproachAutomatic = true");
        }
        /// <summary>
        /// Set Presence Leave Automatic
        /// </summary>
        private void SetPresenceLeaveAutomatic()
        {
            // Same pattern for the leave side. No server report is sent either.
            hpd?.SetPresenceLeaveDistanceAutoAdjust(PresenceLeaveAutomatic);
            BDataMethod.clickEvent("SA1001", "41", PresenceLeaveAutomatic ? "1" : "0");
            LogHelper.WriteLog($"SetPresenceLeaveAutomatic = {PresenceLeaveAutomatic}");
        }

        private void SetUseFaceRecognition()
        {
            // Sends the camera assist switch to the client, then writes "1" or "0" under the same
            // value name in both registry subkeys. A missing subkey only makes that write return
            // false. A throw from the client call is logged and skips the registry writes.
            try
            {
                hpd?.SetPresenceLeaveCameraAssist(UseFaceRecognition);
                BDataMethod.clickEvent("SA1001", "43", UseFaceRecognition ? "1" : "0");

                SetCurrentUserRegValue(szUserCameraPath2, szUserCameraName2, UseFaceRecognition ? "1" : "0", RegistryValueKind.DWord);
                SetCurrentUserRegValue(szUserCameraPath3, szUserCameraName2, UseFaceRecognition ? "1" : "0", RegistryValueKind.DWord);

                LogHelper.WriteLog($"SetUseFaceRecognition = {UseFaceRecognition}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Setting VideoAutoPauseResumeEnabled
        /// </summary>
        private void SetVideoAutoPauseResumeEnabled()
        {
            try
            {
                // A failed client call, including one made while hpd is null, is logged by the
                // catch and skips the usage event and the server report.
                hpd.SetVideoAutoPauseResume(VideoAutoPauseResumeEnabled);
                BDataMethod.clickEvent("SA1001", "24", VideoAutoPauseResumeEnabled ? "1" : "0");

                // Synchronous UDA
                updateZeroTouchServerReq();
                LogHelper.WriteLog($"SetVideoAutoPauseResumeEnabled = {VideoAutoPauseResumeEnabled}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

      
        
        /// <summary>
        /// Whether the machine supports the zero-touch feature
        /// </summary>
        /// <returns>ture,contain zero-touch feature</returns>
        public bool GetAbility()
        {
           // True only when the constructor read a nonzero capability. It stays false when the
           // namespace is missing or construction failed.
           return this.HpdCapability;
        }



        /// <summary>
        /// HPD capability
        /// </summary>
        public bool HpdCapability
        {
            get
            {
                return hpdCapability;
            }
            // Like every property setter in this class, this one raises the change notification
            // even when the value is unchanged.
            set
            {
                hpdCapability = value;
                RaisePropertyChanged(() => HpdCapability);
            }
        }
        /// <summary>
        /// Is supporting yoga scene settings
        /// </summary>
        public bool IsSupportYogaMode
        {
            get
            {
                return isSupportYogaMode;
            }
            set
            {
                isSupportYogaMode = value;
                RaisePropertyChanged(() => IsSupportYogaMode);
            }
        }

        public bool YogaModeSetting
        {
            get
            {
                return yogaModeSetting;
            }
            set
            {
                yogaModeSetting = value;
                RaisePropertyChanged(() => YogaModeSetting);
            }
        }

        /// <summary>
        ///  normal scene
        /// </summary>
        public bool NormalMode
        {
            get
            {
                return normalMode;
            }
            set
            {
                normalMode = value;
                RaisePropertyChanged(() => NormalMode);
            }
        }

        /// <summary>
        ///  stand scene
        /// </summary>
        public bool StandMode
        {
            get
            {
                return standMode;
            }
            set
            {
                standMode = value;
                RaisePropertyChanged(() => StandMode);
            }
        }

        /// <summary>
        ///  tent scene
        /// </summary>
        public bool TentMode
        {
            get
            {
                return tentMode;
            }
            set
            {
                tentMode = value;
                RaisePropertyChanged(() => TentMode);
            }
        }

        /// <summary>
        ///  flat scene
        /// </summary>
        public bool FlatMode
        {
            get
            {
                return flatMode;
            }
            set
            {
                flatMode = value;
                RaisePropertyChanged(() => FlatMode);
            }
        }


        public bool MoreSetting
        {
            get
            {
                return moreSetting;
            }
            set
            {
                // The usage event is recorded before the value is stored, and only after IsInit
                // becomes true.
                if (IsInit)
                {
                    // 确定是否是初始化时主动更新UI
                    BDataMethod.clickEvent("SA1001", "22", value  ? "1" : "0");
                }
                
                moreSetting = value;
                RaisePropertyChanged(() => MoreSetting);
               
            }
        }

        /// <summary>
        /// Whether to open approaching wake-up.
        /// </summary>
        public bool ApproachEnabled
        {
            get
            {
                return approachEnabled;
            }
            // Stores and notifies only. The client is updated when ApproachEnabledCommand runs
            // SetApproachEnable.
            set
            {
                approachEnabled = value;
                RaisePropertyChanged(() => ApproachEnabled);
            }
        }

        /// <summary>
        /// Whether to open away from the lock screen
        /// </summary>
        public bool PresenceLeaveEnabled
        {
            get
            {
                return presenceLeaveEnabled;
            }
            set
            {
                presenceLeaveEnabled = value;
                RaisePropertyChanged(() => PresenceLeaveEnabled);
            }
        }

        /// <summary>
        /// Automatic adjustment of the distance from approaching wake-up settings,Settings range: True: automatic False: Manual default: Automatic
        /// </summary>
        public bool ApproachAutomatic
        {
            get
            {
                return approachAutomatic;
            }
            set
            {

                approachAutomatic = value;
                RaisePropertyChanged(() => ApproachAutomatic);
            }
        }

        /// <summary>
        /// Distance for approaching wake-up
        /// </summary>
        public int ApproachDistance
        {
            get
            {
                return approachDistance;
            }
            set
            {
                // Unlike the enable switches, assigning this property sends the value to the
                // client immediately. Bindings and UpDateStatus both reach UpdateApproachDistance
                // before the notification is raised.
                approachDistance = value;
                UpdateApproachDistance(approachDistance);
                RaisePropertyChanged(() => ApproachDistance);
            }
        }

        private void UpdateApproachDistance(int value)
        {
            try
            {
                // The int is cast directly to ApproachDistanceType. The usage event is recorded
                // only after IsInit is true, so values applied during construction record none.
                hpd?.SetApproachDistance((HumanPresenceDetection.ApproachDistanceType)value);
                if (IsInit)
                {
                    BDataMethod.clickEvent("SA1001", "32", value.ToString() ?? "");
                }
                LogHelper.WriteLog($"SetApproachDistance = {value};");
            }
            catch (Exception ex)
            {
                // A failure is only logged. The stored distance keeps the new value even though
                // the client may not have it.
                LogHelper.WriteLog("UpdateApproachDistance ERROR " + ex.Message);
            }
        }


        /// <summary>
        /// presenceLeave SetPresenceLeaveAutomatic
        /// </summary>
        public bool PresenceLeaveAutomatic
        {
            get
            {
                return presenceLeaveAutomatic;
            }
            set
            {

                // Stores and notifies only. PresenceLeaveAutomaticChangeCommand sends it to the
                // client.
                presenceLeaveAutomatic = value;
                RaisePropertyChanged(() => PresenceLeaveAutomatic);
            }
        }

        /// <summary>
        /// presenceLeave far-away locking distance settings
        /// </summary>
        public int PresenceLeaveDistance
        {
            get
            {
                return presenceLeaveDistance;
            }
            set
            {
                // Like ApproachDistance, any assignment goes to the client through
                // UpdateLeaveDistance before the notification.
                presenceLeaveDistance = value;
                UpdateLeaveDistance(presenceLeaveDistance);
                RaisePropertyChanged(() => PresenceLeaveDistance);
            }
        }


        private void UpdateLeaveDistance(int value)
        {
            try
            {
                // The int is cast directly to PresenceLeaveDistanceType. The usage event is gated
                // on IsInit as it is for the approach distance.
                hpd?.SetPresenceLeaveDistance((HumanPresenceDetection.PresenceLeaveDistanceType)value);
                if (IsInit)
                {
                    BDataMethod.clickEvent("SA1001", "42", value.ToString() ?? "");
                }
                LogHelper.WriteLog($"SetPresenceLeaveDistance = {value}");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("UpdateLeaveDistance ERROR " + ex.Message);
            }
        }

        /// <summary>
        /// presenceLeave far-away locking time setting
        /// </summary>
        public int PresenceLeaveTimeout
        {
            get
            {
                return presenceLeaveTimeout;
            }
            set
            {
                // Stores the raw number and sends its mapped type to the client. The getter
                // returns the stored number, not the mapped type.
                presenceLeaveTimeout = value;
                UpdateLeaveTimeout(value);
                RaisePropertyChanged(() => PresenceLeaveTimeout);
            }
        }

        /// <summary>
        /// Converts a wait time value -> PresenceLeaveWaitTimeType
        /// </summary>
        private int GetTimeOutValue(int value)
        {
            // 0 maps to Short, 2 maps to Long, and 1 or any other number, such as 5 or -1, maps to
            // Medium. The result is the enum member's int value.
            switch (value)
            {
                case 0:
                    return (int)HumanPresenceDetection.PresenceLeaveWaitTimeType.Short;
                case 2:
                    return (int)HumanPresenceDetection.PresenceLeaveWaitTimeType.Long;
                case 1:
                default:
                    return (int)HumanPresenceDetection.PresenceLeaveWaitTimeType.Medium;
            }
        }

        /// <summary>
        /// presenceLeave far-away locking time setting
        /// </summary>
        private void UpdateLeaveTimeout(int value)
        {
            try
            {
                // The usage event records the unconverted value, while the client receives the
                // mapped type.
                int type = GetTimeOutValue(value);
                hpd?.SetPresenceLeaveWaitTime((HumanPresenceDetection.PresenceLeaveWaitTimeType)type);
                LogHelper.WriteLog($"SetPresenceLeaveDistance = {value}; convert = {type}");
                if (IsInit)
                {
                    BDataMethod.clickEvent("SA1001", "44", value.ToString() ?? "");
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog("UpdateLeaveTimeout ERROR " + ex.Message);
            }
        }

        /// <summary>
        /// Whether to support face recognition enhanced settings
        /// </summary>
        public bool UseFaceRecognition
        {
            get
            {
                return useFaceRecognition;
            }
            set
            {
                // Storing this value does not reach the client or the registry.
                // SetUseFaceRecognition does that when its command runs.
                useFaceRecognition = value;
                RaisePropertyChanged(() => UseFaceRecognition);
            }
        }

        /// <summary>
        /// Whether to support far-away locking distance settings
        /// </summary>
        public bool IsSupportPresenceLeaveDistance
        {
            get
            {
                return isSupportPresenceLeaveDistance;
            }
            set
            {
                // Set only from the reported sensor type in UpDateStatus.
                isSupportPresenceLeaveDistance = value;
                RaisePropertyChanged(() => IsSupportPresenceLeaveDistance);
            }
        }

        /// <summary>
        /// FaceIdRegistered
        /// </summary>
        public bool FaceIdRegistered
        {
            get
            {
                return faceIdRegistered;
            }
            set
            {
                faceIdRegistered = value;
                RaisePropertyChanged(() => FaceIdRegistered);
            }
        }

        /// <summary>
        /// VideoAutoPauseResumeEnabled
        /// </summary>
        public bool VideoAutoPauseResumeEnabled
        {
            get
            {
                return videoAutoPauseResumeEnabled;
            }
            set
            {
                // Stores and notifies only. VideoAutoPauseResumeEnabledCommand sends the value to
                // the client and the server.
                videoAutoPauseResumeEnabled = value;
                RaisePropertyChanged(() => VideoAutoPauseResumeEnabled);
            }
        }

        
        #region Command func

        /// <summary>
        ///  Approach Enabled
        /// </summary>
        public ICommand ApproachEnabledCommand
        {
            get
            {
                // Each read builds a new CommandBase. The action reads the bound property's
                // current value, so the property must already hold the new state when the command
                // executes.
                return new CommandBase(() => SetApproachEnable());
            }
        }

        /// <summary>
        /// PresenceLeave Enabled
        /// </summary>
        public ICommand PresenceLeaveEnabledCommand
        {
            get
            {
                return new CommandBase(() => SetPresenceLeaveEnabled());
            }
        }

        /// <summary>
        /// Yoga Mode
        /// </summary>
        public ICommand YogaModeChangeCommand
        {
            get
            {
                // The command parameter is passed through as the scene name that SetYogaMode
                // switches on.
                return new CommandBase((type) => SetYogaMode(type));
            }
        }

        /// <summary>
        /// Approach Automatic
        /// </summary>
        public ICommand ApproachAutomaticChangeCommand
        {
            get
            {
                return new CommandBase(() => SetApproachAutomatic());
            }
        }

        /// <summary>
        /// Presence Leave Automatic
        /// </summary>
        public ICommand PresenceLeaveAutomaticChangeCommand
        {
            get
            {
                return new CommandBase(() => SetPresenceLeaveAutomatic());
            }
        }

        /// <summary>
        /// Presence Leave UserCamApprove
        /// </summary>
        public ICommand UseFaceRecognitionChangeCommand
        {
            get
            {
                // Runs the client update and both registry writes for the camera assist switch.
                return new CommandBase(() => SetUseFaceRecognition());
            }
        }

        /// <summary>
        /// VideoAutoPauseResumeEnabled Setting
        /// </summary>
        public ICommand VideoAutoPauseResumeEnabledCommand
        {
            get
            {
                return new CommandBase(() => SetVideoAutoPauseResumeEnabled());
            }
        }


        #endregion
       
    }

}
