/*
 * Lists the processes whose ids arrive as JSON through SetProcessesData, showing each with its
 * executable's icon and name, and lets the user kill them before reporting back to the GPU module.
 * ShowMessage places and shows the window, then starts a background loop that sends
 * get_app_run_gpu_tray every five seconds or whenever the wait event is set. window_stuta steers
 * each incoming list: the first list decides whether the window is needed, the kill click moves to
 * a re-check, and the last state keeps the button disabled until the list is empty. CloseWin is
 * the exit used by the buttons and the empty-list cases: it sends set_dgpu_yes_tray or only logs,
 * stops the loop and clears Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Management;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using PluginAPI;
using SmartEngineTray.Helpers;

namespace SmartEngineTray.Views.GPUWindows
{
    /// <summary>
    /// GPUProcessesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GPUProcessesWindow : Window
    {
        /// <summary>
        /// Backing field for Instance; CloseWin resets it to null after closing.
        /// </summary>
        private static GPUProcessesWindow g_instance;
        /// <summary>
        /// True from ShowMessage until CloseWin.
        /// </summary>
        public bool IsShow = false;//是否显示
        /// <summary>
        /// The polling loop; it ends once the token below is cancelled.
        /// </summary>
        private Task hearsetTask;
        /// <summary>
        /// Replaced on each StartListenerNCStatus call; StopListenerNCStatus cancels it, and its
        /// token is checked once per poll.
        /// </summary>
        private CancellationTokenSource _cancelSource;
        private CancellationToken _cancelToken;
        /// <summary>
        /// Path: 1 → 2 when the first list is non-empty. 2 → 3 after the kill click. 3 → 4 when the
        /// next list is still non-empty. An empty list in 1 or 3 closes the window with switchOffDgpu true.
        /// </summary>
        private int window_stuta = 1;//1弹出窗口或者只有一个确定按钮 2关闭DGPU 3Kill进程中 4影响太大进程kill完成
        /// <summary>
        /// Processes matching the latest list; rightBtn_Click kills these, so the list is rebuilt
        /// from empty in states 2 and 4.
        /// </summary>
        private List<Process> lst_process = new List<Process>();
        /// <summary>
        /// Reused to turn the border colour string into a brush for each tile.
        /// </summary>
        private BrushConverter brushConverter = new BrushConverter();
        /// <summary>
        /// Created unsignalled; the poll loop waits on it for up to 5 s, and StopListenerNCStatus
        /// sets it so the loop wakes and sees the cancellation at once instead of after the
        /// timeout.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);

        /// <summary>
        /// Public static handle to the window; CloseWin clears it.
        /// </summary>
        public static GPUProcessesWindow Instance
        {
            get
            {
                return g_instance;
            }
            set
            {
                GPUProcessesWindow.g_instance = value;
            }
        }
        /// <summary>
        /// Scales the XAML size by the factor from AssistTool.GetScaleValue and makes it the
        /// minimum too, e.g. a 400 × 300 design at 1.5 opens at 600 × 450 and cannot be shrunk
        /// below that.
        /// </summary>
        public GPUProcessesWindow()
        {
            InitializeComponent();
            double scale = PluginAPI.AssistTool.GetScaleValue(this);
            base.MinWidth = base.Width * scale;
            base.MinHeight = base.Height * scale;
            base.Width = base.MinWidth;
            base.Height = base.MinHeight;
        }

        /// <summary>
        /// Deserializes the JSON into LstApp, then window_stuta picks the branch; states 1 and 3
        /// may advance and fall through into 2 and 4 in the same call. It touches WPF controls, so
        /// it must run on the window's thread. Any exception, including invalid JSON or a process
        /// that exits between the WMI query and GetProcessById, is only logged, which can leave the
        /// list partly rebuilt.
        /// </summary>
        public void SetProcessesData(string data)
        {
            try
            {
                LogHelper.WriteLog("ShowProcessesWindow SetProcessesData begin: " + data);
                LstApp lstApp = JsonConvert.DeserializeObject<LstApp>(data);
                // noProcess covers both a missing App and an empty array.
                bool noProcess = lstApp.App == null || lstApp.App?.Count == 0;
                textBlock_no_process.Visibility = (noProcess ? Visibility.Visible : Visibility.Collapsed);
                if (window_stuta == 1)
                {
                    LogHelper.WriteLog("ShowProcessesWindow SetProcessesData 1");
                    if (noProcess)
                    {
                        CloseWin(switchOffDgpu: true);
                        return;
                    }
                    window_stuta = 2;
                }
                if (window_stuta == 2)
                {
                    LogHelper.WriteLog("ShowProcessesWindow SetProcessesData 2");
                    // Makes the window fully opaque before the list is drawn.
                    this.Opacity = 1.0;
                    listBox.Items.Clear();
                    lst_process = new List<Process>();
                    // Only a later poll in state 2 can get here with App missing, since state 1
                    // closes on that; the list stays empty, the button shows the confirm text and
                    // window_stuta stays 2.
                    if (lstApp.App == null)
                    {
                        rightBtn.Content = "确定";
                        return;
                    }
                    // Queries every running process through WMI and keeps those whose id is in App
                    // and whose executable path exists; a process with a null path fails
                    // File.Exists and is neither shown nor killed.
                    using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select ProcessId, Name, ExecutablePath from Win32_Process"))
                    {
                        using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
                        {
                            foreach (var tp in from p in (from n in managementObjectCollection.Cast<ManagementObject>()
                                                          select new { ProcessId = (uint)n["ProcessId"], ProcessName = (string)n["Name"], ExecutablePath = (string)n["ExecutablePath"] })
                                               where lstApp.App.Contains((int)p.ProcessId) && File.Exists(p.ExecutablePath)
                                               select p)
                            {
                                ImageSource source = AssistTool.GetAssociatedIconSource(tp.ExecutablePath);
                                // lst_process and listBox are filled in the same order, one entry
                                // per match.
                                lst_process.Add(Process.GetProcessById((int)tp.ProcessId));
                                listBox.Items.Add(set_list_item(source, tp.ProcessName));
                            }
                            // Returns so a state-2 call never reaches the state 3 and 4 branches.
                            return;
                        }
                    }
                }
                // Reached on the first list after the kill click; an empty list closes and
                // switches off, otherwise the window swaps to its second text and waits with a
                // disabled button.
                if (window_stuta == 3)
                {
                    LogHelper.WriteLog("ShowProcessesWindow SetProcessesData 3");
                    if (noProcess)
                    {
                        CloseWin(switchOffDgpu: true);
                        return;
                    }
                    window_stuta = 4;
                    rightBtn.Content = "确定";
                    rightBtn.IsEnabled = false;
                    text1.Visibility = Visibility.Hidden;
                    text2.Visibility = Visibility.Visible;
                }
                if (window_stuta == 4)
                {
                    LogHelper.WriteLog("ShowProcessesWindow SetProcessesData 4");
                    listBox.Items.Clear();
                    lst_process = new List<Process>();
                    // Once every listed process is gone, the button is enabled; clicking it in
                    // state 4 closes with switchOffDgpu true.
                    if (noProcess)
                    {
                        text3.Visibility = Visibility.Hidden;
                        rightBtn.IsEnabled = true;
                        return;
                    }
                    // Stays disabled while any listed process remains, so the user cannot confirm
                    // until a later poll brings an empty list.
                    rightBtn.IsEnabled = false;
                    using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select ProcessId, Name, ExecutablePath from Win32_Process"))
                    {
                        using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
                        {
                            foreach (var tp in from p in (from n in managementObjectCollection.Cast<ManagementObject>()
                                                           select new { ProcessId = (uint)n["ProcessId"], ProcessName = (string)n["Name"], ExecutablePath = (string)n["ExecutablePath"] })
                                                where lstApp.App.Contains((int)p.ProcessId) && File.Exists(p.ExecutablePath)
                                                select p)
                            {
                                ImageSource source = AssistTool.GetAssociatedIconSource(tp.ExecutablePath);
                                lst_process.Add(Process.GetProcessById((int)tp.ProcessId));
                                listBox.Items.Add(set_list_item(source, tp.ProcessName));
                            }
                        }
                    }
                    LogHelper.WriteLog("ShowProcessesWindow SetProcessesData end");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ShowProcessesWindow SetProcessesData error,ex=" + ex.Message);
            }
        }

        /// <summary>
        /// Places the window 10 px from the right and 30 px above the bottom of the work area,
        /// shows and focuses it, then starts polling; errors are swallowed, so polling does not
        /// start if showing fails.
        /// </summary>
        public void ShowMessage()
        {
            try
            {
                Left = SystemParameters.WorkArea.Right - Width - 10d;
                Top = SystemParameters.WorkArea.Bottom - Height - 30d;
                Show();
                Activate();
                IsShow = true;
                StartListenerNCStatus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one tile: a 64 × 64 border with corner radius 32, so the icon is clipped to a
        /// circle, above the name cut to 8 characters; e.g. "chrome_helper" shows as "chrome_h..."
        /// with the full name as tooltip.
        /// </summary>
        private ListBoxItem set_list_item(ImageSource s,string str)
        {
            StackPanel stackPanel = new StackPanel();
            Border border = new Border();
            stackPanel.Margin = new Thickness(5.0, 20.0, 5.0, 20.0);
            Brush brush = (Brush)brushConverter.ConvertFromString("#979797");
            border.Width = 64.0;
            border.Height = 64.0;
            border.HorizontalAlignment = HorizontalAlignment.Center;
            border.CornerRadius = new CornerRadius(32.0);
            border.BorderThickness = new Thickness(1.0);
            border.BorderBrush = brush;
            border.Background = new ImageBrush
            {
                ImageSource = s
            };
            stackPanel.Children.Add(border);
            var tb = new TextBlock
            {
                Style = base.FindResource("BasedTextBlock") as Style,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                Text = str.Length > 8 ? (str.Substring(0, 8) + "...") : str
            };
            stackPanel.Children.Add(tb);
            return new ListBoxItem
            {
                ToolTip = str,
                Content = stackPanel,
                Width = 124.0,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
        }
        /// <summary>
        /// Closes with switchOffDgpu false, so set_dgpu_yes_tray is not sent.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWin(false);
        }
        private void rightBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In states 1 and 2, listed processes are killed except this tool's own. A process
                // that has already exited or cannot be killed is logged and the rest are still killed.
                if (window_stuta <= 2)
                {
                    foreach (Process process in lst_process)
                    {
                        try
                        {
                            LogHelper.WriteLog($"Kill ID:{process.Id}, ProcessName:{process.ProcessName}");
                            if (!WhitelistProgram(process.ProcessName + ".exe"))
                            {
                                process.Kill();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("Kill Exception:" + ex.Message);
                        }
                    }
                    // Asks for the list again at once rather than waiting up to 5 s for the loop;
                    // window_stuta = 3 makes that reply take the re-check branch.
                    SendGetApp();
                    window_stuta = 3;
                }
                else
                {
                    CloseWin(switchOffDgpu: true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Kill Exception");
            }
        }

        /// <summary>
        /// Matches by substring and case-sensitively, so any name containing one of the four
        /// entries is spared; SmartEngineHost64.exe needs its own check because it does not contain
        /// SmartEngineHost.exe.
        /// </summary>
        private bool WhitelistProgram(string name)
        {
            bool result = false;
            if (name.Contains("SmartEngineTray.exe"))
            {
                result = true;
            }
            else if (name.Contains("SmartEngineHost.exe"))
            {
                result = true;
            }
            else if (name.Contains("SmartEngineHost64.exe"))
            {
                result = true;
            }
            else if (name.Contains("SmartAssist.exe"))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Starts a Task that sends the request, waits up to 5 s or until _resetEvent is set,
        /// resets the event and repeats until the token is cancelled.
        /// </summary>
        private void StartListenerNCStatus()
        {
            _cancelSource = new CancellationTokenSource();
            _cancelToken = _cancelSource.Token;
            hearsetTask = new Task(() =>
            {
                Console.Write("线程: " + Thread.GetDomainID() + " 开始");
                while (!_cancelToken.IsCancellationRequested)
                {
                    SendGetApp();
                    _resetEvent.WaitOne(5000);
                    // Without the Reset, an earlier Set would end every following wait at once and
                    // the loop would send requests without pause.
                    _resetEvent.Reset();
                }
            }, _cancelToken);
            hearsetTask.Start();
        }
        /// <summary>
        /// Cancel comes before Set so the woken loop sees the cancellation; the empty catch covers
        /// a call before ShowMessage, when _cancelSource is still null.
        /// </summary>
        private void StopListenerNCStatus()
        {
            try
            {
                _cancelSource.Cancel();
                _resetEvent.Set();
            }
            catch
            {
            }
        }

        /// <summary>
        /// switchOffDgpu true tells the GPU module the discrete GPU may be switched off; false only logs.
        /// Either way polling stops and Instance is cleared.
        /// </summary>
        private void CloseWin(bool switchOffDgpu)
        {
            if (switchOffDgpu)
            {
                LPCMsgHelper.Instance.SendMsgToModule("set_dgpu_yes_tray", PCMMessageModule.PcmMessageModuleGpuOc);
                LogHelper.WriteLog("GPU Send Cmd set_dgpu_yes_tray");
            }
            else
            {
                LogHelper.WriteLog("DGPU click no");
            }
            // Polling stops before Close so no further request is sent for a closed window.
            StopListenerNCStatus();
            IsShow = false;
            Close();
            GPUProcessesWindow.Instance = null;
        }

        /// <summary>
        /// Used both by the poll loop and right after the kill click.
        /// </summary>
        private void SendGetApp()
        {
            LPCMsgHelper.Instance.SendMsgToModule("get_app_run_gpu_tray", PCMMessageModule.PcmMessageModuleGpuOc);
            LogHelper.WriteLog("GPU Send Cmd get_app_run_gpu_tray");
        }

        /// <summary>
        /// Lets the window be dragged by its grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }

    /// <summary>
    /// JSON shape read by SetProcessesData: App holds process ids; Cmd is not read in this class.
    /// </summary>
    public class LstApp
    {
        public string Cmd
        {
            get;
            set;
        }

        public List<int> App
        {
            get;
            set;
        }
    }
}
