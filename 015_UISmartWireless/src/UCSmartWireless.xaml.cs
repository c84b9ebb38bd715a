/*
 * Hosts a WPF plugin page for wireless networks: it syncs three setting checkboxes, lists nearby
 * Wi-Fi networks, connects to a chosen one, and runs a six-step network repair. Outgoing requests
 * go through LPCMsgHelper to this plugin's message module, and every reply comes back as a string
 * through SetPluginStatus, which dispatches on the reply's Cmd field. The repair flow is split in
 * two: Button_Click sets inRepair and sends "swrepair", and SetPluginStatus then updates one
 * diagnose step per reply until the last step finishes. The inRepair, hasError and isInitial
 * flags, plus the static PasswordPop.Instance, carry state between these handlers.
 */
namespace UISmartWireless
{
    using Common;
    using Controls;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using PluginAPI;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using UISmartWireless.ViewModels;

    /// <summary>
    /// UCSmartWireless.xaml 的交互逻辑
    /// </summary>
    public partial class UCSmartWireless : UserControl, IPluginAPI
    {
        /// <summary>
        /// Set on Loaded; until then the checkbox Click handlers send nothing, so clicks made
        /// before the control has loaded never reach the module.
        /// </summary>
        private bool isInitial;
        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleWirelessplugin;
        /// <summary>
        /// Formats 3001 with four-digit padding, giving "F3001"; used as the outer JSON key in
        /// GetMsgProtoFormat and as the id passed to LoadingTasks.
        /// </summary>
        private string _strModuleId = string.Format("F{0:0000}", (int)3001);
        private NetworkViewModel _networkViewModel;
        private Storyboard _wifiScannerStory;
        private Storyboard _wifiProtectionStory;
        /// <summary>
        /// True from a repair request until the reply for the last diagnose step arrives; blocks a
        /// second repair and routes unrecognised replies to the step-update branch of
        /// SetPluginStatus.
        /// </summary>
        private bool inRepair;
        /// <summary>
        /// Gathers error results across the steps of one repair run and is cleared when the run
        /// ends, so one run's errors do not carry into the next.
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Turns hex colour strings into brushes for the separator lines in the Wi-Fi list.
        /// </summary>
        BrushConverter brushConverter = new BrushConverter();

        public UCSmartWireless()
        {
            // The diagnose steps are built here, before the view model exists, so ResetAnimation
            // and SetPluginStatus always find all six steps in DiagnoseListPanel.
            this.InitializeComponent();
            InitDiagnoseListControl();
            this._wifiScannerStory = this.FindResource("WifiScannerStory") as Storyboard;
            this._wifiProtectionStory = this.FindResource("WifiProtectionStory") as Storyboard;
            this._networkViewModel = new NetworkViewModel();
            this.DataContext = this._networkViewModel;
            // Loaded and Unloaded can each fire more than once in WPF; pairing the SceneChanged
            // subscribe and unsubscribe keeps exactly one handler attached while the control is
            // shown.
            Loaded += UCSmartWireless_Loaded;
            Unloaded += UCSmartWireless_Unloaded;
        }

        /// <summary>
        /// Detaches from the LPCMsgHelper singleton, which would otherwise keep calling this
        /// control after it leaves the visual tree.
        /// </summary>
        private void UCSmartWireless_Unloaded(object sender, RoutedEventArgs e)
        {
            LPCMsgHelper.Instance.SceneChanged -= Scene_SceneChanged;
        }

        private void UCSmartWireless_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with UICloseLoad in SetPluginStatus, which is called for the same module id
            // once any reply parses.
            LoadingTasks.Instance.UILoad(_strModuleId);
            LPCMsgHelper.Instance.SceneChanged += Scene_SceneChanged;
            this.isInitial = true;
            // Asks for current settings and the Wi-Fi list; the reply arrives in SetPluginStatus
            // with Cmd "get_wl".
            LPCMsgHelper.Instance.SendMsgToModule("get_wl", _moduleId);
        }

