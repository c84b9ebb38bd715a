/*
 * Turns registry-reported human-presence readings into video pause and resume actions.
 * StartListner runs a worker thread that opens the HPD status key and waits on a registry change
 * notification alongside a terminate event. Each change reads the status value and dispatches to
 * the leave or present handler, which call SmartVideoPauseService only on a transition recorded in
 * GlobalVar.HPDServiceStatus. A session-switch subscription keeps a lock flag that the present
 * handler polls, so playback resumes only after unlock.
 */
using PelviDex.Models;
using PelviDex.SmartVideoPause;
using PelviDex.Utils;
using Microsoft.Win32;
using PluginAPI;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using static PluginAPI.RegeditMonitor;

namespace PelviDex.Monitor
{
    public class HPDMonitor
    {
        private static object syncRoot = new object();
        /// <summary>
        /// Static running flag. StartListner sets it so a second call returns early, and RegNotify
        /// checks it at the top of each iteration, so clearing it ends the loop.
        /// </summary>
        private static bool isExist = false;
        private static HPDMonitor instance;
        public static HPDMonitor Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new HPDMonitor();
                        }
                    }
                }

                return instance;
            }
        }

        private WindowsSession session;
        /// <summary>
        /// Written by the session-switch handler and read by the polling loop in
        /// PresentDetectedHandler on the worker thread.
        /// </summary>
        private bool isCurrentLocked = false;
        private SmartVideoPauseService smartVideoPauseService;
        private int leaveDetecCount = 0;


        /// <summary>
        /// Created by RegNotify on the worker thread once the key opens, and signalled by
        /// StopListner to wake the wait.
        /// </summary>
        private IntPtr terminateEvent = IntPtr.Zero;

        public HPDMonitor()
        {
            session = new WindowsSession();
        }
    
        /// <summary>
        /// Returns at once if already running; otherwise runs RegNotify on a new thread and
        /// subscribes to session switches. The threadId argument is not read.
        /// </summary>
        public void StartListner(int threadId = 0)
        {
            if (isExist)
            {
                return;
            }
            isExist = true;
            Thread regNotifyThread = new Thread(() =>
            {
                RegNotify();
            });
            regNotifyThread.Start();
            session.StateChanged += session_StateChanged;
        }
        /// <summary>
        /// Clears the running flag before signalling, so that when the wait wakes on the terminate
        /// event, the next iteration's check breaks out of the loop.
        /// </summary>
        public void StopListner()
        {
            isExist = false;
            SetEvent(terminateEvent);
            session.Dispose();

        }

        /// <summary>
        /// If the key fails to open, status stays 0 and the first iteration logs and exits.
        /// </summary>
        private void RegNotify()
        {
            smartVideoPauseService = new SmartVideoPauseService();
            BDataMethod.Init();
            int status = 0;
            IntPtr RegChange = IntPtr.Zero;
            IntPtr[] HPDeventHandle = null;
            uint result;
            IntPtr hKey = IntPtr.Zero;
            int err = RegistryHelper.RegOpenKeyEx(RegistryHelper.HKEY_LOCAL_MACHINE, GlobalVar.RegPath_HPDStatus, RegistryHelper.RegOption.NonVolatile, RegistryHelper.RegSAM.WOW64_64Key | RegSAM.Read, out hKey);
            if (err == 0)
            {
                // Both events are auto-reset and start unsignalled, so each wake-up consumes its
                // signal.
                RegChange = CreateEvent(IntPtr.Zero, false, false, null);
                terminateEvent = CreateEvent(IntPtr.Zero, false, false, null);
                status = 1;
                // WaitForMultipleObjects returns the index of the signalled handle, so 0 means a
                // registry change and 1 means termination.
                HPDeventHandle = new IntPtr[2] { RegChange, terminateEvent };
                LogHelper.WriteLog("HPD video RegNotify RegOpenKeyEx success");
            }

            int regNotifyChangeInfo = REG_NOTIFY_CHANGE_NAME | REG_NOTIFY_CHANGE_ATTRIBUTES | REG_NOTIFY_CHANGE_LAST_SET | REG_NOTIFY_CHANGE_SECURITY;

            while (true)
            {
                try
                {
                    if (status == 0|| isExist==false)
                    {
                        LogHelper.WriteLog("HPDStatusmMonitor: can not start");
                        break;
                    }

                    // A change notification fires once per request, so it is re-armed on every
                    // iteration. It watches the whole subtree for name, attribute, value and
                    // security changes.
                    RegistryHelper.RegNotifyChangeKeyValue(hKey, true, regNotifyChangeInfo, RegChange, true);
                    result = WaitForMultipleObjects(2, HPDeventHandle, false, UInt32.MaxValue);



                    if (result == 0)
                    {
                        RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                        if (status == 1)
                        {
                            using (RegistryKey key = regKey.OpenSubKey(GlobalVar.RegPath_HPDStatus))
                            {

                                // If the value is absent, the default -1 matches no branch; if the
                                // key is absent, unboxing null throws and the catch logs it. The
                                // values handled are 0 (unsupported), 3 (person returned), 4
                                // (person left) and 1 (logged as locking). For example, 4 reports
                                // "0" for SA0005 and then pauses matched videos.
                                int hpdStatus = (int)key?.GetValue(GlobalVar.RegKey_HPDStatus, -1);
                                if (hpdStatus == 0)
                                {
                                    GlobalVar.HPDServiceStatus = HPDServiceStatusType.NotSupport;
                                }
                                else if (hpdStatus == 3)
                                {
                                    BDataMethod.reportEvent("SA0005", "Value", "1", null, null, null, null);
                                    LogHelper.WriteLog("people is come back...");
                                    PresentDetectedHandler();
                                }
                                else if (hpdStatus == 4)
                                {
                                    BDataMethod.reportEvent("SA0005", "Value", "0", null, null, null, null);
                                    LogHelper.WriteLog("people is leave...");
                                    LeaveDetectedHandler();
                                }
                                else if (hpdStatus == 1)
                                {
                                    LogHelper.WriteLog("windows is locking...");
                                }
                                key.Close();
                            }
                        }
                        regKey.Close();
                    }
                    else
                    {
                        // Reached on the terminate event (1) or a failed wait; the next iteration
                        // rechecks the running flag.
                        LogHelper.WriteLog("trigger:" + result.ToString());
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("HPDMonitor RegNotify Error: " + ex.Message);
                }
                finally
                {
                    leaveDetecCount = 0;
                }
            }

        }

        /// <summary>
        /// Only lock and unlock change the flag; other reasons are just logged.
        /// </summary>
        private void session_StateChanged(object sender, SessionSwitchEventArgs e)
        {


            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    isCurrentLocked = true;
                    break;
                case SessionSwitchReason.SessionUnlock:
                    isCurrentLocked = false;
                    break;
                default:
                    break;
            }
            LogHelper.WriteLog($"HPDServiceStatus: session changed {e.Reason}, GlobalVar.HPDServiceStatus= {GlobalVar.HPDServiceStatus}, isCurrentLocked: {isCurrentLocked}");


        }

        /// <summary>
        /// Pauses only on the transition into LeaveDetect, so repeated leave readings do nothing
        /// further.
        /// </summary>
        private void LeaveDetectedHandler()
        {

            try
            {
                if (GlobalVar.HPDServiceStatus != HPDServiceStatusType.LeaveDetect)
                {
                    GlobalVar.HPDServiceStatus = HPDServiceStatusType.LeaveDetect;
                    smartVideoPauseService.SetAllMatchedVideoPause();
                }



            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPDMonitor LeaveDetectedHandler Error: " + ex.Message);
            }
        }
        /// <summary>
        /// On the transition into PresentDetect, playback resumes at once if the session is
        /// unlocked. If it is locked, the handler polls every 500 ms until the unlock event clears
        /// the flag, then waits 1 s before resuming. This blocks the worker thread, so further
        /// registry changes are handled only after it returns.
        /// </summary>
        private void PresentDetectedHandler()
        {


            try
            {
                if (GlobalVar.HPDServiceStatus != HPDServiceStatusType.PresentDetect)
                {
                    GlobalVar.HPDServiceStatus = HPDServiceStatusType.PresentDetect;
                    session.IsLocked();
                    if (isCurrentLocked)
                    {
                        while (true)
                        {
                            if (!isCurrentLocked)
                            {
                                Thread.Sleep(1000);
                                smartVideoPauseService.SetAllMatchedVideoPlay();
                                break;
                            }
                            Thread.Sleep(500);


                        }

                    }
                    else
                    {
                        smartVideoPauseService.SetAllMatchedVideoPlay();
                    }

                }
                else
                {
                    LogHelper.WriteLog("people is bomb " + GlobalVar.HPDServiceStatus);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HPDMonitor PresentDetectedHandler Error: " + ex.Message);
            }

        }


        /// <summary>
        /// Searches the HPD key, opened writable in the default registry view, for a value whose
        /// string data equals the status value name. The match is kept only in a local, and any
        /// exception, including a failed cast of non-string data, is swallowed.
        /// </summary>
        private void GetHPDRegStatus()
        {
            try
            {
                RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey key = Registry.LocalMachine.OpenSubKey(GlobalVar.RegPath_HPDStatus, true);
                if (key != null)
                {
                    string name = key.GetValueNames().Where(x => (string)key.GetValue(x) == GlobalVar.RegKey_HPDStatus).FirstOrDefault();
                    key.Close();

                }
            }
            catch (Exception)
            {
            }
        }


    }
}
