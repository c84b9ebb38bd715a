/*
 * Code-behind for the main window. It shows the product version and the stored settings when the
 * window loads. After a desktop-icon launch the window shows at once; after a system or tray start
 * it polls until home plugins are available, then reveals itself and closes the launch animation
 * or the tray loading. Menu navigation happens in two places: the two list-box selection handlers
 * react to clicks, and TryOpenPage maps a module id to a menu entry, retrying while the module is
 * missing. The pageChanging flag is shared between TryOpenPage and the child-list handler.
 * Settings toggles write registry values, and most clicks and panel appearances report usage
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PluginAPI;
using SmartAssist.Common;
using SmartAssist.UIConfig;
using SmartAssist.ViewModels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Diagnostics;
using SmartAssist.Common.BigData;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using LogHelper = PluginAPI.LogHelper;

namespace SmartAssist
{
    /// <summary>
    /// HomeView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeView : Window
    {
        /// <summary>
        /// Default is 1.0. The coerce callback hands off to the instance OnCoerceScaleValue, which
        /// turns NaN into 1.0 and raises anything under 0.1 to 0.1. The change callback hands off
        /// to the virtual OnScaleValueChanged.
        /// </summary>
        public static readonly DependencyProperty ScaleValueProperty = DependencyProperty.Register("ScaleValue", typeof(double),
            typeof(HomeView),
            new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnScaleValueChanged), new CoerceValueCallback(OnCoerceScaleValue)));

        /// <summary>
        /// Backing field for the static homeview accessor; nothing in this class assigns it except
        /// through that setter.
        /// </summary>
        private static HomeView _homeview;

        private UIConfig.ControlInfo controlView;

        /// <summary>
        /// 界面是否显示
        /// </summary>
        public bool currentIsShow = false;
        private int lastSelectedIndex = -1;
        /// <summary>
        /// True only while TryOpenPage assigns a parent entry's SelectedIndex.
        /// lbx_menu2_SelectionChanged checks it so that the selection change caused by that
        /// assignment does not copy the child's control and id into the parent a second time.
        /// </summary>
        private bool pageChanging = false;
        /// <summary>
        /// Looked up from resources only in the int constructor; SetBordeLoading starts and stops
        /// it.
        /// </summary>
        private Storyboard storyboard_loading;
        private Action<Action<Window>> exitLoadingAction = null;
        /// <summary>
        /// Uses the given entry as the page and the view-model singleton as DataContext. It skips
        /// the size shrink and the storyboard lookup, and isFirstOpen keeps its default of 2, so
        /// Loaded takes the icon-launch path.
        /// </summary>
        public HomeView(SmartAssist.UIConfig.ControlInfo _controlView)
        {
            InitializeComponent();
            this.Loaded += HomeView_Loaded;
            this.Closed += HomeView_Closed;

            this.controlView = _controlView;
            this.DataContext = HomeViewModel.Instance;
        }
        
        public static HomeView homeview
        {
            get { return _homeview; }
            set { _homeview = value; }
        }

        /// <summary>
        /// Default of 2 makes a window built with the ControlInfo constructor act like an icon
        /// launch. Loaded, AsyncGetsum and CalculateScale all branch on this value.
        /// </summary>
        public int isFirstOpen = 2;
       

        /// <summary>
        /// 启动参数 0-系统启动 1-托盘启动 2-桌面图标启动
        /// </summary>
        public HomeView(int is_first_open)
        {
            InitializeComponent();
            isFirstOpen = is_first_open;

            // Shrinks the window to one tenth of its designed size; CalculateScale multiplies by
            // 10 again. For example, a design width of 800 becomes 80 here, and with a screen
            // scale of 1.25 it becomes 80 × 10 × 1.25 = 1000.
            double scaleValue = 10 * 0.01;

            this.MinWidth = this.Width * scaleValue;
            this.MinHeight = this.Height * scaleValue;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            this.Loaded += HomeView_Loaded;
            this.Closed += HomeView_Closed;
            // Picks the first home plugin when one exists; otherwise controlView stays null.
            if (HomeViewModel.Instance.HomeViewPlugin.Count > 0)
            {
                controlView = HomeViewModel.Instance.HomeViewPlugin[0];
            }
            this.DataContext = HomeViewModel.Instance;
            // FindResource throws if the key is missing; the as-cast yields null if the resource
            // is not a Storyboard.
            storyboard_loading = FindResource("LoadingStory") as Storyboard;
        }

        /// <summary>
        /// Overwrites any callback stored earlier; passing null clears it.
        /// </summary>
        public void SetExitLoadingAction(Action<Action<Window>> exitLoadingAction)
        {
            this.exitLoadingAction = exitLoadingAction;
        }

        /// <summary>
        /// Polls once per second until at least one home plugin is registered. It waits one more
        /// second, then reveals the window through LoadingAnimationCallBack: true for a tray start
        /// (1), false for a system start (0). For an icon start (2) it reveals nothing. Exceptions
        /// are logged and the result is always 0. Because Loaded calls it without awaiting, the
        /// continuations after each Task.Delay resume on the UI thread.
        /// </summary>
        async Task<int> AsyncGetsum()
        {
            try
            {
                LogHelper.WriteLog("delay 3s get home plugin");
                int j = 1;
                int tick = 5;
                int i = 1;
                while (HomeViewModel.Instance.GetHomePluginCount() < 1)
                {
                    // The action fires when i reaches 5, 10, 15 and so on. At i = 5, j goes from 1
                    // to 2, so the next trigger is at 2 × 5 = 10 seconds. Each trigger asks again
                    // for plugin capabilities and, for a tray start, resends the loading message.
                    int time = j * tick;
                    if (i == time)
                    {
                        j++;
                        LogHelper.WriteLog("HomePluginCount < 1 GetCapability again");
                        SetProperties.Instance.GetPluginCapability();

                        LogHelper.WriteLog(string.Format("Task Delay = {0}s; Get Home Plugin", time));
                        if (isFirstOpen == 1)
                        {
                            SmartEngine.SmartAssist.App.s_send_loading();
                        }
                    }
                    i++;
                    await Task.Delay(1000);
                }
                await Task.Delay(1000);
                switch (isFirstOpen)
                {
                    case 0:
                        LoadingAnimationCallBack(false);
                        break;
                    case 1:
                        LoadingAnimationCallBack(true);
                        break;
                }
            }
            catch (Exception excption)
            {
                LogHelper.Error(excption);
            }

            return 0;
        }
        
        private void HomeView_Loaded(object sender, RoutedEventArgs e)
        {
            this.currentIsShow = true;
            string modelcode = Common.EvritraBusiness.GetInstance().GetProductCode();

            string[] Str = modelcode.Split('.');

            if (Str[Str.Length - 1].Length < 5)
            {
                int index = modelcode.LastIndexOf('.') + 1;
                modelcode = modelcode.Insert(index, "0");
            }
            showVersion.Text = "版本号：" + modelcode;

            showCurrentVersion.Text = "已最新  " + modelcode;

            // The settings panel opens with the stored settings.
            Models.SettingInfo setting = HomeViewModel.Instance.SettingInterface;
            showSmartEngine.IsChecked = setting.IsBootUp;
            autoupdate.IsChecked = setting.IsAutoUpdate;
            // The two update options are shown as opposites of the one stored flag.
            remindUpdate.IsChecked = !setting.IsAutoUpdate;
            reminder.IsChecked = setting.IsReminder;
            participation.IsChecked = setting.IsParticipation;

            // The icon path does its start-up work here. The other paths do the same work later in
            // LoadingAnimationCallBack, once plugins have arrived.
            if (isFirstOpen == 2)  // 从图标打开界面
            {
                this.ShowInTaskbar = true;
                LPCMsgHelper.Instance.SendMsgToModule("reset_color_settings", PCMMessageModule.PcmMessageModuleColormanager);
                double runtime = (DateTime.Now - AppTimeTool.Instance.AppStartupTime).TotalSeconds;
                BigDataMethod.showEvent(HomeViewBigData.S主界面打开, "F0001", runtime.ToString());
                LogHelper.WriteLog(string.Format("Application startup open time: {0}s", runtime));
            }
            else      // 系统启动或托盘启动
            {
                // Not awaited, so Loaded returns while the polling continues.
                AsyncGetsum();
            }
        }

        /// <summary>
        /// Close raises Closed first, so HomeView_Closed logs and calls UIClose before
        /// Environment.Exit ends the process with code -1. If Close throws, Exit is skipped and
        /// only the error is logged.
        /// </summary>
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            currentIsShow = false;
            try
            {
                Close();
                LogHelper.Info("close home");
                Environment.Exit(-1);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void HomeView_Closed(object sender, EventArgs e)
        {
            BigDataMethod.clickEvent(HomeViewBigData.C引擎关闭);
            currentIsShow = false;
            SetProperties.Instance.UIClose();
        }
        
        /// <summary>
        /// Lets the window be dragged by its grid; DragMove needs the left button held, which this
        /// event guarantees.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btn_min_Click(object sender, RoutedEventArgs e)
        {
            BigDataMethod.clickEvent(HomeViewBigData.C引擎最小化);
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Defaults to closing the popup; every caller here closes it.
        /// </summary>
        private void SettingPopupChange(bool isopen = false)
        {
            this.popSetting.IsOpen = isopen;
        }
        #region 对重启完成后各插件状态获取进行处理
        /// <summary>
        /// times counts attempts. A 6-character id is a sub-page id: it is cut to its first 5
        /// characters for matching (for example, "F05011" becomes "F0501"), while the full id in
        /// childPage is what plugins receive through SetPluginStatus. Top-level entries match
        /// through their PluginId list. Child entries match through PluginId, or through ControlID
        /// when PluginId is null.
        /// </summary>
        public void TryOpenPage(int times,string moduleId)
        {
            // Returns without retrying when the menu has no items collection.
            if (lbx_menu1.Items == null)
            {
                return;
            }
            string childPage = moduleId;
            bool found = false;
            int index = 0;
            int childindex = 0;
            if (moduleId.Length == 6)
            {
                moduleId = moduleId.Substring(0, moduleId.Length - 1);
            }
                foreach (SmartAssist.UIConfig.ControlInfo control in lbx_menu1.Items)
                {
                    // A top-level entry whose UIControl is still null cannot match here and falls
                    // through to the search of its children.
                    if (control.PluginId != null && control.PluginId.Contains(moduleId) && control.UIControl != null)
                    {
                        found = true;
                        index = lbx_menu1.Items.IndexOf(control);
                        // Only entries that host several plugins are told which sub-page to show.
                        if (control.PluginId.Count > 1)
                        {
                            (control.UIControl as IPluginAPI)?.SetPluginStatus(childPage);
                        }
                        break;
                    }
                    else
                    {
                        if (control.ControlChilds != null)
                        {
                            foreach (SmartAssist.UIConfig.ControlInfo childcontrol in control.ControlChilds)
                            {
                                List<string> pluginids;
                                if (childcontrol.PluginId == null)
                                {
                                    pluginids=new List<string>();
                                    pluginids.Add(childcontrol.ControlID);
                                }
                                else
                                {
                                    pluginids = childcontrol.PluginId;
                                }
                                if (pluginids.Contains(moduleId))
                                {
                                    found = true;
                                    childindex = control.ControlChilds.IndexOf(childcontrol);
                                    if (childcontrol.UIControl == null)
                                    {
                                        // Loads the child's control before it is copied into the
                                        // parent.
                                        HomeViewModel.Instance.TryUpdateControl(childcontrol);
                                    }
                                    pageChanging = true;
                                    control.SelectedIndex = childindex;
                                    pageChanging = false;
                                    // For the F0900 and F0001 children, the parent keeps its own
                                    // control and id.
                                    if (childcontrol.ControlID!="F0900"&&childcontrol.ControlID!="F0001")
                                    {
                                        control.UIControl = childcontrol.UIControl;
                                        control.ControlID = moduleId;
                                    }
                                    // Passes the full id when the child hosts several plugins or
                                    // when the request named a sub-page.
                                    if (pluginids.Count > 1 || childPage.Length == 6)
                                    {
                                        (control.UIControl as IPluginAPI)?.SetPluginStatus(childPage);
                                    }
                                    // Records the child's own ControlID, not the trimmed request
                                    // id.
                                    HomeViewModel.Instance.CurrentShowModuleId = childcontrol.ControlID;
                                    break;
                                }
                            }
                            if (found)
                            {
                                index = lbx_menu1.Items.IndexOf(control);
                                break;
                            }
                        }
                    }
                }
                // An unmatched id containing "0900", or any id containing "0001" even if matched
                // elsewhere, selects the first entry.
                if ((!found && moduleId.Contains("0900")) || moduleId.Contains("0001"))
                {
                    found = true;
                    index = 0;
                }
                if (found)
                {
                    HomeViewModel.Instance.SelectedIndex = index;
                }
                else
                {
                    //未检测到模块信息则延时1秒后再次调用
                    Task task = new Task(() =>
                    {
                        Thread.Sleep(1000);
                        times++;
                        if (times < 5)
                        {
                            Dispatcher.Invoke(() => { TryOpenPage(times, childPage ?? moduleId); });
                        }
                        else
                        {
                            LogHelper.WriteLog("Try Open " + moduleId + " Times Failed，Can't found the module");
                        }
                    });
                    task.Start();
                }
                
        }
        #endregion

        public void SetMask(bool b)
        {
            borderMask.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Acts only on a real change of state, so repeated calls with the same value neither
        /// restart nor re-stop the animation.
        /// </summary>
        public void SetBordeLoading(bool b)
        {
            if (b &&
                _border_loading.Visibility != Visibility.Visible)
            {
                _border_loading.Visibility = Visibility.Visible;
                storyboard_loading.Begin();
            }
            else if (!b &&
                   _border_loading.Visibility != Visibility.Collapsed)
            {
                _border_loading.Visibility = Visibility.Collapsed;
                storyboard_loading.Stop();
            }
        }

        /// <summary>
        /// The second argument to each settings click event is the index of the chosen settings
        /// entry. This one opens the overlay mask that hosts the settings panel.
        /// </summary>
        private void cbx_showSetting_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "1");
            this.showMaskBorder.Visibility = Visibility.Visible;
            SettingPopupChange(false);
        }

        private void cbx_showUpdate_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("click update");
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "2");
            BigDataMethod.clickEvent(HomeViewBigData.C设置点击检测更新);
            // The result is only logged. The popup is not closed here, unlike the other entries.
            var result = SetProperties.Instance.CallUpdate();
            LogHelper.Info(string.Format("send update to server and result = {0}", result));
        }

        private void cbx_showFeedback_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "3");
            BigDataMethod.clickEvent(HomeViewBigData.C点击设置我要反馈);
            // Process.Start with a URL opens it in the default browser.
            Process.Start("https://community.example/forum-1603-1.html");
            SettingPopupChange(false);
        }

        private void cbx_ps_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "4");
            Process.Start("https://support.example/qa.html");
            SettingPopupChange(false);
        }

        /// <summary>
        /// Shows the mask; abortborder_IsVisibleChanged reports the about panel once it becomes
        /// visible.
        /// </summary>
        private void cbx_showAbout_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "4");
            BigDataMethod.clickEvent(HomeViewBigData.C点击设置关于);
            this.showMaskBorder.Visibility = Visibility.Visible;
            SettingPopupChange(false);
        }

        private void cbx_fan_base_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "5");
            Process.Start("https://support.example/assets/fans/index.htm");
            SettingPopupChange(false);
        }

        private void showSLATS_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C关于交互, "5");
            Process.Start("https://support.example/license.html");
        }

        private void showOSCL_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C关于交互, "2");
            Process.Start("https://support.example/osc.html");
        }
        private void showPS_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C关于交互, "4");
            Process.Start("https://support.example/privacy.html");
        }

        /// <summary>
        /// Each of these three close buttons unchecks the toggle that opened its panel and hides
        /// the shared mask.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C关于交互, "0");
            this.showMaskBorder.Visibility = Visibility.Collapsed;
            this.cbx_showAbout.IsChecked = false;
            
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C设置设置中心, "0");
            this.cbx_showSetting.IsChecked = false;
            this.showMaskBorder.Visibility = Visibility.Collapsed;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.cbx_showUpdate.IsChecked = false;
            this.showMaskBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A press anywhere on the mask outside the update, about and settings panels closes all
        /// three panels. Presses inside a panel return early, so they reach the panel normally.
        /// </summary>
        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.updateborder.IsMouseOver || this.abortborder.IsMouseOver||this.settingborder.IsMouseOver)
            {
                return;
            }
            this.cbx_showSetting.IsChecked = false;
            this.cbx_showUpdate.IsChecked = false;
            this.cbx_showAbout.IsChecked = false;
            this.showMaskBorder.Visibility = Visibility.Collapsed;
        }

        #region Events

        private void cbx_setting_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C引擎设置, "0");
        }

        /// <summary>
        /// IsVisibleChanged also fires when an ancestor's visibility changes. The handler checks
        /// the element's own Visibility, so it reports only when the panel is set to Visible and
        /// effectively becomes shown.
        /// </summary>
        private void showUpdateTips_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(showUpdateTips.Visibility == Visibility.Visible)
            {
                BigDataMethod.showEvent(HomeViewBigData.S更新提示更新版本);
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C更新版本提示交互, "0");
        }

        private void updateNow_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C更新版本提示交互, "1");
        }

        private void showUpdateError_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (showUpdateError.Visibility == Visibility.Visible)
            {
                BigDataMethod.showEvent(HomeViewBigData.S更新失败界面显示);
            }
        }

        private void updateRetry_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C升级失败, "0");
        }

        private void updateError_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C升级失败, "1");
        }

        private void updateNetError_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C弹出网络异常交互, "0");
        }

        private void updateNetRetry_Click(object sender, RoutedEventArgs e)
        {
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C弹出网络异常交互, "1");
        }

        private void showUpdateNetError_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (showUpdateNetError.Visibility == Visibility.Visible)
            {
                BigDataMethod.showEvent(HomeViewBigData.S更新网路异常);
            }
        }

        private void abortborder_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (abortborder.Visibility == Visibility.Visible)
            {
                BigDataMethod.showEvent(HomeViewBigData.S显示关于);
            }
        }

        /// <summary>
        /// Stores 1 or 0 under the "bootup" value, and the event reports "1" when the option is on.
        /// </summary>
        private void showSmartEngine_Click(object sender, RoutedEventArgs e)
        {
            bool open = showSmartEngine.IsChecked == true;
            EvritraBusiness.GetInstance().SetRegeditSettingValue("bootup", open ? 1 : 0);
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C设置设置中心, "1", open ? "1" : "0");
        }

        /// <summary>
        /// Searches depth-first and returns the first descendant of the requested type. Each child
        /// is checked before its own subtree is searched. Returns null when there is no match.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
           
            for(int i =0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
        
            return null;
        }

        /// <summary>
        /// 自动更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void autoupdate_Click(object sender, RoutedEventArgs e)
        {
            bool open = autoupdate.IsChecked == true;
            EvritraBusiness.GetInstance().SetRegeditSettingValue("autoupdate", open ? 1 : 0);
            // The event's flag is "0" when auto-update is turned on, the opposite of the other
            // toggles.
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C设置设置中心, "2", open ? "0" : "1");
        }

        /// <summary>
        /// 仅提示更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reminder_Click(object sender, RoutedEventArgs e)
        {
            bool open = reminder.IsChecked == true;
            EvritraBusiness.GetInstance().SetRegeditSettingValue("reminder", open ? 1 : 0);
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C设置设置中心, "3", open ? "1" : "0");
        }
        
        private void participation_Click(object sender, RoutedEventArgs e)
        {
            bool open = participation.IsChecked == true;
            EvritraBusiness.GetInstance().SetRegeditSettingValue("participation", open ? 1 : 0);
            Common.BigData.BigDataMethod.clickEvent(HomeViewBigData.C设置设置中心, "4", open ? "1" : "0");
        }
        /// <summary>
        /// cmd is the argument string and path the fixed executable location that smartwifi_Click
        /// passes to Process.Start.
        /// </summary>
        string cmd = "EvritraSmartWireless_swpqpy3wrt1mj!WFSR";
        string path = @"C:\Program Files (x86)\Evritra Smart Wireless\WFSR.exe";
        /// <summary>
        /// If the executable is missing, Process.Start throws a Win32Exception, which is logged
        /// here and not shown to the user.
        /// </summary>
        private void smartwifi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BigDataMethod.clickEvent(HomeViewBigData.S打开智能无线, "value", "99");
                System.Diagnostics.Process.Start(path, cmd);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        private void morechecked_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region lbx_menu1_PreviewMouseDown
        /// <summary>
        /// Preview events tunnel before the ListBox handles the press, so marking right presses
        /// handled stops right-clicks from changing the selection.
        /// </summary>
        private void lbx_menu1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Bd_PreviewMouseDown
        private void Bd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region lbx_menu2_SelectionChanged
        /// <summary>
        /// sender is the child list of the selected top-level entry. A missing control is loaded
        /// first. Unless pageChanging is set, the child's control and id are copied into the
        /// selected top-level entry, which changes the page shown, and CurrentShowModuleId is
        /// updated.
        /// </summary>
        private void lbx_menu2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = sender as ListBox;
            SmartAssist.UIConfig.ControlInfo info = item?.SelectedItem as SmartAssist.UIConfig.ControlInfo;
            if (info?.UIControl == null)
            {
                if (info == null) return;
                HomeViewModel.Instance.TryUpdateControl(info);
            }
            if (!pageChanging)
            {
                (lbx_menu1?.SelectedItem as UIConfig.ControlInfo).UIControl = info?.UIControl;
                (lbx_menu1?.SelectedItem as UIConfig.ControlInfo).ControlID = info?.ControlID;
                HomeViewModel.Instance.CurrentShowModuleId = info?.ControlID;
            }
        }

        #region MainWindow
        /// <summary>
        /// Forwards to the instance overload when the object is a HomeView; any other object gets
        /// the value back unchanged.
        /// </summary>
        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            var mainWindow = o as HomeView;
            if (mainWindow != null)
                return mainWindow.OnCoerceScaleValue((double)value);
            else
                return value;
        }

        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var mainWindow = o as HomeView;
            if (mainWindow != null)
                mainWindow.OnScaleValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// NaN becomes 1.0, and values under 0.1 are raised: 0.05 gives 0.1, while 1.5 is kept.
        /// </summary>
        protected virtual double OnCoerceScaleValue(double value)
        {
            if (double.IsNaN(value))
                return 1.0f;

            value = Math.Max(0.1, value);

            return value;
        }

        protected virtual void OnScaleValueChanged(double oldValue, double newValue)
        {
        }

        public double ScaleValue
        {
            get
            {
                return (double)GetValue(ScaleValueProperty);
            }
            set
            {
                SetValue(ScaleValueProperty, value);
            }
        }
        

        /// <summary>
        /// Unsubscribes itself from SizeChanged before resizing, so setting Width and Height here
        /// does not call it again; it runs once. Multiplying by 10 undoes the constructor's shrink,
        /// scaled by the screen factor. For example, a width of 80 with a factor of 1.5 gives 1200.
        /// </summary>
        private void CalculateScale()
        {
            this.MainGrid.SizeChanged -= new SizeChangedEventHandler(this.MainGrid_SizeChanged);
            double scaleValue = PluginAPI.AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * 10 * scaleValue;
            this.MinHeight = this.Height * 10 * scaleValue;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            PluginAPI.AssistTool.SetWindowLocationInScreen(this);

            // Setting ScaleValue also runs the property's own coerce callback on this window, so
            // the 0.1 floor applies whatever MainWindow is.
            ScaleValue = (double)OnCoerceScaleValue(MainWindow, scaleValue);

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            LogHelper.WriteLog(string.Format("Application Startup CalculateScale Time: {0}", DateTime.Now - AppTimeTool.Instance.AppStartupTime));
            // System and tray starts stay hidden until LoadingAnimationCallBack shows the window.
            if (isFirstOpen != 2)
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
         
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           
            this.CalculateScale();
        }
        #endregion
        #endregion

        #region lbx_menu1_SelectionChanged
        /// <summary>
        /// When sender is lbx_menu1, info and info1 are the same entry, so the control is loaded at
        /// most once. The background border is shown only for the first entry.
        /// </summary>
        private void lbx_menu1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = sender as ListBox;
            SmartAssist.UIConfig.ControlInfo info = item?.SelectedItem as SmartAssist.UIConfig.ControlInfo;
            if (this.lbx_menu1.SelectedItem != null)
            {
                SmartAssist.UIConfig.ControlInfo info1 = this.lbx_menu1.SelectedItem as SmartAssist.UIConfig.ControlInfo;

                if (info1.UIControl == null)
                {
                    HomeViewModel.Instance.TryUpdateControl(info1);
                }
            }
            if (info?.UIControl == null)
            {
                if (info == null) return;
                HomeViewModel.Instance.TryUpdateControl(info);
            }
            if (lbx_menu1.SelectedItem == null) return;
            HomeViewModel.Instance.CurrentShowModuleId = info?.ControlID;
            if (lbx_menu1.SelectedIndex == 0)
                this.border_bg.Visibility = Visibility.Visible;
            else
            {

                this.border_bg.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        /// <summary>
        /// Holds the last key event seen by the menu and is null before any key press.
        /// KeyboardDevice.Modifiers reports the keyboard's current state, so the check below sees
        /// whether Ctrl is held now, not when the event was stored.
        /// </summary>
        KeyEventArgs Ctrl;
        /// <summary>
        /// Swallows Ctrl+click, which a ListBox uses to toggle an item's selection, so the current
        /// page cannot be deselected.
        /// </summary>
        private void lbx_menu1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Ctrl != null && Ctrl.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }

        private void lbx_menu1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Ctrl = e;
            // Ctrl+Space also toggles selection in a ListBox and is swallowed for the same reason.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control) && e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Showing the window goes through Dispatcher.Invoke so it runs on the UI thread. A tray
        /// start then tells the loading process to close. A system start closes the launching
        /// animation instead. Both then do the same start-up work as the icon path in Loaded.
        /// </summary>
        private void LoadingAnimationCallBack(bool IsTrayStart)
        {
            this.Dispatcher.Invoke((System.Action)(() =>
            {
                this.Show();
                this.Visibility = Visibility.Visible;
                ShowInTaskbar = true;
            }));
            if (IsTrayStart)
            {
                SmartEngine.SmartAssist.App.s_send_close();
            }
            else
            {
                View.LaunchingView.WinAnimation.LaunchingViewClose();
            }
            LPCMsgHelper.Instance.SendMsgToModule("reset_color_settings", PCMMessageModule.PcmMessageModuleColormanager);
            var runtime = (DateTime.Now - AppTimeTool.Instance.AppStartupTime).TotalSeconds;
            BigDataMethod.showEvent(HomeViewBigData.S主界面打开, "F0001", runtime.ToString());
            LogHelper.WriteLog(string.Format("Application startup open time: {0}s", runtime));
        }
    }
}