        /// <summary>
        /// Re-requests the Wi-Fi data when another module reports a scene change; a change reported
        /// by this plugin's own module is ignored.
        /// </summary>
        private void Scene_SceneChanged(int moduleId, int scene)
        {
            if (moduleId == (int)_moduleId)
            {
                return;
            }

            LPCMsgHelper.Instance.SendMsgToModule("get_wl", _moduleId);
        }

        /// <summary>
        /// The order of these six steps is the step index used by the backend: SetPluginStatus
        /// reads the step from Children[F30012], and index 5 ends a repair. The titles are also the
        /// lookup keys for GetDiagnoseMsg, so renaming one leaves its result text empty.
        /// </summary>
        private void InitDiagnoseListControl()
        {
            this.DiagnoseListPanel.Children.Clear();
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "网络硬件", DiagnoseResultProperty = "检查各硬件是否正常" });
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "路由器", DiagnoseResultProperty = "检测其服务是否开启、注册表设置等项" });
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "IP地址", DiagnoseResultProperty = "检测IP地址是否错误、冲突或异常" });
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "本地配置安全", DiagnoseResultProperty = "检测本地配置hosts文件安全" });
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "网络代理", DiagnoseResultProperty = "是否配置，是否正常" });
            this.DiagnoseListPanel.Children.Add(new DiagnoseStep() { DiagnoseTitleProperty = "上网流畅度", DiagnoseResultProperty = "设备是否正常、流畅的上网" });
        }

        private void cbx_Restore_Click(object sender, RoutedEventArgs e)
        {
            if (this.isInitial)
            {
                string cbxValue = this.cbx_Restore.IsChecked == true ? "1" : "0";
                // Builds {"F3001":2} when checked or {"F3001":1} when unchecked; GetMsgProtoFormat
                // then wraps it again, so the module receives {"F3001":{"F3001":2}}.
                string msgpro = string.Format("{{\"{0}\":{1}}}", this._strModuleId, this.cbx_Restore.IsChecked == true ? 0x2 : 0x1);
                msgpro = GetMsgProtoFormat(msgpro);
                LPCMsgHelper.Instance.SendSetMsgToModule("set_wl", msgpro, _moduleId);
                // Reports the click with "1" or "0", the checkbox state after the click.
                BDataMethod.clickEvent("SW1001", "Value", cbxValue);
            }
        }

        private void TabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The pattern match also rejects a null selection, so nothing runs before a tab is
            // selected.
            if (!(tabcontrol.SelectedItem is TabItem ti))
            {
                return;
            }
            if (ti != RestoreItem && ti == ProtectionItem)
            {
                _wifiProtectionStory?.Begin();
            }
            this.showTips.Visibility = Visibility.Collapsed;


        }

        /// <summary>
        /// Stops the protection animation and, on the first tab, clears step results unless a
        /// repair is still running, so a running repair keeps its progress shown.
        /// </summary>
        private void TabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _wifiProtectionStory?.Stop();
            if (tabcontrol.SelectedIndex == 0 && _networkViewModel.NetworkStatus != Common.NetworkStatus.Diagnose)
            {
                ResetAnimation();
            }
            this.showTips.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selecting the restore tab clears old step results only when no repair is in progress;
        /// selecting the protection tab starts its animation.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(tabcontrol.SelectedItem is TabItem ti))
            {
                return;
            }
            if (ti == RestoreItem)
            {
                if (_networkViewModel.NetworkStatus != Common.NetworkStatus.Diagnose)
                {
                    ResetAnimation();
                }
            }
            else if (ti == ProtectionItem)
            {
                _wifiProtectionStory?.Begin();
            }
        }

        /// <summary>
        /// 重置动画状态
        /// </summary>
        private void ResetAnimation()
        {
            // Sets every DiagnoseStep back to Default and restores its idle text (status 0 of
            // GetDiagnoseMsg); the view model is also reset to None. Non-DiagnoseStep children are
            // skipped.
            foreach (var item in DiagnoseListPanel.Children)
            {
                if (!(item is DiagnoseStep ds))
                {
                    continue;
                }
                _networkViewModel.NetworkStatus = Common.NetworkStatus.None;
                ds.DiagnoseStatusProperty = Common.DiagnoseStatus.Default;
                ds.DiagnoseResultProperty = GetDiagnoseMsg(ds.DiagnoseTitleProperty, 0);
            }
        }

        /// <summary>
        /// 诊断和修复WIFI
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The flag guards against a second "swrepair" while replies for the first are still
            // arriving; the button is also disabled until the final step reply.
            if (inRepair)
            {
                LogHelper.WriteLog("in repair, not send msg.");
                return;
            }

            /*变成进行中状态*/
            inRepair = true;
            this.btnDiagnose.IsEnabled = false;
            ResetAnimation();
            string cmd = "swrepair";
            // Stopping first makes the scanner animation restart from its beginning even if it was
            // already running.
            this._wifiScannerStory.Stop();
            this._wifiScannerStory.Begin();
            this._networkViewModel.NetworkStatus = Common.NetworkStatus.Diagnose;
            LPCMsgHelper.Instance.SendMsgToModule(cmd, _moduleId);
        }

        /// <summary>
        /// Maps a step title and status index to its display text; index 0 is the idle description
        /// and higher indexes are results. An unknown title or index returns an empty string.
        /// Example: title "网络硬件" with index 2 gives "您的无线网络或网线未连接！".
        /// </summary>
        private string GetDiagnoseMsg(string title, int status)
        {
            var result = "";
            switch (title)
            {
                case "网络硬件":
                    if (status == 0)
                    {
                        result = "检查各硬件是否正常";
                    }
                    else if (status == 1)
                    {
                        result = "网络硬件正常";
                    }
                    else if (status == 2)
                    {
                        result = "您的无线网络或网线未连接！";
                    }
                    else if (status == 3)
                    {
                        result = "硬件修复成功，需重启电脑生效！";
                    }
                    break;
                case "路由器":
                    if (status == 0)
                    {
                        result = "检测其服务是否开启、注册表设置等项";
                    }
                    else if (status == 1)
                    {
                        result = "服务运行正常";
                    }
                    else if (status == 2)
                    {
                        result = "无法连接路由器";
                    }
                    break;
                case "IP地址":
                    if (status == 0)
                    {
                        result = "检测IP地址是否错误、冲突或异常";
                    }
                    else if (status == 1)
                    {
                        result = "IP地址正常";
                    }
                    else if (status == 2)
                    {
                        result = "网关配置IP无法连通";
                    }
                    break;
                case "本地配置安全":
                    if (status == 0)
                    {
                        result = "检测本地配置hosts文件安全";
                    }
                    else if (status == 1)
                    {
                        result = "本地配置修复完成";
                    }
                    else if (status == 2)
                    {
                        result = "本地配置修复失败";
                    }
                    else if (status == 3)
                    {
                        result = "飞行模式开启中，需手动关闭生效！";
                    }
                    else if (status == 4)
                    {
                        result = "Hosts文件已修复成功";
                    }
                    else if (status == 5)
                    {
                        result = "Hosts文件修复失败";
                    }
                    break;
                case "网络代理":
                    if (status == 0)
                    {
                        result = "是否配置，是否正常";
                    }
                    else if (status == 1)
                    {
                        result = "配置完好，各配置正常";
                    }
                    else if (status == 2)
                    {
                        result = "浏览器代理设置地址不可用";
                    }
                    break;
                case "上网流畅度":
                    if (status == 0)
                    {
                        result = "设备是否正常、流畅的上网";
                    }
                    else if (status == 1)
                    {
                        result = "流畅度良好";
                    }
                    else if (status == 2)
                    {
                        result = "网络未连通，需要修复";
                    }
                    else if (status == 3)
                    {
                        result = "无外网连接，网络被禁用";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Wraps a JSON fragment in an object keyed by the module id, e.g. {"ssid":"Home"} becomes
        /// {"F3001":{"ssid":"Home"}}; the fragment is inserted as raw text and must already be
        /// valid JSON.
        /// </summary>
        private string GetMsgProtoFormat(string msgpro)
        {
            return "{\"" + _strModuleId + "\":" + msgpro + "}";
        }

        /// <summary>
        /// "F30012" opens the diagnosis tab and "F30013" the protection tab; any other id, "F30011"
        /// included, falls through to the restore tab.
        /// </summary>
        private void OpenPage(string moduleId)
        {
            if (moduleId.Equals("F30012"))
            {
                this.DiagnosisItem.IsSelected = true;
            }
            else if (moduleId.Equals("F30013"))
            {
                this.ProtectionItem.IsSelected = true;
            }
            else
            {
                this.RestoreItem.IsSelected = true;
            }
        }

        #region IPluginAPI 成员

        /// <summary>
        /// 暂时废用
        /// </summary>
        /// <returns></returns>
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
            // The enum's integer value is the module id the host uses to route messages to this
            // plugin.
            return (int)_moduleId;
        }

        /// <summary>
        /// Returns the value only when the key exists and holds a JSON integer; a missing key,
        /// null, string or float gives -1, which callers treat as "not 2", i.e. unchecked.
        /// </summary>
        private int json_int(JToken json, string key)
        {
            var value = json[key];
            if (value != null && value.Type == JTokenType.Integer)
            {
                return value.Value<int>();
            }
            return -1;
        }

        /// <summary>
        /// Applies the capability JSON to the checkboxes: the value 2 means checked and anything
        /// else unchecked. Setting IsChecked in code does not raise Click, so these assignments do
        /// not send set messages back to the module.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
            try
            {
                LogHelper.WriteLog("smartwireless SetCapability begin: " + abilityStr);
                if (String.IsNullOrEmpty(abilityStr))
                {
                    // A null or empty string leaves all checkboxes as they are.
                    return;
                }
                JObject json = JObject.Parse(abilityStr);
                if (json != null)
                {
                    //智能修复
                    int restoreStatus = json_int(json, "F3001");
                    LogHelper.WriteLog(String.Format("job get status = {0}", restoreStatus));
                    this.cbx_Restore.IsChecked = restoreStatus == 2;

                    //succeed show
                    int showv = json_int(json, "success");

                    json_int(json, "F30011");
                    int restore1Status = json_int(json, "F30013");

                    int wifiSwitchStatus = json_int(json, "F30014");

                    this.cbx_Restore1.IsChecked = restore1Status == 2;
                    this.cbx_wifi_switch.IsChecked = wifiSwitchStatus == 2;
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON makes JObject.Parse throw; only the first checkbox is reset, and
                // the other two keep their previous state.
                this.cbx_Restore.IsChecked = false;
                LogHelper.WriteLog("SmartWireless->SetCapability ERROR" + ex.Message);
            }
        }

        /// <summary>
        /// 暂时废用
        /// </summary>
        /// <returns></returns>
        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// Receives every reply from the backend. A bare page id switches tabs; otherwise the
        /// string is parsed as SWArgs and handled by Cmd. It returns false only when parsing fails
        /// or the Wi-Fi list is empty. Any exception in the handling is logged, unchecks
        /// cbx_Restore, and still returns true.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            try
            {
                // The null-conditional comparisons make a null status skip this check and fall
                // through to parsing.
                if (status?.Equals("F30011") == true ||
                    status?.Equals("F30012") == true ||
                    status?.Equals("F30013") == true)
                {
                    OpenPage(status);
                    return true;
                }
                SWArgs swArgs = null;
                try
                {
                    // Parse errors are swallowed here, so bad input reaches the null check below
                    // instead of the outer catch.
                    swArgs = JsonConvert.DeserializeObject<SWArgs>(status);
                    LogHelper.WriteLog("analysis Completed");
                }
                catch
                {
                }

                if (swArgs == null)
                {
                    LogHelper.WriteLog("Failed: analysis \r" + "jsondata:" + status);
                    return false;
                }

                // Runs for any reply that parses, whatever its Cmd.
                LoadingTasks.Instance.UICloseLoad(_strModuleId);

                if (swArgs.Cmd == "get_wl")
                {
                    this.cbx_Restore.IsChecked = swArgs.F3001 == 2;
                    this.cbx_Restore1.IsChecked = swArgs.F30013 == 2;
                    this.cbx_wifi_switch.IsChecked = swArgs.F30014 == 2;
                    // An empty list clears the list panel and shows grid_btn in its place.
                    if (string.IsNullOrEmpty(swArgs.sw_list))
                    {
                        LogHelper.WriteLog("swlist is empty, clear ui data.");
                        this.stackPanel?.Children?.Clear();
                        this.grid_btn.Visibility = Visibility.Visible;
                        return false;
                    }

                    // A non-empty but malformed sw_list throws here and is handled by the outer
                    // catch.
                    List<SWMode> modes = JsonConvert.DeserializeObject<List<SWMode>>(swArgs.sw_list);
                    if (modes != null && modes.Count > 0)
                    {
                        this.grid_btn.Visibility = Visibility.Collapsed;
                        this.stackPanel.Children.Clear();
                        // The top separator is not bound to any item, so it stays visible when
                        // items are filtered out.
                        this.stackPanel.Children.Add(new Border() { Height = 1, Background = (Brush)brushConverter.ConvertFromString("#26FFFFFF") });
                        for (int i = 0; i < modes.Count; i++)
                        {
                            // Folds connection and encryption into one value: not connected gives
                            // 0, connected to an open network (sw_is_encry 0) gives 2, connected
                            // with any other encryption value gives 1. Example: sw_connected 1,
                            // sw_is_encry 2 gives 1.
                            int connected = 0;
                            if (modes[i].sw_connected == 1)
                            {
                                if (modes[i].sw_is_encry == 0)
                                    connected = 2;
                                else
                                    connected = 1;
                            }

                            // Tag keeps the backend's index for the network, not its position in
                            // this panel.
                            WifiItem item = new WifiItem()
                            {
                                GroupName = "wifiItem",
                                WifiName = modes[i].sw_ssid,
                                WifiScore = modes[i].sw_score,
                                WifiConnecting = modes[i].sw_connecting,
                                WifiConnected = connected,
                                WifiEncry = modes[i].sw_is_encry,
                                WifiCount = modes[i].sw_count,
                                Tag = modes[i].index
                            };

                            // With the switch checked, only the connected network stays visible,
                            // the same filter cbx_wifi_switch_Click applies later.
                            if (this.cbx_wifi_switch.IsChecked == true)
                                item.Visibility = modes[i].sw_connected == 1 ? Visibility.Visible : Visibility.Collapsed;

                            item.Click += Item_Click;
                            this.stackPanel.Children.Add(item);
                            // Each item is followed by a separator whose Visibility is bound to
                            // that item's, so hiding an item also hides its line.
                            Border vline = new Border() { Height = 1, Background = (Brush)brushConverter.ConvertFromString("#26FFFFFF") };
                            Binding binding = new Binding();
                            binding.Source = item;
                            binding.Path = new PropertyPath("Visibility");
                            vline.SetBinding(UIElement.VisibilityProperty, binding);
                            this.stackPanel.Children.Add(vline);
                        }
                    }
                    else
                    {
                        //没有wifi，或者wifi未打开
                        this.stackPanel.Children.Clear();
                        this.grid_btn.Visibility = Visibility.Visible;
                    }
                }
                else if (swArgs.Cmd == "set_wifi_result")
                {
                    // While a password popup is open, or when no window code is given, the result
                    // only triggers a list refresh and no tips window.
                    if (swArgs.windows == 0 || PasswordPop.Instance != null)
                    {
                        LogHelper.WriteLog(string.Format("swArgs.windows = {0},PasswordPop.Instance != null: {1} ", swArgs.windows, PasswordPop.Instance != null));
                        LPCMsgHelper.Instance.SendMsgToModule("get_wl", _moduleId);
                        return true;
                    }
                    // Dispatcher.Invoke blocks until the modal window closes, so the mask stays on
                    // and the refresh waits until the user dismisses it.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "true");
                        // Code 2 opens TipsWindow2; any other non-zero code is passed to
                        // TipsWindow1.
                        if (swArgs.windows == 2)
                        {
                            var tipsWindow = new TipsWindow2() { Owner = Window.GetWindow(this) };
                            tipsWindow.ShowDialog();
                        }
                        else
                        {
                            var tipsWindow = new TipsWindow1(swArgs.windows, "") { Owner = Window.GetWindow(this) };
                            tipsWindow.ShowDialog();
                        }

                        LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
                        LPCMsgHelper.Instance.SendMsgToModule("get_wl", _moduleId);
                    }));
                }
                else if (inRepair)
                {
                    // Any other Cmd during a repair is read as a step report: F30012 is the step
                    // index and Status its result. An index outside the six steps throws, and the
                    // outer catch handles it.
                    var item = DiagnoseListPanel.Children[swArgs.F30012] as DiagnoseStep;
                    // These three statuses mark the run as failed; the final status is applied
                    // only once the last step finishes.
                    if (swArgs.Status == DiagnoseStatus.Error || swArgs.Status == DiagnoseStatus.HostRepairError || swArgs.Status == DiagnoseStatus.SucceedReset)
                    {
                        hasError = true;
                    }

                    item.DiagnoseStatusProperty = swArgs.Status;
                    // Status is shifted down by one to index the result texts; e.g. a status whose
                    // integer value is 3 shows index 2 for that step.
                    item.DiagnoseResultProperty = GetDiagnoseMsg(item.DiagnoseTitleProperty, (int)swArgs.Status - 1);
                    // The run ends at step index 5 once its status is no longer Diagnose; this
                    // restores the button, stops the scanner and sets Error or None from the
                    // collected errors.
                    if (swArgs.F30012 >= 5 && swArgs.Status != DiagnoseStatus.Diagnose)
                    {
                        inRepair = false;
                        this.btnDiagnose.IsEnabled = true;
                        this._wifiScannerStory.Stop();
                        this._networkViewModel.NetworkStatus = hasError ? NetworkStatus.Error : NetworkStatus.None;
                        hasError = false;
                    }
                }

            }
            catch (Exception ex)
            {
                this.cbx_Restore.IsChecked = false;
                LogHelper.WriteLog("SmartWireless->SetPluginStatus ERROR: " + ex.ToString());
            }
            return true;
        }

        public bool DisposePlugin()
        {
            return true;
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as WifiItem;
            if (item == null)
            {
                return;
            }
            // Case by case: encrypted (1) and not connected asks for a password; code 2 and not
            // connected only shows a tips window with code 99 and does not connect; anything else,
            // including an already-connected encrypted network whose WifiConnected is 1, sends the
            // SSID alone.
            if (item.WifiEncry == 1 && item.WifiConnected != 1)
            {
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "true");
                // The static instance is what SetPluginStatus checks to suppress tips windows
                // while this popup is open, so it must be set before ShowDialog and cleared
                // afterwards.
                PasswordPop.Instance = new PasswordPop(item.WifiName);
                PasswordPop.Instance.Owner = Window.GetWindow(this);
                if (PasswordPop.Instance.ShowDialog() == true)
                {
                    // A connect request goes out only if the dialog returns true; cancelling sends
                    // nothing.
                    item.IsCheckedClick();
                    Set_wifi_connecting(item.WifiName, PasswordPop.Instance.GetPassword());
                }
                PasswordPop.Instance = null;
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
            }
            else if (item.WifiEncry == 2 && item.WifiConnected != 1)
            {
                // The home mask is switched on before the modal window and off after it closes,
                // the same pattern used for every dialog here.
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "true");
                var tipsWindow = new TipsWindow1(99, item.WifiName) { Owner = Window.GetWindow(this) };
                tipsWindow.ShowDialog();
                LPCMsgHelper.Instance.SendMsgToUI("setHomeMask", "false");
            }
            else
            {
                Set_wifi_connecting(item.WifiName);
            }

        }

        /// <summary>
        /// Any right-button press on the border hides the tips panel.
        /// </summary>
        private void Border_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.showTips.Visibility = Visibility.Collapsed;
        }

        private void TipsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            if (item == null)
            {
                return;
            }
            // Forces the radio button to checked on every click and shows the tips panel.
            item.IsChecked = true;
            this.showTips.Visibility = Visibility.Visible;
        }

        private void cbx_Restore1_Click(object sender, RoutedEventArgs e)
        {
            if (this.isInitial)
            {
                string cbxValue = this.cbx_Restore1.IsChecked == true ? "1" : "0";
                // Sends {"F3001":{"F30013":2}} when checked or 1 when unchecked with command
                // "set_pt"; the matching reply field is F30013.
                string msgpro = string.Format("{{\"F30013\":{0}}}", this.cbx_Restore1.IsChecked == true ? 0x2 : 0x1);
                msgpro = GetMsgProtoFormat(msgpro);
                LPCMsgHelper.Instance.SendSetMsgToModule("set_pt", msgpro, _moduleId);
                BDataMethod.clickEvent("SW1004", "Value", cbxValue);
            }
        }

        private void cbx_wifi_switch_Click(object sender, RoutedEventArgs e)
        {
            if (this.isInitial)
            {
                string cbxValue = this.cbx_wifi_switch.IsChecked == true ? "1" : "0";
                // Same shape as the other checkboxes, keyed "F30014" and sent as "set_ap".
                string msgpro = string.Format("{{\"F30014\":{0}}}", this.cbx_wifi_switch.IsChecked == true ? 0x2 : 0x1);
                msgpro = GetMsgProtoFormat(msgpro);
                LPCMsgHelper.Instance.SendSetMsgToModule("set_ap", msgpro, _moduleId);
                BDataMethod.clickEvent("SW1005", "Value", cbxValue);
            }

            // The list filter runs even before isInitial is set. Checked shows only items with
            // WifiConnected 1 or 2, the same items the get_wl branch keeps visible with
            // sw_connected 1; unchecked shows every item, and the bound separators follow.
            if (this.cbx_wifi_switch.IsChecked == true)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var item in this.stackPanel.Children)
                    {
                        if (item is WifiItem)
                        {
                            (item as WifiItem).Visibility = (item as WifiItem).WifiConnected == 1 || (item as WifiItem).WifiConnected == 2 ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var item in this.stackPanel.Children)
                    {
                        if (item is WifiItem)
                        {
                            (item as WifiItem).Visibility = Visibility.Visible;
                        }
                    }
                }));
            }
        }

        private void Set_wifi_connecting(string ssid)
        {
            // JsonConvert.ToString quotes and escapes the SSID, so names containing quotes or
            // backslashes still produce valid JSON.
            var obj = "{\"ssid\":" + JsonConvert.ToString(ssid) + "}";
            obj = GetMsgProtoFormat(obj);
            LogHelper.WriteLog("set_wifi_ssid => " + obj);

            LPCMsgHelper.Instance.SendMsgToModule("set_wifi_ssid", obj, _moduleId);
        }

        private void Set_wifi_connecting(string ssid, string password)
        {
            var obj = "{\"ssid\":" + JsonConvert.ToString(ssid) + ", \"pin\":" + JsonConvert.ToString(password) + "}";
            obj = GetMsgProtoFormat(obj);
            // The log line carries the SSID and a fixed word, not the pin value.
            LogHelper.WriteLog("set_wifi_ssid => " + ssid + ", password");
            LPCMsgHelper.Instance.SendMsgToModule("set_wifi_ssid", obj, _moduleId);
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            this.DiagnosisItem.IsSelected = true;
            // Runs the same repair as the diagnose button after switching to the diagnosis tab;
            // Button_Click never reads its arguments, so null is accepted.
            this.Button_Click(null, null);
        }
        #endregion
    }
}
