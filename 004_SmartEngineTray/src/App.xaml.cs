/*
 * Runs the tray process. Startup quits if another tray runs in this session; otherwise it builds
 * the notify icon, a hidden window that takes WM_COPYDATA text from SmartAssist and SmartKey, and
 * a registration with the service agent. Service callbacks are queued onto the UI thread and
 * dispatched by action name to small windows. The splash in LaunchingView.WinAnimation is shared:
 * ShowHome creates it, and the copy-data commands end it.
 */
using Common_Define.Device;
using Newtonsoft.Json.Linq;
using PluginAPI;
using SmartEngineTray.Views;
using SmartEngineTray.Views.Controls;
using SmartEngineTray.Views.GPUWindows;
using SmartEngineTray.Views.Windows;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Application = System.Windows.Application;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace SmartEngineTray
{
    /// <summary>
    /// 托盘程序：托盘图标，SmartAssist/SmartKey 的 WM_COPYDATA 窗口，服务要求显示的各个小窗口
    /// </summary>
    public partial class App : Application
    {
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Matches the native COPYDATASTRUCT layout; only lpData is read, and cbData and dwData are
        /// ignored.
        /// </summary>
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Static, so the handle stays open for the whole run of the tray.
        /// </summary>
        private static Mutex _mutex;
        private static NotifyIcon _notifyIcon;
        private Window _blankWindow;
        private QuitMessage _quitMessage;
        private LFHMessage _lfhMessage;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Logging is set up first because every later step writes to the log.
            LogHelper.InitLog("SmartEngineTray_Log");
            bool createdNew;
            // SmartAssist holds "SmartEngineTray" too while it runs, so only another tray
            // process in this session (as the mutex is per session) means a tray is running.
            _mutex = new Mutex(true, "SmartEngineTray", out createdNew);
            int session = Process.GetCurrentProcess().SessionId;
            // When createdNew is false, this process only opened the mutex and does not own it.
            // The count includes this process, so more than one means another tray is running.
            // Example: tray A in session 1 and a new tray B give a count of 2, and B quits; a
            // mutex held only by SmartAssist gives 1, and B goes on.
            if (!createdNew && Process.GetProcessesByName("SmartEngineTray").Count(p => p.SessionId == session) > 1)
            {
                LogHelper.WriteLog("SmartEngineTray is running");
                // Shutdown does not end this handler; the return is what stops the icon and window
                // from being made.
                Shutdown();
                return;
            }

            _notifyIcon = new NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName),
                Text = "智能引擎",
                ContextMenu = new System.Windows.Forms.ContextMenu(new[]
                {
                    new System.Windows.Forms.MenuItem("打开智能引擎", (s, args) => ShowHome()),
                    new System.Windows.Forms.MenuItem("退出", (s, args) => ShowQuitMessage())
                }),
                Visible = true
            };
            _notifyIcon.DoubleClick += (s, args) => ShowHome();
            GCClean.Instance.GCClean_Init(Dispatcher, _notifyIcon);

            CreateBlankWindow();

            // The result is only logged. Startup finishes whatever it is, and SeCallBack receives
            // the service's messages.
            int ret = SESyncAgentHelper.Instance.RegisterClient((int)PCMMessageModule.PcmMessageModuleAssisttray, SeCallBack);
            LogHelper.WriteLog("SmartEngineTray register agent = " + ret);
        }

        /// <summary>
        /// The hidden window SmartAssist and SmartKey find by its title and send WM_COPYDATA to.
        /// </summary>
        private void CreateBlankWindow()
        {
            _blankWindow = new Window
            {
                Title = "smart_engine_tray_blank",
                Width = 0,
                Height = 0,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            // EnsureHandle creates the Win32 window without showing it, so the window stays
            // invisible yet can receive messages.
            IntPtr handle = new WindowInteropHelper(_blankWindow).EnsureHandle();
            // The hook sees each message to that window before WPF handles it.
            HwndSource.FromHwnd(handle).AddHook(BlankWindowProc);
        }

        /// <summary>
        /// "ShowHome" opens the main window; "loading" keeps the splash another 5 s while
        /// SmartAssist loads; "stop" closes it.
        /// </summary>
        private IntPtr BlankWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_COPYDATA)
            {
                return IntPtr.Zero;
            }
            // lParam points at the sender's COPYDATASTRUCT, which is valid only while this message
            // is handled. The text is read as ANSI up to its first NUL, so the sender must end it
            // with one.
            COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            string text = Marshal.PtrToStringAnsi(data.lpData);
            LogHelper.WriteLog("SmartEngineTray WM_COPYDATA " + text);
            // Unknown text is logged, ignored and still marked handled.
            switch (text)
            {
                case "ShowHome":
                    ShowHome();
                    break;
                case "loading":
                    // With no splash open, loading and stop do nothing.
                    if (LaunchingView.WinAnimation != null)
                    {
                        LaunchingView.WinAnimation.SEIsLoading = false;
                    }
                    break;
                case "stop":
                    LaunchingView.WinAnimation?.LaunchingViewClose();
                    break;
            }
            handled = true;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Starts SmartAssist from the tray (a running one shows its window and sends no "stop"),
        /// behind the splash only when its "SmartAssist" mutex is not there yet; a copy that hands
        /// its start on to the tray has let it go.
        /// </summary>
        private void ShowHome()
        {
            try
            {
                // TryOpenExisting only tests whether the mutex exists. The handle is disposed at
                // once because a held handle would keep the named mutex alive after SmartAssist
                // quits, and later checks would report it running.
                bool running = Mutex.TryOpenExisting("SmartAssist", out Mutex assist);
                assist?.Dispose();
                // Started on every call with the argument TrayStartUp, whether or not a copy
                // already runs.
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartAssist.exe"), "TrayStartUp");
                // Example: with no SmartAssist mutex and no splash, a new splash is shown; a
                // running copy, or a splash already open, shows none.
                if (!running && LaunchingView.WinAnimation == null)
                {
                    LaunchingView.WinAnimation = new LaunchingView();
                    LaunchingView.WinAnimation.Show();
                }
            }
            catch (Exception ex)
            {
                // If Process.Start throws, no splash is made, since the exception comes first.
                LogHelper.Error(ex);
            }
        }

        private void ShowQuitMessage()
        {
            if (_quitMessage == null)
            {
                _quitMessage = new QuitMessage();
            }
            _quitMessage.ShowMessage();
        }

        /// <summary>
        /// The service's messages to the tray, each opening its window on the UI thread.
        /// </summary>
        private void SeCallBack(string action, string data, ref StringBuilder sbresp)
        {
            // BeginInvoke queues the work on the UI thread, which the windows need, and returns at
            // once; nothing is written to sbresp.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Caught here so a bad payload, e.g. invalid JSON, is only logged instead of
                // reaching the dispatcher.
                try
                {
                    LogHelper.WriteLog($"SmartEngineTray callback {action} = {data}");
                    ShowServiceWindow(action, data);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }));
        }

        private void ShowServiceWindow(string action, string data)
        {
            switch (action)
            {
                case "sr_ok":
                case "sr_power_status":
                case "sr_cputhermal_status":
                case "sr_itsmode_status":
                    ShowSROSD(action, data);
                    break;
                case "get_app_run_gpu_tray":
                    ShowGPUProcesses(data);
                    break;
                case "ap_switch_msg_window":
                    ShowAPSwitch(data);
                    break;
                case "power_battery_tips":
                    // A new tips window is made only when none exists or the last one is no longer
                    // shown, so repeats don't stack.
                    if (PowerBatteryTips.PowerBatteryTipsWin == null || !PowerBatteryTips.PowerBatteryTipsWin.IsShow)
                    {
                        PowerBatteryTips.PowerBatteryTipsWin = new PowerBatteryTips();
                        PowerBatteryTips.PowerBatteryTipsWin.ShowMessage();
                    }
                    break;
                case "warn_windows":
                    // WarnWindows and TouchPadOSD are built anew each time, so repeated messages
                    // open further windows.
                    new WarnWindows().Show();
                    break;
                case "touch_pad_osd":
                    new TouchPadOSD().Show();
                    break;
                case "lfh_message":
                    if (_lfhMessage == null)
                    {
                        _lfhMessage = new LFHMessage();
                    }
                    _lfhMessage.ShowMessage();
                    break;
            }
        }

        /// <summary>
        /// The super-resolution notice in a corner of the work area ({"pos":n,"showwing":0|1},
        /// by default bottom right with its wing), closed when its animation has run.
        /// </summary>
        private void ShowSROSD(string osdCmd, string data)
        {
            // Empty or null data gives the defaults; invalid JSON throws and is logged by
            // SeCallBack.
            JObject args = string.IsNullOrEmpty(data) ? new JObject() : JObject.Parse(data);
            // Value<int?> gives null for a missing key, which falls back to RIGHTBOTTOM. showwing
            // counts as on only when it is 1, so a missing key shows the wing and 0 or 2 hide it.
            PostionType pos = (PostionType)(args.Value<int?>("pos") ?? (int)PostionType.RIGHTBOTTOM);
            SROSDView osd = new SROSDView();
            osd.InitOSDSetting(osdCmd, pos, (args.Value<int?>("showwing") ?? 1) == 1);
            Window window = new Window
            {
                Content = osd,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = System.Windows.Media.Brushes.Transparent,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Placement waits for Loaded because ActualWidth and ActualHeight are known only after
            // layout. Only LEFTTOP and LEFTBOTTOM go left and only LEFTTOP and RIGHTTOP go to the
            // top, so any other value lands bottom right. Example: a work area of 1920x1040 from 0
            // and a 300x100 window at RIGHTBOTTOM give Left = 1920 - 300 - 10 = 1610 and Top =
            // 1040 - 100 - 10 = 930.
            window.Loaded += (s, e) =>
            {
                System.Windows.Rect area = SystemParameters.WorkArea;
                bool left = pos == PostionType.LEFTTOP || pos == PostionType.LEFTBOTTOM;
                bool top = pos == PostionType.LEFTTOP || pos == PostionType.RIGHTTOP;
                window.Left = left ? area.Left + 10 : area.Right - window.ActualWidth - 10;
                window.Top = top ? area.Top + 10 : area.Bottom - window.ActualHeight - 10;
                osd.ShowInOSD();
            };
            window.Show();
            // Each notice has its own window and timer and closes after 7 s, whatever the
            // animation does; the timer stops first, so it ticks once.
            DispatcherTimer closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(7) };
            closeTimer.Tick += (s, e) =>
            {
                closeTimer.Stop();
                window.Close();
            };
            closeTimer.Start();
        }

        /// <summary>
        /// The processes that keep the discrete GPU on; the window polls for them while shown.
        /// </summary>
        private void ShowGPUProcesses(string data)
        {
            // One window is kept in GPUProcessesWindow.Instance and reused, so new data goes to a
            // window that is already open.
            GPUProcessesWindow window = GPUProcessesWindow.Instance;
            if (window == null)
            {
                window = GPUProcessesWindow.Instance = new GPUProcessesWindow();
            }
            window.SetProcessesData(data);
            // An empty first list closes the window at once: nothing to show.
            if (GPUProcessesWindow.Instance == window && !window.IsShow)
            {
                window.ShowMessage();
            }
        }

        /// <summary>
        /// The offer to switch to a better Wi-Fi ({"nwlan":"new","owlan":"old"}), unless the
        /// user muted it for today.
        /// </summary>
        private void ShowAPSwitch(string data)
        {
            // Parse throws on empty or invalid data, which SeCallBack logs; a missing key becomes
            // an empty name.
            JObject args = JObject.Parse(data);
            APSwitchMsgWindow window = new APSwitchMsgWindow(args.Value<string>("nwlan") ?? "", args.Value<string>("owlan") ?? "");
            // The check reads the freshly built window, so it skips only when the constructor set
            // cbx_NotTip checked; the muted window is closed and never becomes Instance.
            if (window.cbx_NotTip.IsChecked == true)
            {
                window.Close();
                return;
            }
            APSwitchMsgWindow.Instance = window;
            window.ShowMessage();
        }

        /// <summary>
        /// 隐藏托盘图标
        /// </summary>
        public static void HideTray()
        {
            // Visible is set to false before Dispose so the icon leaves the notification area at
            // once.
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
            }
        }

        /// <summary>
        /// 发送消息给服务
        /// </summary>
        public static void SendMsgToServer(string msg, string proto = null)
        {
            // proto may stay null; the message always goes to the service module.
            LPCMsgHelper.Instance.SendMsgToModule(msg, proto, PCMMessageModule.PcmMessageModuleService);
        }
    }
}
