/*
 * Starts the desktop assistant as a single instance that runs elevated, then builds its home view
 * from plugin abilities. Application_Startup holds the named "SmartAssist" mutex. A second launch
 * instead forwards its arguments through named events and exits. A first run or a non-elevated
 * start hands off through CallServiceRunSelf and exits. A full start loads the cached ability JSON
 * from the registry, fills the home view from it, and registers SeCallBack. Later ability strings
 * arrive through SeCallBack and are compared with abilityCache and cacheIdList before the panels
 * are rebuilt. Two background tasks wait on named events to show the home view or uninstall, and a
 * timer runs a memory trim every minute.
 */
using Newtonsoft.Json.Linq;
using PluginAPI;
using SmartAssist;
using SmartAssist.Common;
using SmartAssist.Common.BigData;
using SmartAssist.View;
using SmartAssist.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using UIPluginProxy;
using UIConfig = SmartAssist.UIConfig;

namespace SmartEngine.SmartAssist
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Becomes true once a live ability string has been processed. Until then,
        /// GetHostPluginResult handles even a string identical to the cache.
        /// </summary>
        private bool abilityResponse = false;
        /// <summary>
        /// Handed to the home view each time ShowHome shows it from a hidden state.
        /// </summary>
        private Action<Action<Window>> exitLoadingAction = null;
        /// <summary>
        /// Set as the last step of Application_Startup. Both exception handlers end the process
        /// with -1 only while this is still false.
        /// </summary>
        private bool _is_start_up = false;
        private static PluginMangerProxy _plugin_proxy;
        /// <summary>
        /// Forces the first live ability update to rebuild the plugin list and reset the menu
        /// selection, even when no ability changed.
        /// </summary>
        private bool m_is_first_open = true;
        /// <summary>
        /// Set when the first argument contains "TrayStartUp". It picks the home view mode, skips
        /// the splash and the tray mutex, and makes startup show home at its end.
        /// </summary>
        public bool IsTrayStart = false;
        private DispatcherTimer timerGC = null;
        /// <summary>
        /// JSON array text of ability entries, each with id, ability and items. It is mirrored in
        /// the registry through RegistryHelper.
        /// </summary>
        private string abilityCache;
        /// <summary>
        /// Ids whose "ability" is 1 in abilityCache. CheckAbilityUpdate compares incoming strings
        /// against this list.
        /// </summary>
        private List<string> cacheIdList;
        /// <summary>
        /// Held for the life of the process so that later launches see "SmartAssist" taken. It is
        /// disposed before a hand-off so the relaunched copy can take it.
        /// </summary>
        private Mutex mutex;
        /// <summary>
        /// Keeps "SmartEngineTray" owned after a non-tray start created it.
        /// </summary>
        private Mutex trayMutex;
        /// <summary>
        /// Named auto-reset event whose signals make this instance show the home view.
        /// </summary>
        private EventWaitHandle eventShowHome;
        /// <summary>
        /// Named auto-reset event whose signals make this instance reset and exit.
        /// </summary>
        private EventWaitHandle eventUnstall;
        /// <summary>
        /// Windows message number of WM_COPYDATA (0x4A), used with SendMessage to pass strings to
        /// the tray window.
        /// </summary>
        private const int WM_COPYDATA = 74;

        /// <summary>
        /// Null until Application_Startup builds the proxy from the cached enabled ids.
        /// </summary>
        public static PluginMangerProxy PluginProxy => _plugin_proxy;

        /// <summary>
        ///     Disables support for tablet/ink-related events in WPF.
        /// </summary>
        public static void DisableWPFTabletSupport()
        {
            // Get a collection of the tablet devices for this window.  
            var devices = Tablet.TabletDevices;

            // A machine with no tablet devices has nothing to unregister.
            if (devices.Count <= 0) return;
            // Get the Type of InputManager.
            var inputManagerType = typeof(InputManager);

            // Call the StylusLogic property on the InputManager.Current instance.
            var stylusLogic = inputManagerType.InvokeMember("StylusLogic",
                System.Reflection.BindingFlags.GetProperty |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                null, InputManager.Current, null);

            // The reflective property read returns null if StylusLogic isn't available, and the
            // method then stops.
            if (stylusLogic == null) return;
            // Each OnTabletRemoved call with index 0 is expected to drop the first device from
            // Tablet.TabletDevices. The loop below relies on that to bring Count down to zero.
            var stylusLogicType = stylusLogic.GetType();

            // Loop until there are no more devices to remove.
            while (devices.Count > 0)
            {
                // Remove the first tablet device in the devices collection.
                stylusLogicType.InvokeMember("OnTabletRemoved",
                    System.Reflection.BindingFlags.InvokeMethod |
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, stylusLogic, new object[] { (uint)0 });
            }
        }

        //监听系统异常，程序来自动关闭所有相关程序
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logging and the UI-close notice are wrapped so that a failure in either still
            // reaches the exit decision below.
            try
            {
                var ex = e.ExceptionObject as Exception;
                var title = "UnhandledException : \n\n";
                LogHelper.WriteLog($" {e.IsTerminating}" + title + ex.Message + Environment.NewLine + ex.StackTrace);

                SetProperties.Instance.UIClose();
            }
            catch { }

            // Before startup finishes, any unhandled exception ends the process. Afterwards, only
            // one the runtime reports as terminating does.
            if (!_is_start_up || e.IsTerminating)
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// 判断程序是否通过管理员权限启动
        /// </summary>
        /// <returns></returns>
        public static bool IsRunAsAdmin()
        {
            // Checks the current token for the Administrator role. Under UAC, a non-elevated
            // administrator token does not pass this check.
            var windowsIdentity = WindowsIdentity.GetCurrent();
            var windowsPrincipal = new WindowsPrincipal(windowsIdentity);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        /// <summary>
        /// Tries three ways to bring up an elevated instance, in order: ask a running tray to show
        /// home, send a control code to the running service, or relaunch this executable with
        /// "runas".
        /// </summary>
        public static bool CallServiceRunSelf()
        {
            // Get the service on the local machine
            var services = ServiceController.GetServices();
            var ret = false;
            
            // oshowing is false when another process already created "SmartEngineTray", which is
            // taken as a running tray. If this call creates the mutex, this process owns it until
            // it ends.
            var mutex = new Mutex(true, "SmartEngineTray", out bool oshowing);
            if (!oshowing)//托盘已启动
            {
                try
                {
                    LogHelper.WriteLog("s_send_start_home begin");
                    // Returns without sending when the tray window isn't found, and ret is still
                    // set to true.
                    s_send_start_home();
                    ret = true;
                    LogHelper.WriteLog("s_send_start_home end");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("s_send_start_home error" + ex.Message);
                }
            }
            // The service route is tried only when the tray route did not set ret.
            if(!ret)//托盘弹窗失败
            {
                foreach (var s in services)
                {
                    // 133 is sent as a custom service control code, and only to
                    // EvritraSmartService while it is running. Its handling lives in the service.
                    if (s.ServiceName == "EvritraSmartService" && s.Status == ServiceControllerStatus.Running)
                    {
                        s.ExecuteCommand(133);
                        ret = true;
                    }
                }
            }
            if (!ret)//服务启动失败，托盘启动失败
            {
                // Shell execution with the "runas" verb asks UAC to start the same executable
                // elevated, in the same working directory.
                var startInfo = new ProcessStartInfo
                {
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = System.Windows.Forms.Application.ExecutablePath,
                    UseShellExecute = true,
                    Verb = "runas"
                };//以管理员身份运行
                var process = new Process { StartInfo = startInfo };
                process.Start();
            }
            // Ends this process here whichever route was taken, so the Environment.Exit calls
            // after the callers' hand-off are not reached.
            Process.GetCurrentProcess().Kill();
            return ret;
        }
        


        //启动
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Call order matters here: single-instance check, license, elevation, DLL, uninstall
            // and blocker-process checks come first. The UI is built only after all of them pass.
            LogHelper.InitLog("SmartAssist_Log");
            LogHelper.WriteLog("enter Application_Startup");
            LogHelper.WriteLog("Application command :" + Environment.CommandLine);


            bool oshowing = false;
            // ret is false when another process already holds "SmartAssist". This copy then only
            // forwards its arguments.
            mutex = new Mutex(true, "SmartAssist", out bool ret);

            if (!ret)
            {
                LogHelper.WriteLog("mutex end Application_Startup");
                var cmds = Environment.GetCommandLineArgs();
                // Arguments reach the running instance through the named show-home and uninstall
                // events, and page arguments through SetProperties.HomeCmd.
                CallEvent(cmds);
                Thread.Sleep(200);
                Environment.Exit(0);
                return;
            }
            LogHelper.WriteLog("User License Agreement Window");
            string[] args;

            // The registry flag records that the license was accepted. Without it, the dialog must
            // return true or the process exits.
            if (!RegistryHelper.Instance.GetCurrentUserInt())
            {
                var agreementWindow = new UserLicenseAgreementWindow();
                if (agreementWindow.ShowDialog() != true)
                {
                    LogHelper.WriteLog("The user rejects the privacy agreement");
                    Environment.Exit(0);
                    return;
                }

                RegistryHelper.Instance.SetCurrentUserInt();
                // The original command line is kept so that a later start whose command line
                // contains /servicerun can replay these arguments.
                EvritraBusiness.GetInstance().SaveConfigIml("commandLine", Environment.CommandLine);
                // As below: the elevated copy must not find "SmartAssist" held.
                mutex.Dispose();
                CallServiceRunSelf();
                Environment.Exit(0);
                return;
            }

            LogHelper.WriteLog("Application_Startup 0");
            // Attached only after the license and single-instance checks, so failures before this
            // point use the default runtime handling.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            APIWraper.SetParentDllDir();

            AppTimeTool.Instance.InitAppStartupTime();
            args = Environment.GetCommandLineArgs();

            // A non-elevated start saves its command line and hands off just like the first-run
            // path. It releases "SmartAssist" first so the elevated copy isn't treated as a second
            // instance.
            if (!IsRunAsAdmin())
            {
                mutex.Dispose();
                EvritraBusiness.GetInstance().SaveConfigIml("commandLine", Environment.CommandLine);
                CallServiceRunSelf();
                Environment.Exit(0);
                return;
            }
            if (!SECheckDll.Instance.CheckDll())
            {
                Environment.Exit(0);
                return;
            }
            // Exits after UnInstanllCheck has reset the panels for an uninstall argument.
            if (UnInstanllCheck())
            {
                Environment.Exit(0);
            }
            // Exits when a process named by GetLFHStart already has a main window.
            if (GetLFHStart())
            {
                Environment.Exit(0);
            }

            LogHelper.WriteLog("Application_Startup 1");
            //禁用将触摸墨迹信息放入主 WM_POINTER 路径的应用程序
            DisableWPFTabletSupport();

            // Only the first argument is checked, by a case-sensitive substring test. For example,
            // "-TrayStartUp" also sets tray mode.
            if(e.Args.Length != 0)
            {
                var openType = e.Args[0];
                if (openType.Contains("TrayStartUp"))
                {
                    LogHelper.WriteLog("TrayStartUp");
                    IsTrayStart = true;
                }
            }
            LogHelper.WriteLog("IsTrayStart:" + IsTrayStart.ToString());
            if (!IsTrayStart)
            {
                // The splash runs on its own STA thread because ShowDialog blocks until it closes.
                // After it closes, the thread waits 1.5 s and clears the home view's Topmost on
                // the home view's dispatcher.
                var t = new Thread(() =>
                {
                    try
                    {
                        LaunchingView.WinAnimation.ShowDialog();
                        Thread.Sleep(1500);
                        HomeView.homeview.Dispatcher.Invoke(() => { HomeView.homeview.Topmost = false; });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("LaunchingView ShowDialog error:" + ex.Message);
                    }
                });
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            // Makes sure the background service exists and is started before APIWraper is
            // initialized.
            StartSmartServiceCheck();

            APIWraper.Initialize("SmartAssist");
            RegistryHelper.Instance.UpdateFirstRunReg();

            

            LogHelper.WriteLog("Application_Startup 2");

            // The machine-level flag marks that an ability cache has been kept before. On the
            // first run it is created and the cache starts empty.
            if (RegistryHelper.Instance.GetLocalMachineRegValue())
            {
                abilityCache = RegistryHelper.Instance.GetAbilityCache();
            }
            else
            {
                abilityCache = string.Empty;
                RegistryHelper.Instance.SetLocalMachineRegValue();
            }

            cacheIdList = GetAbilityIdList(abilityCache);
            // The plugin proxy is built from the enabled ids of the cached abilities, for example
            // ["A"] for a cache where only A has ability 1.
            _plugin_proxy = new PluginMangerProxy(cacheIdList);

            //解决exe路径带中文触发UnhandledException的问题
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // Set after the working directory has been moved to the executable folder.
            EvritraBusiness.PreInitialize();

            // With a cache, the home view is filled at once from it in mode 2. The tray's loading
            // indicator is then stopped, or the splash is closed. Without a cache, the home view
            // starts in mode 1 (tray) or 0 and waits for live abilities.
            if (!string.IsNullOrEmpty(abilityCache))
            {
                HomeView.homeview = new HomeView(is_first_open: 2);
                GetCacheHostPluginResult(abilityCache);
                HomeView.homeview.Show();
                if (IsTrayStart)
                {
                    s_send_close();
                }
                else
                {
                    LaunchingView.WinAnimation.LaunchingViewClose();
                }
            }
            else
            {
                HomeView.homeview = new HomeView(IsTrayStart ? 1 : 0);
                HomeView.homeview.Show();
            }

            //是否为弯折机器,设置对应监听
            StartListenerLFHProcess(WhitelistTool.Instance.IsLFHMachine());

            LogHelper.WriteLog("reg_client");
            // SeCallBack becomes the entry point for all later messages from the assist module,
            // including live ability strings.
            var reg_client = AssistSyncAgentHelper.Instance.RegisterClient((int)PCMMessageModule.PcmMessageModuleAssist, new SESyncStringMsgCallBack(SeCallBack));
            LogHelper.WriteLog("reg_client end");

            SetProperties.Instance.GetPluginCapability();

            LPCMsgHelper.Instance.SendMsgToUIEvent += UIPlugin_SendMsgToUIEvent;

            // Only a non-tray start claims the tray mutex. A tray start came from an existing
            // tray.
            if (!IsTrayStart)
            {
                // Only a non-tray start tries to claim "SmartEngineTray". UIShowTray is called
                // only when this process created it, meaning no other holder existed. trayMutex keeps
                // it held.
                trayMutex = new Mutex(true, "SmartEngineTray", out oshowing);
                if (oshowing)
                {
                    SetProperties.Instance.UIShowTray();
                }
            }
            SetProperties.Instance.UIOpen();

            LogHelper.WriteLog("Application_Startup 3");
            // Runs for the life of the process. Each Set on "SmartHomeEvent" releases one wait,
            // and the home view is then shown on the UI thread. The event is opened if it already
            // exists, so that this process and others signal the same kernel object.
            var action = new Task(() =>
            {
                if (!EventWaitHandle.TryOpenExisting("SmartHomeEvent", out eventShowHome))
                {
                    eventShowHome = new EventWaitHandle(false, EventResetMode.AutoReset,
                        "SmartHomeEvent");
                }

                while (eventShowHome.WaitOne())
                {
                    try
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            LogHelper.Info("SmartHomeEvent call show Homeview");
                            ShowHome();
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }
            });
            action.Start();
            // Same pattern as the show-home task. A signal on "SmartEngineUnstallEvent" resets the
            // panels and ends the process.
            var taskUnstall = new Task(delegate
            {
                if (!EventWaitHandle.TryOpenExisting("SmartEngineUnstallEvent", out eventUnstall))
                {
                    eventUnstall = new EventWaitHandle(false, EventResetMode.AutoReset,
                        "SmartEngineUnstallEvent");
                }

                while (eventUnstall.WaitOne())
                {
                    try
                    {
                        Dispatcher.Invoke(delegate
                        {
                            LogHelper.Info("SmartEngineUnstallEvent");
                            UnstallSmartEngine();
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }
            });
            taskUnstall.Start();
            // After a hand-off, the saved command line replaces this process's own arguments. It
            // is then cleared so that a later /servicerun start does not replay it.
            if (Environment.CommandLine.Contains("/servicerun"))
            {
                var str = EvritraBusiness.GetInstance().GetConfigImlStr("commandLine", "");
                if (!string.IsNullOrEmpty(str))
                {
                    args = EvritraBusiness.CmdSplit(str);
                }
                EvritraBusiness.GetInstance().SaveConfigIml("commandLine", "");
            }
            // Handles only the arguments at positions 1 and 2 that contain "=".
            ShowHomeCmdDispatcher(args);
            GCClean_Init();
            // A tray start has no splash, so the home view is brought forward here.
            if (IsTrayStart)
            {
                ShowHome();
            }

            _is_start_up = true;
            LogHelper.WriteLog("end Application_Startup");
        }

        /// <summary>
        /// Messages raised through LPCMsgHelper. For the two flag messages, any payload containing
        /// "true" counts as true.
        /// </summary>
        private void UIPlugin_SendMsgToUIEvent(string msg, string protobuf)
        {
            if (msg == "showHomeCmd")
            {
                ShowHomeCmdDispatcher(protobuf);
                return;
            }
            if (msg == "ability")
            {
                SetProperties.Instance.GetPluginCapability();
                return;
            }
            if (msg == "setHomeMask")
            {
                SetHomeMask(protobuf.Contains("true"));
                return;
            }
            if (msg == "setHomeBordeLoading")
            {
                SetHomeBordeLoading(protobuf.Contains("true"));
            }
        }

        /// <summary>
        /// Runs in the second process, which forwards its arguments and exits. A plain relaunch has
        /// only the executable path. That path exists and the array length is 1, so the running
        /// instance shows its home view.
        /// </summary>
        private void CallEvent(string[] cmds)
        {
            foreach (string cmd in cmds)
            {
                var text = cmd.ToUpper();
                if (text == "SHOWHOME" || text == "-SHOWHOME" || text == "/SHOWHOME" || text == "TRAYSTARTUP" ||
                    (File.Exists(text) && cmds.Length <= 1))
                {
                    TriggerShowHomeEvent();
                }

                // An uninstall argument skips the page test for that argument.
                if (text == "UNINSTALL" || text == "-UNINSTALL" || text == "/UNINSTALL")
                {
                    TriggerUnstallEvent();
                    continue;
                }

                // Any argument of the form KEY=VALUE whose key contains "PAGE" is passed,
                // upper-cased, to SetProperties.HomeCmd. The 100 ms pause spaces successive
                // commands.
                if (text.Contains("=") && text.Split('=')[0].ToUpper().Contains("PAGE"))
                {
                    SetProperties.Instance.HomeCmd(text);
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Does nothing when no instance has created the event yet.
        /// </summary>
        private void TriggerShowHomeEvent()
        {
            if (EventWaitHandle.TryOpenExisting("SmartHomeEvent", out var eventShowHome))
            {
                eventShowHome.Set();
            }
        }

        private void TriggerUnstallEvent()
        {
            if (EventWaitHandle.TryOpenExisting("SmartEngineUnstallEvent", out var eventUnstall))
            {
                eventUnstall.Set();
            }
        }

        /// <summary>
        /// Invoke runs the body synchronously on the UI thread, so the caller waits until the
        /// message has been applied. Named actions are handled first. Any other action is treated
        /// as a plugin id that receives data as its status.
        /// </summary>
        private void SeCallBack(string action, string data, ref StringBuilder sb)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    // Messages with empty data are dropped before any action is considered.
                    if (string.IsNullOrEmpty(data))
                    {
                        return;
                    }

                    LogHelper.Info($"callback proto ... {action} = {data}");
                    switch (action)
                    {
                        case "ability":
                            {
                                var scenePlugin = UIConfig.ControlManager.Instance.GetUIPlugin("F0900");
                                if (scenePlugin != null)
                                {
                                    LogHelper.Info("set " + action);
                                    // The scene plugin receives the ability array wrapped by
                                    // TransmitMsgToScene. The raw string then goes through the
                                    // full ability update.
                                    scenePlugin.SetPluginStatus(TransmitMsgToScene(data));
                                }
                                GetHostPluginResult(data);
                                return;
                            }

                        case "showHome":
                            ShowHome();
                            return;
                        case "homeCmd":
                            ShowHomeCmdDispatcher(data);
                            return;

                        case "init_completed":
                            LogHelper.Info(data + ": InitCompleted");
                            SetProperties.Instance.GetPluginCapability();
                            return;
                        case "scene_state":
                            {
                                var scenePlugin = UIConfig.ControlManager.Instance.GetUIPlugin("F0900");
                                if (scenePlugin != null)
                                {
                                    LogHelper.Info("set " + action);
                                    scenePlugin.SetPluginStatus(data);
                                }
                                return;
                            }

                        // For the three gesture actions, data is only logged.
                        case "tof_left":
                        case "tof_right":
                        case "tof_click":
                            {
                                var gesturePlugin = UIConfig.ControlManager.Instance.GetUIPlugin("F4004");
                                if (gesturePlugin != null)
                                {
                                    LogHelper.Info("set " + action + " status = " + data);
                                    // The gesture is the action itself.
                                    gesturePlugin.SetPluginStatus(action);
                                }
                                return;
                            }
                    }

                    var actionPlugin = UIConfig.ControlManager.Instance.GetUIPlugin(action);
                    if (actionPlugin != null)
                    {
                        LogHelper.Info("set " + action);
                        actionPlugin.SetPluginStatus(data);
                        return;
                    }

                    // Reached when the action is neither a named case nor a known plugin id.
                    LogHelper.Info("not has " + action + " Control, Set Status Error:");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("SeCallBack error: " + ex.Message);
                }
            }));
        }


        /// <summary>
        /// Returns an empty string when the key is missing or not a JSON string. For example,
        /// {"id":5} gives "".
        /// </summary>
        private string json_string(JToken json, string key)
        {
            var jToken = json[key];
            if (jToken != null && jToken.Type == JTokenType.String)
            {
                return jToken.Value<string>();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when the key is missing or not a JSON integer. A value of "1" (a string) or
        /// 1.0 therefore counts as disabled wherever the result is compared with 1.
        /// </summary>
        private int json_int(JToken json, string key)
        {
            var jToken = json[key];
            if (jToken != null && jToken.Type == JTokenType.Integer)
            {
                return jToken.Value<int>();
            }

            return 0;
        }

        /// <summary>
        /// 优先加载缓存里面获取到的插件结果.
        /// </summary>
        private void GetCacheHostPluginResult(string capstr)
        {
            // The text "null" in any casing is treated like a missing cache and replaced by a
            // single default entry.
            if (string.IsNullOrEmpty(capstr) || capstr?.ToUpper() == "NULL")
            {
                LogHelper.Info("first run smartengineui, ability cache is null");
                capstr = "[{\"ability\":1,\"id\":\"F0900\",\"items\":{\"F0900\":2}}]";
            }

            LogHelper.Info("Begin load cache ability: " + capstr);
            try
            {
                var array = JArray.Parse(capstr);
                // Each element must be a JSON object. Any other element throws, and the catch
                // below logs it.
                foreach (JObject jAbility in array)
                {
                    var id = json_string(jAbility, "id");
                    var ability = json_int(jAbility, "ability");
                    // items is kept as JSON text, or null when the entry has no items.
                    var items = jAbility["items"]?.ToString();
                    //设置能力
                    UIConfig.ControlManager.Instance.AddAbility(id, ability, items);
                }

                // The plugin list is built from the cache only while nothing is selected in the
                // menu. The first entry is then selected.
                if (HomeView.homeview.lbx_menu1.SelectedIndex == -1)
                {
                    var currentShowModuleId = HomeViewModel.Instance?.CurrentShowModuleId;
                    //缓存的集合页添加对应的模块列表
                    UIConfig.ControlManager.Instance.Capstr = capstr;
                    UIConfig.ControlManager.Instance.GetUIPlugins_Startup();
                    HomeView.homeview.lbx_menu1.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Error GetHostPluginResult");
                LogHelper.Error(ex);
            }
        }



        /// <summary>
        /// 获取移动端的功能集合.
        /// allability
        /// 0 能力没有初始化
        /// 1 能力初始化完成，要弹出home
        /// 2 能力初始化完成，但不来自用户点击logo图标处理窗口显隐
        /// </summary>
        /// <param name="capstr">功能列表</param>
        private void GetHostPluginResult(string capstr)
        {
            // Gatekeeper for live ability strings. After the first live response, a string
            // identical to the cache returns early. So does one whose enabled ids match
            // cacheIdList, even if its items or order differ, and such a string is not written to
            // the cache.
            bool bAbilityChanged;
            // Only this exact text is skipped here. Other forms of null reach the parse in
            // CheckAbilityUpdate.
            if (capstr == "null\n")
            {
                return;
            }
            LogHelper.Info(string.Format("Begin update ability..0 {0}", abilityResponse));
            if (abilityCache == capstr && abilityResponse)
            {
                return;
            }
            LogHelper.Info("Begin update ability..1");
            // A parse failure here propagates to the caller. From SeCallBack, it is caught and
            // logged there.
            bAbilityChanged = CheckAbilityUpdate(capstr);
            if (!bAbilityChanged && abilityResponse)
            {
                return;
            }
            LogHelper.Info(string.Format("Begin update ability..2 {0}", bAbilityChanged));
            if(abilityCache != capstr)
            {
                // The registry, abilityCache and cacheIdList are updated before the UI work, so
                // that the next call compares against the new set.
                RegistryHelper.Instance.UpdateAbilityCache(capstr);
                abilityCache = capstr;
                cacheIdList = GetAbilityIdList(capstr);
            }
            abilityResponse = true;
            // Queued rather than run inline. Calls from SeCallBack are already on the UI thread,
            // so this body runs after the current callback returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(capstr) || capstr?.ToUpper() == "NULL")
                    {
                        return;
                    }
                    var array = JArray.Parse(capstr);
                    foreach (JObject jAbility in array)
                    {
                        var id = json_string(jAbility, "id");
                        var ability = json_int(jAbility, "ability");
                        var items = jAbility["items"]?.ToString();
                        LogHelper.WriteLog($"plugin = {id}; ability = {ability}; abilitys = {items}");
                        UIConfig.ControlManager.Instance.AddAbility(id, ability, items);
                        var iuiplugin = UIConfig.ControlManager.Instance.GetUIPlugin(id);
                        // The panels that show their state from the items text receive it as
                        // capability; the colour panel the whole entry, for its colortype.
                        if (iuiplugin != null && (id == "F4004" || id == "F3002" || id == "F2003" || id == "F2001" || id == "F2004" || id == "F4002" || id == "F4007"))
                        {
                            iuiplugin.SetCapability(id == "F2003" ? jAbility.ToString() : items);
                        }
                    }
                    // Rebuilds when nothing is selected, when the enabled set changed, or on the
                    // first live update. The module shown before the rebuild is reopened
                    // afterwards.
                    if (HomeView.homeview.lbx_menu1.SelectedIndex == -1 | bAbilityChanged | m_is_first_open)
                    {
                        var currentShowModuleId = HomeViewModel.Instance?.CurrentShowModuleId;
                        UIConfig.ControlManager.Instance.GetUIPlugins();
                        HomeView.homeview.lbx_menu1.SelectedIndex = 0;
                        if (!string.IsNullOrEmpty(currentShowModuleId))
                        {
                            HomeView.homeview?.TryOpenPage(0, currentShowModuleId);
                        }

                        m_is_first_open = false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("Error GetHostPluginResult");
                    LogHelper.Error(ex);
                }
            }));
        }

        /// <summary>
        /// ability能力检查
        /// </summary>
        /// <param name="newCapstr">newCapstr</param>
        /// <returns></returns>
        private bool CheckAbilityUpdate(string newCapstr)
        {
            // Counts ids whose enabled state differs from cacheIdList, looking only at ids present
            // in the new array. With cache [A, B], the input [{A:1},{C:1}] gives 1 and returns
            // true. [{A:1}] alone gives 0, because B's absence is not counted.
            var array = JArray.Parse(newCapstr);
            var changedNum = 0;
            foreach (JObject jAbility in array)
            {
                var id = json_string(jAbility, "id");
                var enabled = json_int(jAbility, "ability") == 1;
                if (!enabled && cacheIdList.Contains(id))
                {
                    changedNum++;
                    LogHelper.WriteLog("Ability lose " + id);
                }
                else if (enabled && !cacheIdList.Contains(id))
                {
                    changedNum++;
                    LogHelper.WriteLog("Ability new find " + id);
                }
            }
            if(changedNum > 0)
            {
                LogHelper.WriteLog("Ability find new features begin update...");
                return true;
            }
            else
            {
                LogHelper.WriteLog("Ability Not find new features");
                return false;
            }
        }

        /// <summary>
        /// When the view is showing, setting Topmost to true and then back to false brings it to
        /// the front without leaving it pinned on top.
        /// </summary>
        private void ShowHome()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                if (HomeView.homeview == null || !HomeView.homeview.currentIsShow)
                {
                    HomeView.homeview.SetExitLoadingAction(exitLoadingAction);
                    HomeView.homeview.Show();
                }
                else
                {
                    HomeView.homeview.WindowState = WindowState.Normal;
                    HomeView.homeview.Topmost = true;
                    HomeView.homeview.Show();
                    HomeView.homeview.Topmost = false;
                }
            }));
        }

        /// <summary>
        /// Like startup, a /servicerun start checks the saved command line instead of its own. The
        /// saved value is only read here and is cleared later in Application_Startup.
        /// </summary>
        private bool UnInstanllCheck()
        {
            var isUninstall = false;
            var array = Environment.GetCommandLineArgs();
            if (Environment.CommandLine.Contains("/servicerun"))
            {
                var str = EvritraBusiness.GetInstance().GetConfigImlStr("commandLine", "");
                if (!string.IsNullOrEmpty(str))
                {
                    array = EvritraBusiness.CmdSplit(str);
                }
            }
            // Every argument is checked, including the executable path at index 0,
            // case-insensitively, against the three uninstall spellings.
            for (var i = 0; i < array.Length; i++)
            {
                var arg = array[i].ToUpper();
                if (arg == "UNINSTALL" || arg == "-UNINSTALL" || arg == "/UNINSTALL")
                {
                    isUninstall = true;
                    UIConfig.ControlManager.Instance.ResetControl();
                    return isUninstall;
                }
            }

            return isUninstall;
        }

        /// <summary>
        /// A later "SmartAssist.exe UNINSTALL": this instance resets the panels as its own
        /// uninstall check does, tells the service and exits.
        /// </summary>
        private void UnstallSmartEngine()
        {
            UIConfig.ControlManager.Instance.ResetControl();
            SetProperties.Instance.UIClose();
            Environment.Exit(0);
        }

        //处理应用启动前的启动页面
        private void ShowHomeCmdDispatcher(string[] cmds)
        {
            // Index 0 is the executable path, so only the first two real arguments are considered.
            // Later ones are ignored.
            if (cmds.Length > 1)
            {
                LogHelper.WriteLog("执行 cmd " + cmds[1]);
                if (cmds[1].Contains("="))
                {
                    ShowHomeCmdDispatcher(cmds[1]);
                }
            }

            if (cmds.Length > 2 && cmds[2].Contains("="))
            {
                ShowHomeCmdDispatcher(cmds[2]);
            }
        }

        private void ShowHomeCmdDispatcher(string cmd)
        {
            try
            {
                // The whole argument is upper-cased, so the module id passed on is upper-case. For
                // example, "/page=abc" opens "ABC".
                cmd = cmd.ToUpper();
                if (cmd.StartsWith("PAGE=") || cmd.StartsWith("-PAGE=") || cmd.StartsWith("--PAGE=") || cmd.StartsWith("/PAGE="))
                {
                    //处理启动应用 指定页面
                    var cmds = cmd.Split('=');
                    LogHelper.Info("ShowHomeCmdDispatcher1 " + cmds[1]);

                    // Off the calling thread: the page is opened through the dispatcher, and then
                    // the show-home event wakes the listening task so that the window comes
                    // forward.
                    new Task(() =>
                    {
                        OpenPage(cmds[1]);
                        TriggerShowHomeEvent();
                    }).Start();
                }
                else if (cmd.StartsWith("--CHANNEL"))
                {
                    // "--CHANNEL" without "=" is ignored. Otherwise the value after the first "="
                    // is recorded as a click event.
                    string[] s = cmd.Split('=');
                    if (s.Length > 1)
                    {
                        LogHelper.Info("ShowHomeCmdDispatcher1 " + s[1]);
                        string str_channel = s[1];
                        BigDataMethod.clickEvent(HomeViewBigData.C启用渠道, "channel", str_channel);
                    }
                    
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 提取固件返回的ability整理为插件ID列表
        /// </summary>
        /// <param name="ability">ability</param>
        /// <returns></returns>
        private List<string> GetAbilityIdList(string ability)
        {
            // Returns the ids with ability 1, in array order. For example,
            // [{"id":"A","ability":1},{"id":"B","ability":0}] gives ["A"], and a repeated enabled
            // id appears twice. An empty string or the exact text "null\n" gives an empty list.
            var idList = new List<string>();
            if (string.IsNullOrEmpty(ability)) return idList;
            if (ability.Equals("null\n")) return idList;

            var array = JArray.Parse(ability);
            foreach (JObject jAbility in array)
            {
                var enabled = json_int(jAbility, "ability") == 1;
                var id = json_string(jAbility, "id");
                if (enabled)
                {
                    idList.Add(id);
                } 
            }
            return idList;
        }

        private void OpenPage(string moduleId)
        {
            // Uses index 0, the same menu entry that the ability rebuild selects.
            Dispatcher.Invoke((Action)(() => { HomeView.homeview.TryOpenPage(0, moduleId); }));
        }

        //设置全屏遮罩
        private void SetHomeMask(bool b)
        {
            Dispatcher.Invoke((Action)(() => { HomeView.homeview.SetMask(b); }));
        }

        public void SetHomeBordeLoading(bool b)
        {
            Dispatcher.Invoke((Action)(() => { HomeView.homeview.SetBordeLoading(b); }));
        }

        /// <summary>
        /// Counts only processes with that name that have a main window. Processes without a window
        /// handle do not count.
        /// </summary>
        public bool GetLFHStart()
        {
            bool findLFH = false;
            LogHelper.WriteLog("checked LFHWinClient window");
            var lfh = Process.GetProcessesByName("LFHWinClient");
            // GetProcessesByName returns an empty array when no process matches.
            if (lfh != null && lfh.Length > 0)
            {
                foreach (var process in lfh)
                {
                    if (process?.MainWindowHandle != IntPtr.Zero)
                    {
                        LogHelper.WriteLog("lfh process is start, to enable smart engine");
                        findLFH = true;
                        break;
                    }
                }
            }
            else
            {
                findLFH = false;
            }
            return findLFH;
        }

        /// <summary>
        /// 弯折机器，且加载预装服务插件
        /// </summary>
        /// <param name="isListener"></param>
        private void StartListenerLFHProcess(bool isListener)
        {
            // Only on machines flagged by WhitelistTool. A WMI query polled every second reports
            // each new Win32_Process.
            if(isListener)
            {
                var createWatcher = new WqlEventQuery("__InstanceCreationEvent",
                TimeSpan.FromSeconds(1.0),
                "TargetInstance ISA 'Win32_Process'");

                var createMonitor = new ManagementEventWatcher(createWatcher);

                createMonitor.EventArrived += (sender, e) =>
                {
                    try
                    {
                        //创建进程的回调,弯折机器需要禁用smartengine
                        var wmiEvent = (ManagementBaseObject)e.NewEvent;
                        var process = (ManagementBaseObject)wmiEvent["TargetInstance"];
                        if (process != null)
                        {

                            // When the matching executable starts and any of its processes has a
                            // main window, the home view is closed on the watcher's event.
                            if (process["Name"]?.ToString() == "LFHWinClient.exe")
                            {
                                var lfhProcs =
                                    Process.GetProcessesByName("LFHWinClient");
                                var lfhs = lfhProcs.Where(s => s.MainWindowHandle != IntPtr.Zero);
                                if (lfhs != null && lfhs.Count() > 0)
                                {
                                    try
                                    {

                                        HomeView.homeview?.Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.Error(ex);
                                    }

                                    LogHelper.Info("LFHWinClient.exe is start, stop create monitor, start close monitor");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                };
                Console.WriteLine("start SmartAssist.exe create monitor");
                createMonitor?.Start();
            }
        }

        /// <summary>
        /// 检查服务
        /// </summary>
        private void StartSmartServiceCheck()
        {
            // At most two attempts. A found service is started if it is not running, and the
            // method returns without waiting for it. If the service is not found,
            // EvritraSmartService.exe /service is launched from the executable folder and waited
            // on for up to 4 s before the services are scanned again.
            var findService = false;
            // Each failed scan launches the service executable once more, so it is launched at
            // most twice.
            var retryTimes = 0;
            while (retryTimes < 2)
            {
                var scs = ServiceController.GetServices();
                foreach (var sc in scs)
                {
                    if (sc.ServiceName == "EvritraSmartService")
                    {
                        findService = true;
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            sc.Start();
                            // Leaves the scan after asking a stopped service to start. findService
                            // is true, so the method returns on the next check.
                            break;
                        }
                    }
                }

                if (!findService)
                {
                    var path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                    path = Path.Combine(path, "EvritraSmartService.exe");
                    ProcessStartInfo sinfo = new ProcessStartInfo();
                  
                    sinfo.WorkingDirectory = Environment.CurrentDirectory;
                    sinfo.FileName = path;
                    sinfo.Arguments = "/service";
                    sinfo.UseShellExecute = true;

                    Process p = new Process();
                    p.StartInfo = sinfo;
                    p.Start();
                    // The wait ends early if the launched process exits. A process that is still
                    // running after 4 s is left running.
                    p.WaitForExit(4000);
                    retryTimes++;
                    continue;
                }
                else
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Wraps the ability array as {"cmd":"allability","allability":[...]}. Text that isn't a
        /// JSON array is logged and yields an empty string, which the caller still passes to the
        /// scene plugin.
        /// </summary>
        private string TransmitMsgToScene(string abilityStr)
        {
            try
            {
                var array = JArray.Parse(abilityStr);
                var jobject = new JObject();
                jobject.Add("cmd", "allability");
                jobject.Add("allability", array);
                return jobject.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("transmit ability msg error:" + abilityStr);
                LogHelper.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// 添加主线程未处理异常捕获,有异常时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The exception and its inner exception are logged before the UI-close notice is sent.
            LogHelper.Info(e.Exception.Message + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                LogHelper.Info(e.Exception.InnerException.Message + e.Exception.InnerException.StackTrace);
            }
            try
            {
                SetProperties.Instance.UIClose();
            }
            catch { }

            //防止崩溃后弹窗
            e.Handled = true;
            // Marking the exception handled keeps the process alive after startup. Before startup
            // finishes, the process exits with -1.
            if (!_is_start_up)
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Synchronous send: the call returns only after the receiving window has processed the
        /// message.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Used with a null class name, so it finds a top-level window only by its title.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Passing -1 for both sizes asks Windows to trim the process working set as far as it can.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(int hProcess, int dwMinimumWorkingSetSize,
            int dwMaximumWorkingSetSize);

        //发送关闭loading
        public static void s_send_close()
        {
            // Tells the tray's hidden window to stop its loading indicator. If the window isn't
            // found, the method logs and returns.
            var parentWnd = new IntPtr(0);
            parentWnd = FindWindow(null, "smart_engine_tray_blank");
            if (parentWnd == IntPtr.Zero)
            {
                LogHelper.WriteLog("ParenthWnd is IntPtr.Zero");
                return;
            }

            var str = "stop";
            var bytes = Encoding.Default.GetBytes(str);
            var len = bytes.Length;
            COPYDATASTRUCT cdata;
            cdata.dwData = (IntPtr)0;

            // cbData is the byte count in the system ANSI code page plus one for a terminator. For
            // "stop", that is 4 + 1 = 5.
            cdata.cbData = len + 1;
            cdata.lpData = str;
          
            SendMessage(parentWnd, WM_COPYDATA, IntPtr.Zero, ref cdata);
        }

        /// <summary>
        /// Same exchange as s_send_close, with "loading" as the text, so cbData is 7 + 1 = 8.
        /// </summary>
        public static void s_send_loading()
        {
            var parentWnd = new IntPtr(0);
            parentWnd = FindWindow(null, "smart_engine_tray_blank");
            if (parentWnd == IntPtr.Zero)
            {
                LogHelper.WriteLog("ParenthWnd is IntPtr.Zero");
                return;
            }

            var str = "loading";
            var bytes = Encoding.Default.GetBytes(str);
            var len = bytes.Length;
            COPYDATASTRUCT cdata;
            cdata.dwData = (IntPtr)0;

            cdata.cbData = len + 1;
            cdata.lpData = str;

            SendMessage(parentWnd, WM_COPYDATA, IntPtr.Zero, ref cdata);
        }

        /// <summary>
        /// Same exchange with "ShowHome", so cbData is 8 + 1 = 9. CallServiceRunSelf uses this to
        /// ask an existing tray to show the home view.
        /// </summary>
        private static void s_send_start_home()
        {
            var parentWnd = new IntPtr(0);
            parentWnd = FindWindow(null, "smart_engine_tray_blank");
            if (parentWnd == IntPtr.Zero)
            {
                LogHelper.WriteLog("ParenthWnd is IntPtr.Zero");
                return;
            }

            var str = "ShowHome";
            var bytes = Encoding.Default.GetBytes(str);
            var len = bytes.Length;
            COPYDATASTRUCT cdata;
            cdata.dwData = (IntPtr)0;

            cdata.cbData = len + 1;
            cdata.lpData = str;

            SendMessage(parentWnd, WM_COPYDATA, IntPtr.Zero, ref cdata);
        }

        #region "GC"

        /// <summary>
        /// Runs only on the first call. A 60 s timer ticks on the UI thread, and one extra trim
        /// runs on a pool thread 3 s after start.
        /// </summary>
        private void GCClean_Init()
        {
            if (timerGC == null)
            {
                timerGC = new DispatcherTimer();
                timerGC.Tick += GCClean_Tick;
                timerGC.Interval = TimeSpan.FromSeconds(60);
                timerGC.Start();
                Task.Delay(3000).ContinueWith(t => RunGCClean());
            }
        }

        /// <summary>
        /// Queues a background-priority trim on the dispatcher and also runs one directly on this
        /// tick.
        /// </summary>
        private void GCClean_Tick(object sender, EventArgs e)
        {
            var runGCCleanFunc = new Action(RunGCClean);
            this.Dispatcher.BeginInvoke(runGCCleanFunc, DispatcherPriority.Background);
            RunGCClean();
        }

        /// <summary>
        /// A full collection first, then the working-set trim. Any failure is logged and ignored,
        /// so a tick never throws.
        /// </summary>
        public static void RunGCClean()
        {
            try
            {
                GC.Collect();
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle.ToInt32(), -1, -1);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
        }

        #endregion
    }
}
