/*
 * Pauses and resumes desktop video players when presence detection reports that the user has left
 * or come back. Init loads a fixed list of supported players from an embedded JSON string. Each
 * pass matches running processes to those entries, reads each player's playback state through
 * VideoStateManager, and then either launches a command line or focuses the player window and
 * posts a hotkey. GlobalVar.HPDServiceStatus is set by the public entry points and read again deep
 * inside the handlers, so it must be set before a pass starts. The time of the last pause is kept
 * as JSON in the registry, and on return it decides whether the toggle is sent without checking
 * playback state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Evritra.SmartSenseHsaRpcClient.XModule.Model;
using PelviDex.Models;
using PelviDex.Utils;
using PluginAPI;
using PelviDex.SmartVideoPause;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using System.Runtime.CompilerServices;
using System.Timers;
using Newtonsoft.Json;
using static PelviDex.GlobalVar;

namespace PelviDex.SmartVideoPause
{
    /// <summary>
    /// Holds one list of player descriptions and updates the Process and WinProcess fields of those
    /// same objects on every pass, so the objects keep values from earlier passes.
    /// </summary>
    public class SmartVideoPauseService
    {
        /// <summary>
        /// Set by Init. It is null when the embedded configuration fails to parse, and then every
        /// pass finds no players.
        /// </summary>
        private List<VideoClient> _videoClientList;

        /// <summary>
        /// A span in milliseconds, compared against the millisecond difference from TimeDiff in
        /// PresentDetectedHandler.
        /// </summary>
        private static readonly int IGNORE_DELAY_TIMER = 40000;

        private bool _isExistVideoConfig;

        public List<VideoClient> VideoClientList => _videoClientList;

        public bool IsExistVideoConfig
        {
            get
            {
                if (!_isExistVideoConfig)
                {
                    try
                    {
                        _isExistVideoConfig = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                return _isExistVideoConfig;
            }
        }

        /// <summary>
        /// Replaces any earlier list and logs its count, or logs that it is null.
        /// </summary>
        public void Init()
        {
            _videoClientList = GetSupportedVideoClinetFromConfig();
            LogHelper.WriteLog((_videoClientList == null) ? "_videoClientList is null" : ("_videoClientList.Count" + _videoClientList.Count));
        }

        public SmartVideoPauseService()
        {
            Init();
        }

        /// <summary>
        /// Returns true only when at least one player matched and every matched entry reported
        /// success.
        /// </summary>
        public bool SetAllMatchedVideoPause()
        {
            HPDServiceStatus = HPDServiceStatusType.LeaveDetect;
            return SetAllMatchedVideoState();
        }

        /// <summary>
        /// Marks the user as present, then asks each matched player to resume through the Active
        /// target state.
        /// </summary>
        public bool SetAllMatchedVideoPlay()
        {
            HPDServiceStatus = HPDServiceStatusType.PresentDetect;
            return SetAllMatchedVideoState(VideoStateType.Active);
        }

        /// <summary>
        /// Returns null when no configured process is running; otherwise it returns a list that may
        /// be empty. Each configured entry whose name matches a running process gets that process
        /// stored on it.
        /// </summary>
        public List<VideoClient> GetMatchedBackgroundVideoProcessList()
        {
            List<VideoClient> videoClientList = new List<VideoClient>();
            List<Process> matchedProcessList = GetMatchedProcessList();
            if (matchedProcessList == null || matchedProcessList.Count == 0)
            {
                LogHelper.WriteLog("HPD GetMatchedProcessList; 不存在目标播放器进程");
                return null;
            }
            try
            {
                foreach (Process item in matchedProcessList)
                {
                    string videoname = item.ProcessName.ToUpper();
                    // Both names are upper-cased, so the match ignores case. Two configured
                    // entries can share one process name, so a single process can yield more than
                    // one entry.
                    VideoClient[] array = VideoClientList.Where((VideoClient x) => x.ProcessName.ToUpper().Equals(videoname)).ToArray();
                    if (array == null)
                    {
                        continue;
                    }
                    foreach (VideoClient videoClient in array)
                    {
                        // Writes into the shared entry held by _videoClientList, so Process stays
                        // set after the pass ends.
                        videoClient.Process = item;
                        LogHelper.WriteLog("HPD video GetVideoStateByPid Process=" + videoClient.ProcessName + ";WinProcess=" + videoClient.WindowProcessName);
                        videoClientList.Add(videoClient);
                    }
                }
            }
            catch (Exception)
            {
            }
            // An exception thrown while iterating is swallowed, and only the entries collected up
            // to that point are returned.
            return videoClientList;
        }

        /// <summary>
        /// Builds a new VideoStateManager on each call and reads the audio-session state of the
        /// given process. Any exception gives UnKnown, which GetMatchedProcessList treats as "not a
        /// usable player window".
        /// </summary>
        public VideoStateType GetVideoStateByPid(int pId)
        {
            VideoStateType videoStateType = VideoStateType.UnKnown;
            try
            {
                VideoStateManager videoStateManager = new VideoStateManager();
                videoStateType = videoStateManager.GetVideoStateBySession(pId);
                LogHelper.WriteLog($"HPD 获取到得播放器状态进程ID={pId}, 状态={videoStateType}");
            }
            catch (Exception)
            {
            }
            return videoStateType;
        }

        private bool SetAllMatchedVideoState(VideoStateType setState = VideoStateType.InActive)
        {
            // Both public entry points set HPDServiceStatus first. A NotSupport status ends the pass
            // as a failure without touching any player.
            if (HPDServiceStatus == HPDServiceStatusType.NotSupport)
            {
                return false;
            }
            int successCount = 0;

            // Every entry in this list is handled in turn, so one call can pause or resume several
            // players.
            List<VideoClient> matchedList = GetMatchedBackgroundVideoProcessList();
            // Null entries are ignored only for this emptiness test. The loop below still passes
            // them on, where they count as failures.
            if (matchedList == null || (from x in matchedList
                                        where x != null
                                        select x).Count() == 0)
            {
                LogHelper.WriteLog("HPD SetAllMatchedVideoState:不存在播放器进程");
                return false;
            }
            foreach (VideoClient matchedProcess in matchedList)
            {
                if (SetSingleMatchedVideoState(matchedProcess, setState))
                {
                    successCount++;
                }
            }
            // For example, with 3 matched entries of which 2 succeed, the result is false.
            return successCount == matchedList.Count();
        }

        /// <summary>
        /// Returns true only when a pause or resume was carried out or confirmed. A null entry, a
        /// missing Process, or a state that fits neither branch gives false.
        /// </summary>
        private bool SetSingleMatchedVideoState(VideoClient matchedProcess, VideoStateType setState)
        {
            bool result = false;
            if (matchedProcess == null || matchedProcess.Process == null)
            {
                return false;
            }
            try
            {
                // Special players read their state from WinProcess, the windowed process chosen in
                // GetMatchedProcessList. If none was chosen, .Id throws, and the catch at the end
                // makes the result false.
                VideoStateType currVideoState = ((!matchedProcess.SpecialPlayer) ? GetVideoStateByPid(matchedProcess.Process.Id) : GetVideoStateByPid(matchedProcess.WinProcess.Id));
                LogHelper.WriteLog($"HPD currVideoState: {currVideoState}, setState: {setState};SpecialPlayer: {matchedProcess.SpecialPlayer}");
                // InActive is the default that SetAllMatchedVideoPause uses.
                // Pausing is tried only when the player currently reads Active.
                if (HPDServiceStatus == HPDServiceStatusType.LeaveDetect && setState == VideoStateType.InActive && currVideoState == VideoStateType.Active)
                {
                    LogHelper.WriteLog("matchedProcess.ProcessName>>>"+matchedProcess.ProcessName);
                    #region 狸播的soundmeter获取音量的值一直为0导致发送播放热键后获取到的值还是0造成播放失败的特殊处理
                    // The comparison is case-sensitive. This one player is driven by launching its
                    // own executable with a pause argument instead of a hotkey, because the region
                    // label notes that its audio level stays at zero, so a hotkey result could not
                    // be confirmed.
                    if (matchedProcess.ProcessName=="LePlayer")
                    {
                        try
                        {
                            // Reading MainModule can throw for a process that cannot be inspected;
                            // the catch then returns false.
                            string ldPlayerCmd = matchedProcess.Process.MainModule.FileName + " evritra-ai:pause";
                            LogHelper.WriteLog("pause "+matchedProcess.ProcessName+" command "+ ldPlayerCmd);
                            result = HotKeyMessageHelper.SendCmdCommand(ldPlayerCmd);
                            return result;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("play leplayer error:" + ex.Message);
                            return result;
                        }
                    }
                    #endregion
                    // The result can be false while a 30-second timer is still pending inside
                    // LeaveDetectedHandler1.
                    result = LeaveDetectedHandler1(matchedProcess);
                    return result;
                }
                // The resume branch does not check currVideoState here, because
                // PresentDetectedHandler does its own check based on elapsed time.
                if (HPDServiceStatus == HPDServiceStatusType.PresentDetect && setState == VideoStateType.Active)
                {
                    #region 狸播的soundmeter获取音量的值一直为0导致发送播放热键后获取到的值还是0造成播放失败的特殊处理
                    if (matchedProcess.ProcessName == "LePlayer")
                    {
                        try
                        {                          
                            string ldPlayerCmd = matchedProcess.Process.MainModule.FileName + " evritra-ai:play";
                            LogHelper.WriteLog("play " + matchedProcess.ProcessName + " command " + ldPlayerCmd);
                            result = HotKeyMessageHelper.SendCmdCommand(ldPlayerCmd);
                            return result;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("play leplayer error:" + ex.Message);
                            return result;
                        }
                    }
                    #endregion
                    result = PresentDetectedHandler(matchedProcess);
                }
                else
                {
                    // Also reached on a leave pass when the player is not Active, for example when
                    // it is already paused; that entry then counts as a failure.
                    LogHelper.WriteLog($"{currVideoState} can not operation play or pause!");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPD video SetAllMatchedVideoState error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns dateTime1 minus dateTime2 in milliseconds, positive when the first is later. For
        /// example, 12:00:50 minus 12:00:10 gives 40000.
        /// </summary>
        private static double TimeDiff(DateTime dateTime1, DateTime dateTime2)
        {
            TimeSpan timeSpan = new TimeSpan(dateTime1.Ticks);
            TimeSpan d = new TimeSpan(dateTime2.Ticks);
            return timeSpan.Subtract(d).TotalMilliseconds;
        }

        /// <summary>
        /// Stores the current local time as a culture-formatted string together with a success
        /// flag. The default of true is used when no hotkey was needed.
        /// </summary>
        private void WriteRegVideoPauseStatus(bool isLastSetSuccessed = true)
        {
            try
            {
                VideoOptionStatus obj = new VideoOptionStatus
                {
                    LastPauseTime = DateTime.Now.ToString(),
                    IsLastSetSuccessed = isLastSetSuccessed
                };
                string json = JsonHelper.ToJSON(obj);
                RegistryHelper.WriteRegStatus(GlobalVar.RegKey_LastVideoPauseTime, json);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when the value is missing or when reading or parsing throws.
        /// </summary>
        private VideoOptionStatus GetRegVideoPauseStatus()
        {
            VideoOptionStatus result = null;
            try
            {
                string regStatus = RegistryHelper.GetRegStatus<string>(GlobalVar.RegKey_LastVideoPauseTime);
                if (regStatus != null)
                {
                    result = JsonHelper.FromJSON<VideoOptionStatus>(regStatus);
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// With no stored record, the result is now, so the difference is close to 0 and below the
        /// 40-second limit. An unparseable string leaves DateTime.MinValue from TryParse, so the
        /// difference is huge and above the limit.
        /// </summary>
        private DateTime GetLastVideoPauseTime()
        {
            DateTime result = DateTime.Now;
            try
            {
                VideoOptionStatus regVideoPauseStatus = GetRegVideoPauseStatus();
                if (regVideoPauseStatus == null)
                {
                    return DateTime.Now;
                }
                // The string was written with DateTime.ToString() in the current culture, so a
                // change of culture between write and read can make this parse fail.
                DateTime.TryParse(regVideoPauseStatus.LastPauseTime, out result);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Milliseconds from the last recorded pause until now. It is negative only if the stored
        /// time lies in the future.
        /// </summary>
        private double GetLastVideoPauseTimeDiff()
        {
            DateTime lastVideoPauseTime = GetLastVideoPauseTime();
            return TimeDiff(DateTime.Now, lastVideoPauseTime);
        }

        /// <summary>
        /// Returns null when no players are configured. Otherwise, for each entry, it finds the
        /// first running process whose name matches, ignoring case, and adds it to the result.
        /// </summary>
        private List<Process> GetMatchedProcessList()
        {
            if (VideoClientList == null || VideoClientList.Count == 0)
            {
                return null;
            }
            List<Process> list = new List<Process>();
            Process[] processes = Process.GetProcesses();
            Process process = null;
            foreach (VideoClient videoPlayer in VideoClientList)
            {
                try
                {
                    string videoname = videoPlayer.ProcessName.ToUpper();
                    process = (from x in processes
                               where x.ProcessName.ToUpper().Equals(videoname)
                               select x).FirstOrDefault();
                    // The window-process name is compared case-sensitively and must belong to a
                    // process with a main window. If no such process exists, the whole entry is
                    // skipped and its process is not added.
                    if (!string.IsNullOrEmpty(videoPlayer.WindowProcessName))
                    {
                        Process winProcess = (from x in processes
                                            where x.ProcessName.Equals(videoPlayer.WindowProcessName) && !x.MainWindowHandle.Equals(IntPtr.Zero)
                                            select x).FirstOrDefault();
                        if (winProcess == null)
                        {
                            continue;
                        }
                        videoPlayer.WinProcess = winProcess;
                    }
                    // For a special player, the first same-named process (case-sensitive) that has
                    // a main window and a known session state becomes WinProcess. If none
                    // qualifies, WinProcess keeps its value from an earlier pass, or stays null.
                    if (videoPlayer.SpecialPlayer)
                    {
                        Process[] source = (from p in processes
                                            where p.ProcessName.Equals(videoPlayer.ProcessName)
                                            select p).ToArray();
                        if (source == null || source.Length == 0)
                        {
                            continue;
                        }
                        for (int i = 0; i < source.Length; i++)
                        {
                            if (!source[i].MainWindowHandle.Equals(IntPtr.Zero) && VideoStateType.UnKnown != GetVideoStateByPid(source[i].Id))
                            {
                                videoPlayer.WinProcess = source[i];
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Skips the add below, so an entry whose lookup throws is treated as not
                    // running.
                    continue;
                }
                if (process != null)
                {
                    list.Add(process);
                }
            }
            return list;
        }
        /// <summary>
        /// Parses the embedded list of six entries and returns null if parsing throws. Only one
        /// entry sets special_player. Two entries share a process name but name different window
        /// processes.
        /// </summary>
        public List<VideoClient> GetSupportedVideoClinetFromConfig()
        {
            try
            {
                var VideoSupportCollectionModel = JsonHelper.FromJSON<VideoSupportCollection>(@"{""hpd_viedo_pause_support_list"": [
{
""process_name"": ""LePlayer"",
""hotkey_pause"": ""0x20"",
""app_name"": ""联想视频"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false,
""special_player"": true
},{
""process_name"": ""YoukuNplayerEvritra"",
""win_process_name"": ""YoukuDesktopEvritra"",
""hotkey_pause"": ""0x20"",
""app_name"": ""YOUKU"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false
},{
""process_name"": ""YoukuNplayer"",
""win_process_name"": ""YoukuDesktop"",
""hotkey_pause"": ""0x20"",
""app_name"": ""优酷"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false
},{
""process_name"": ""YoukuNplayer"",
""win_process_name"": ""YoukuMini"",
""hotkey_pause"": ""0x20"",
""app_name"": ""优酷"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false
},{
""process_name"": ""realplay"",
""hotkey_pause"": ""0x20"",
""app_name"": ""RealPlayer"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false
},{
""process_name"": ""KMPlayer64"",
""hotkey_pause"": ""0x20"",
""app_name"": ""KMPlayer 64X"",
""app_type"": ""Desktop"",
""can_audio_session_sync_immediately"": false}]}");
                // If the collection parses but its list is null, reading .Length throws, and the
                // catch returns null.
                LogHelper.WriteLog($"GetSupportedVideoClinetFromConfig count = {VideoSupportCollectionModel?.VideoClientList.Length}");
                return VideoSupportCollectionModel?.VideoClientList?.ToList<VideoClient>();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetSupportedVideoClinetFromConfig Error:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Within 40000 ms of the last recorded pause, the toggle is sent without checking state.
        /// After that, it is sent only when the player reads InActive. For example, a difference of
        /// 12000 sends the toggle, while 65000 with an Active player does nothing.
        /// </summary>
        private bool PresentDetectedHandler(VideoClient matchedProcess)
        {
            bool result = false;
            // Uses the same choice of process as SetSingleMatchedVideoState: WinProcess for
            // special players, Process otherwise.
            VideoStateType currVideoState = ((!matchedProcess.SpecialPlayer) ? GetVideoStateByPid(matchedProcess.Process.Id) : GetVideoStateByPid(matchedProcess.WinProcess.Id));
            double lastVideoPauseTimeDiff = GetLastVideoPauseTimeDiff();
            LogHelper.WriteLog($"HPD 离开间隔时间:{lastVideoPauseTimeDiff}, now: {DateTime.Now}");
            if (lastVideoPauseTimeDiff < IGNORE_DELAY_TIMER)
            {
                result = SendVideoPauseHotKeyMessage(matchedProcess);
                LogHelper.WriteLog($"HPD 离开间隔时间:{lastVideoPauseTimeDiff} < 40s 直接发送热键进行播放操作, 操作结果 = {result} ");
            }
            else if (lastVideoPauseTimeDiff > IGNORE_DELAY_TIMER)
            {
                LogHelper.WriteLog($"HPD 离开间隔时间:{lastVideoPauseTimeDiff} > 40s");
                if (currVideoState == VideoStateType.InActive)
                {
                    LogHelper.WriteLog($"HPD 离开间隔时间:{lastVideoPauseTimeDiff} > 40s 当前视频状态: {currVideoState};进行播放操作；");
                    result = SendVideoPauseHotKeyMessage(matchedProcess);
                    LogHelper.WriteLog($"HPD 播放结果:{result}");
                }
                else
                {
                    LogHelper.WriteLog($"HPD 离开间隔时间:{lastVideoPauseTimeDiff} > 40s 当前状态: {currVideoState} != VideoStateType.InActive，不予操作");
                }
            }
            else
            {
                LogHelper.WriteLog($"2333333333333不发送热键timeDiff = {lastVideoPauseTimeDiff};currVideoState = {currVideoState}");
            }
            return result;
        }

        /// <summary>
        /// Sends one toggle key for both pause and resume, so calling it on a player that is
        /// already in the wanted state flips it the wrong way.
        /// </summary>
        private bool SendVideoPauseHotKeyMessage(VideoClient vClient)
        {
            bool result = false;
            if (vClient == null || (vClient.Process == null && vClient.WinProcess == null))
            {
                LogHelper.WriteLog($"HPD video SendVideoPauseHotKeyMessage error:vClient is {(vClient == null)};vClient.Process is {vClient?.Process == null};vClient.WinProcess is {vClient?.WinProcess == null}");
                return false;
            }
            // Fails when Process has no main window and there is no WinProcess with a window to
            // fall back on.
            if (vClient.Process != null && vClient.Process.MainWindowHandle.Equals(IntPtr.Zero) && (vClient.WinProcess == null || vClient.WinProcess.MainWindowHandle.Equals(IntPtr.Zero)))
            {
                LogHelper.WriteLog("Process/WinProcess WindowHandle is Zero");
                return false;
            }
            try
            {
                // Uses Process's main window, or WinProcess's when that is zero. If Process is
                // null, this line throws and the result is false.
                IntPtr hwnd = (vClient.Process.MainWindowHandle.Equals(IntPtr.Zero) ? vClient.WinProcess.MainWindowHandle : vClient.Process.MainWindowHandle);
                // The window is brought to the foreground and given 100 ms before keys are posted,
                // since posting depends on that window being active.
                WindowProcessHelper.SetFocusActiveWindowProcess(hwnd);
                Thread.Sleep(100);
                // The player named by GlobalVar.VideoClient_WMPlayer gets a Ctrl-P variant. When
                // resuming, if it still reads InActive after another 100 ms, a second variant is
                // posted.
                if (vClient.Process.ProcessName.Equals(GlobalVar.VideoClient_WMPlayer))
                {
                    HotKeyMessageHelper.PostHotKeyMessageCtrlP1(hwnd);
                    LogHelper.WriteLog("HPD video SendVideoPauseHotKeyMessage vmplayer success");
                    if (HPDServiceStatus == HPDServiceStatusType.PresentDetect)
                    {
                        Thread.Sleep(100);
                        VideoStateType videoStateType = GetVideoStateByPid(vClient.Process.Id);
                        LogHelper.WriteLog($"HPD video SendVideoPauseHotKeyMessage vmplayer start;VideoStateType: {videoStateType}");
                        if (videoStateType == VideoStateType.InActive)
                        {
                            HotKeyMessageHelper.PostHotKeyMessageCtrlP(hwnd);
                        }
                    }
                }
                else
                {
                    HotKeyMessageHelper.PostHotKeyMessageSpace(hwnd);
                    if (vClient.Process.MainWindowHandle.Equals(IntPtr.Zero))
                    {
                        LogHelper.WriteLog($"————{vClient.WindowProcessName};{vClient.WinProcess.Id}————");
                    }
                    else
                    {
                        LogHelper.WriteLog($"————{vClient.ProcessName};{vClient.Process.Id}————");
                    }
                }
                // True means the messages were posted, not that the playback state changed.
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPD video SendVideoPauseHotKeyMessage error:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads the endpoint audio state. InActive only records a pause. InActiveOrMute schedules
        /// a single recheck after 30 seconds. Any other state sends the toggle at once and records
        /// the result.
        /// </summary>
        private void LeaveDetectedHandler(VideoClient matchedProcess)
        {
            VideoStateManager vsManager;
            bool isSetSuccessed;
            Timer myTimer;
            try
            {
                isSetSuccessed = false;
                vsManager = new VideoStateManager();
                VideoStateType videoStateType = vsManager.GetVideoStateByAudioEndpointVolume(matchedProcess.Process.Id);
                if (videoStateType == VideoStateType.InActive)
                {
                    WriteRegVideoPauseStatus();
                    return;
                }
                if (videoStateType == VideoStateType.InActiveOrMute)
                {
                    LogHelper.WriteLog("静音播放or暂停状态----->monitor 30 s state");
                    myTimer= new Timer(30000.0);
                    myTimer.Elapsed +=new ElapsedEventHandler((object source, ElapsedEventArgs e) =>
                    {                                           
                        VideoStateType softwareState = vsManager.GetVideoStateBySession(matchedProcess.Process.Id);
                        // Reads the presence status from the local-machine registry. No value
                        // means no action.
                        object registry = RegeditHelper.GetLocalMachineRegValue(GlobalVar.RegPath_HPDStatus, GlobalVar.RegKey_HPDStatus, null);
                        if (registry == null)
                        {
                            LogHelper.WriteLog("no status-> no operating");
                            return;
                        }
                        LogHelper.WriteLog($"status is {registry};videoState is{softwareState}");
                        // Pauses only when the status is SCRIPT_NOBODY and the session reads
                        // Active; a locked system is left alone.
                        switch ((HPDStatus)registry)
                        {
                            case HPDStatus.System_Lock:
                                LogHelper.WriteLog("windows is lock");
                                return;
                            case HPDStatus.SCRIPT_NOBODY:
                                if (softwareState == VideoStateType.Active)
                                {
                                    isSetSuccessed = SendVideoPauseHotKeyMessage(matchedProcess);
                                    WriteRegVideoPauseStatus(isSetSuccessed);
                                    LogHelper.WriteLog($"HPD 静音播放状态，进行暂停操作>>>设置热键结果:{isSetSuccessed}");
                                }
                                break;
                            default:
                                break;
                        }
                        myTimer.Stop();
                    });
                    // Setting AutoReset to false makes the timer fire once, and Enabled starts it.
                    myTimer.AutoReset= false;
                    myTimer.Enabled= true;
                    return;
                }
                if (matchedProcess == null)
                {
                    LogHelper.WriteLog("matchedProcess is null)");
                }
                isSetSuccessed = SendVideoPauseHotKeyMessage(matchedProcess);
                WriteRegVideoPauseStatus(isSetSuccessed);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPD video SetSingleMatchedVideoState LeaveDetectedHandler Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns a result synchronously. For a muted, paused, or unreadable audio level, it
        /// returns false at once and defers the real decision to a 30-second timer.
        /// </summary>
        private bool LeaveDetectedHandler1(VideoClient matchedProcess)
        {
            VideoStateManager vsManager; bool isSetSuccessed = false; Timer t;
            try
            {
                vsManager = new VideoStateManager();
                VideoStateType videoStateType = vsManager.GetVideoStateByAudioEndpointVolume(matchedProcess.Process.Id);
                // InActive: the player is already paused. Only the registry record is
                // refreshed, and this counts as success.
                if (videoStateType == VideoStateType.InActive)
                {
                    //不需要发送热键进行暂停操作，只需要将注册表中的状态纠正
                    WriteRegVideoPauseStatus();
                    LogHelper.WriteLog("HPD 当前视频就是暂停状态，更改注册表播放器状态就好，不用发送热键");
                    return true;
                }
                if (videoStateType == VideoStateType.InActiveOrMute
                    || VideoStateType.MasterPeakValueIsNull == videoStateType)
                {
                    LogHelper.WriteLog("静音播放or暂停状态----->monitor 30 s state");
                    t = new Timer(30000.0);
                    t.Elapsed += new ElapsedEventHandler((object source, ElapsedEventArgs e) =>
                    {
                        // Special players are rechecked through WinProcess, matching how their
                        // state was read before.
                        int spId = matchedProcess.SpecialPlayer ? matchedProcess.WinProcess.Id : matchedProcess.Process.Id;
                        VideoStateType softwareState = vsManager.GetVideoStateBySession(spId);
                        LogHelper.WriteLog($"获取进程={spId}的播放器状态={softwareState}");
                        // A missing presence status stops the timer without pausing.
                        object registry = RegeditHelper.GetLocalMachineRegValue(GlobalVar.RegPath_HPDStatus, GlobalVar.RegKey_HPDStatus, null);
                        if (registry == null)
                        {
                            LogHelper.WriteLog("no status-> no operating");
                            t.Stop();
                            return;
                        }
                        // Only SCRIPT_NOBODY with an Active player leads to a pause and a registry
                        // record. Lock and other statuses only log.
                        switch ((HPDStatus)registry)
                        {
                            case HPDStatus.System_Lock:
                                LogHelper.WriteLog("windows is lock");
                                t.Stop();
                                break;
                            case HPDStatus.SCRIPT_NOBODY:
                                if (softwareState == VideoStateType.Active)
                                {
                                    // This assignment happens after the method has already
                                    // returned, so the caller never sees this result; only the
                                    // registry record keeps it.
                                    isSetSuccessed = SendVideoPauseHotKeyMessage(matchedProcess);
                                    WriteRegVideoPauseStatus(isSetSuccessed);
                                    LogHelper.WriteLog($"HPD 静音播放状态，进行暂停操作>>>设置热键结果:{isSetSuccessed}");
                                }
                                else
                                {
                                    LogHelper.WriteLog($"status is {registry};videoState is {softwareState};can not to pause");
                                }
                                break;
                            default:
                                LogHelper.WriteLog($"status is {registry};videoState is {softwareState};can not to pause");
                                break;
                        }
                        t.Stop();
                    });
                    // AutoReset false makes the recheck a one-shot; setting Enabled starts the
                    // 30-second countdown.
                    t.AutoReset = false;
                    t.Enabled = true;
                    // Still false at this point, so the pass counts this entry as a failure even
                    // if the delayed pause later succeeds.
                    return isSetSuccessed;
                }
                // Reached for states such as Active with audible output. The toggle is sent
                // immediately and its result is recorded.
                isSetSuccessed = SendVideoPauseHotKeyMessage(matchedProcess);
                WriteRegVideoPauseStatus(isSetSuccessed);
                return isSetSuccessed;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPD video SetSingleMatchedVideoState LeaveDetectedHandler Error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Locks the workstation 3 seconds after being called, using a one-shot timer that runs
        /// rundll32 with the LockWorkStation entry point in a hidden window.
        /// </summary>
        private void LockTheWindow(string appName)
        {
            LogHelper.WriteLog(appName + " 无法自动锁屏，通过代码辅助锁屏>>>");
            Timer t = new Timer(3000.0);
            t.Elapsed += new ElapsedEventHandler((object source, ElapsedEventArgs e) =>
            {
                GlobalVar.ShellExecute(IntPtr.Zero, "open", "rundll32.exe", "USER32,LockWorkStation", "", GlobalVar.ShowCommands.SW_HIDE);
                t.Stop();
            });
            t.AutoReset = false;
            t.Enabled = true;
        }
    }
}
