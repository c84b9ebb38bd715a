/*
 * Runs as a single-instance WPF tray-style application whose startup verifies two signed DLLs,
 * registers a string-message callback with a sync agent and shows either the main SmartKey window
 * or a blank window. A named mutex "SmartKey" decides whether this process is the first instance;
 * a later launch forwards its "/SINGLE_CLICK" argument through the named event "ShowSmartKeyEvent"
 * and exits. The first instance keeps a background task blocked on that event and marshals each
 * signal onto the dispatcher to show the main window. Callback messages are likewise marshalled to
 * the UI thread and routed by action name into SmartKeyMain, with the ability string also cached
 * in the registry.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.IO;


namespace SmartEngine.SmartKey
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a field for the lifetime of the app so the owned mutex stays referenced after
        /// Application_Startup returns.
        /// </summary>
        private Mutex mutex;
        EventWaitHandle eventShowSmartKey;
        bool _is_first = true;
        /// <summary>
        /// Uses reflection on WPF's non-public StylusLogic to drop every tablet device from WPF
        /// stylus handling; it does nothing when no tablet devices are present or the property is
        /// null.
        /// </summary>
        public static void DisableWPFTabletSupport()
        {
            System.Windows.Input.TabletDeviceCollection devices = System.Windows.Input.Tablet.TabletDevices;

            if (devices.Count > 0)
            {
                Type inputManagerType = typeof(System.Windows.Input.InputManager);

                object stylusLogic = inputManagerType.InvokeMember("StylusLogic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, System.Windows.Input.InputManager.Current, null);

                if (stylusLogic != null)
                {

                    Type stylusLogicType = stylusLogic.GetType();

                    // Each call removes the device at index 0, so the loop repeats until the
                    // collection reports zero devices.
                    while (devices.Count > 0)
                    {

                        stylusLogicType.InvokeMember("OnTabletRemoved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, stylusLogic, new object[] { (uint)0 });

                    }

                }
            }
        }

        /// <summary>
        /// Logs the exception and one level of inner exception, then marks it handled so the
        /// dispatcher keeps running instead of terminating the app.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            PluginAPI.LogHelper.WriteLog(e.Exception.Message + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                PluginAPI.LogHelper.WriteLog(e.Exception.InnerException.Message + e.Exception.InnerException.StackTrace);
            }
            try
            {
            }
            catch  {
            }

            e.Handled = true;
        }

        /// <summary>
        /// Runs in a second instance: for example the argument "/single_click" becomes
        /// "/SINGLE_CLICK" after ToUpper and matches, so the first instance's waiting task is
        /// signalled; if the event does not exist yet, nothing happens.
        /// </summary>
        void CallEvent(string[] cmds) {
            for (int i = 0; i < cmds.Length; i++)
            {
                string s = cmds[i].ToUpper();
                if (s.Contains("/SINGLE_CLICK"))
                {
                    EventWaitHandle showEvent;
                    if (EventWaitHandle.TryOpenExisting("ShowSmartKeyEvent", out showEvent))
                    {
                        showEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Checks DataPlugin.dll and then SEAgent.dll in the executable's folder; a missing file, a
        /// thrown exception or a failed embedded-signature check returns false immediately, so
        /// SEAgent.dll is examined only after DataPlugin.dll passes.
        /// </summary>
        private bool CheckDll()
        {
            string myPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string filePath = myPath + "\\DataPlugin.dll";
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    // CreateFromSignedFile throws when the file carries no Authenticode signature,
                    // which the catch below turns into false.
                    var cert = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(filePath);
                    if (cert != null)
                    {
                        bool isSign = global::Security.WinTrust.WinTrust.VerifyEmbeddedSignature(filePath);
                        if (isSign == false) return isSign;
                    }

                }
                catch (Exception ex)
                {
                    PluginAPI.LogHelper.WriteLog("CheckDll DataPlugin.dll" + ex.Message);
                    return false;
                }
            }
            else
            {
                PluginAPI.LogHelper.WriteLog("CheckDll DataPlugin.dll filePath :" + filePath);
                return false;
            }

            filePath = myPath + "\\SEAgent.dll";
            if (System.IO.File.Exists(filePath))
            {
                try
                {


                    var cert = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(filePath);
                    if (cert != null)
                    {
                        bool isSign = global::Security.WinTrust.WinTrust.VerifyEmbeddedSignature(filePath);
                        if (isSign == false) return isSign;
                    }
                }
                catch (Exception ex)
                {
                    PluginAPI.LogHelper.WriteLog("CheckDll SEAgent.dll" + ex.Message);
                    return false;
                }
            }
            else
            {
                PluginAPI.LogHelper.WriteLog("CheckDll SEAgent.dll filePath :" + filePath);
                return false;
            }

            return true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            PluginAPI.LogHelper.InitLogWithName("SmartKey");
            PluginAPI.LogHelper.WriteLog("enter Application_Startup");

            PluginAPI.LogHelper.WriteLog("cmds :" + System.Environment.CommandLine);

            bool createdNew;
            // Requests initial ownership; createdNew is false when another process already created
            // the mutex, meaning an instance is running.
            mutex = new Mutex(true, "SmartKey", out createdNew);
            if (!createdNew)
            {
                PluginAPI.LogHelper.WriteLog("Application_Startup Mutex end");
                // close app when is already running
                // 通知已启动的实例显示主窗体
                string[] cmds = System.Environment.GetCommandLineArgs();
                 CallEvent(cmds);
                // Gives the first instance a short moment before this process exits.
                System.Threading.Thread.Sleep(200);
                System.Environment.Exit(0);
                return;
            }

            // The signature check runs before data initialization and callback registration, so a
            // failed check exits without registering anything.
            if (PluginAPI.SECheckDll.Instance.CheckDll() == false)
            {
                PluginAPI.LogHelper.WriteLog("Application_Startup CheckDll is failure ");
                System.Environment.Exit(0);
                return;
            }
            PluginAPI.BDataMethod.Init();
            DisableWPFTabletSupport();

            // SeCallBack may be invoked off the UI thread; it marshals its work onto the
            // dispatcher itself.
            PluginAPI.SESyncAgentHelper.Instance.RegisterClient((int)PCMMessageModule.PcmMessageModuleAssistSmartKey, new PluginAPI.SESyncStringMsgCallBack(SeCallBack));


            string cache = global::SmartKey.Common.RegistryHelper.Instance.GetAbilityCache();
            if (e.Args.Length != 0)
            {
                string para = e.Args[0];
                PluginAPI.LogHelper.WriteLog("cmd = " + e.Args[0]);
                // Only the first argument is tested, and the match is case-sensitive, unlike
                // CallEvent; the main window is shown only when no fullscreen window is detected,
                // otherwise the blank window is used.
                if (para.Contains("/SINGLE_CLICK") == true && PluginAPI.WindowStateJudgment.Instance.CheckFullscreen() == false)
                {
                    // Subscribed before ShowWin so the loaded handler is in place when the main
                    // window finishes loading; ShowWin may change _is_first through the ref.
                    global::SmartKey.SmartKeyMain.Instance.SmartKeyMainLoaded += Instance_SmartKeyMainLoaded;
                    global::SmartKey.SmartKeyMain.Instance.ShowWin(ref _is_first,cache);
                }
                else
                {
                    global::SmartKey.BlankWindow.GetBlankWindow(true, cache,true).Show();
                }
            }
            else
            {
                global::SmartKey.BlankWindow.GetBlankWindow(true, cache,true).Show();

            }

            // Opens the named event if another process created it, otherwise creates it as
            // auto-reset, so each Set releases exactly one WaitOne and the event resets itself.
            Task tsk = new Task(new Action(() => {
                if (!EventWaitHandle.TryOpenExisting("ShowSmartKeyEvent", out eventShowSmartKey)) {
                    eventShowSmartKey = new EventWaitHandle(false, EventResetMode.AutoReset, "ShowSmartKeyEvent");
                }
                while (eventShowSmartKey.WaitOne()) {
                    // 从设置工具里来的命令，直接显示SmartKeyMain
                    try {
                        // Invoke blocks this background thread until the window is shown on the UI
                        // thread, so signals are handled one at a time; exceptions are logged and
                        // the loop keeps waiting.
                        this.Dispatcher.Invoke(new Action(() => {
                            PluginAPI.LogHelper.WriteLog("eventShowSmartKey call show SmartKeyMain");
                            global::SmartKey.BlankWindow.GetBlankWindow(false,"",true).ShowSmartKeyWin();
                        }));
                    }
                    catch (Exception ex) {
                        PluginAPI.LogHelper.WriteLog(ex.Message);
                    }
                };

            }));

                        tsk.Start();
            PluginAPI.GCClean.Instance.GCClean_Init(this.Dispatcher);

            PluginAPI.LogHelper.WriteLog("end Application_Startup");
        }

        /// <summary>
        /// After the main window loads, ensures the blank window is shown if it is missing or
        /// hidden, re-reading the ability cache and passing the _is_first value that ShowWin may
        /// have updated.
        /// </summary>
        private void Instance_SmartKeyMainLoaded()
        {
            if ((global::SmartKey.BlankWindow.GetBlankWindow(false,"",true) == null || global::SmartKey.BlankWindow.GetBlankWindow(false,"",true).IsShow == false))
            {
                string cache = global::SmartKey.Common.RegistryHelper.Instance.GetAbilityCache();
                global::SmartKey.BlankWindow.GetBlankWindow(true, cache,_is_first).Show();
            }

        }

        /// <summary>
        /// Sets the registry support flag only when it is not already set and the process has
        /// administrator rights.
        /// </summary>
        private void CheckRegedit()
        {
            if (global::SmartKey.Common.RegistryHelper.Instance.GetSupportSmartKey() == false)
                if (IsRunAsAdmin())
                {
                    global::SmartKey.Common.RegistryHelper.Instance.SetSupportSmartKey();
                }
        }
        public static bool IsRunAsAdmin()
        {
            System.Security.Principal.WindowsIdentity id = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(id);

            // Under UAC a non-elevated token reports false here even for a member of the
            // Administrators group.
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Handles messages from the sync agent on the UI thread; null or empty data is ignored,
        /// and unknown action names fall through to the default case.
        /// </summary>
        void SeCallBack(string action, string data, ref StringBuilder sb)
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (data != null && data.Length > 0)
                    {
                        PluginAPI.LogHelper.WriteLog("callback proto ... " + action + " = " + data);

                        switch (action)
                        {
                            case "ability":
                                {
                                    if (global::SmartKey.BlankWindow.GetBlankWindow(false,"",true) != null)
                                    {
                                        // The window's ability and the registry cache are written
                                        // only when the value changed, but ParseAllability below
                                        // runs for every non-empty ability message.
                                        if (global::SmartKey.BlankWindow.GetBlankWindow(false,"",true).ability != data)
                                        {
                                            global::SmartKey.BlankWindow.GetBlankWindow(false, "",true).ability = data;
                                            global::SmartKey.Common.RegistryHelper.Instance.UpdateAbilityCache(data);
                                        }

                                    }
                                   
                                    global::SmartKey.SmartKeyMain.Instance.ParseAllability(data);
                                    break;
                                }
                            case "F1001":
                                {

                                    global::SmartKey.SmartKeyMain.Instance.AnalyzeITS(data);
                                    break;
                                }
                            case "F4006":
                                {

                                    global::SmartKey.SmartKeyMain.Instance.AnalyzeNoise(data);
                                    break;
                                }
                            case "scene_state":
                                {

                                    global::SmartKey.SmartKeyMain.Instance.SetSceneStatus(data);

                                    break;
                                }
                            default:
                                break;
                        }
                    }

                }
                catch (Exception e)
                {
                    // Catching inside the dispatched action keeps a failing handler from reaching
                    // the dispatcher's unhandled-exception handler.
                    PluginAPI.LogHelper.WriteLog("SeCallBack" + e.Message);
                }

            }));


        }
    }
}
