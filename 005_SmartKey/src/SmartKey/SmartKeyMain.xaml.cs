/*
 * A singleton popup window that shows up to seventeen device-feature controls and a scene
 * selector, and forwards the user's changes to SetProperties. Showing the window starts a
 * background query of abilities and scene, ITS and noise status. ParseAllability, SetSceneStatus,
 * AnalyzeITS and AnalyzeNoise write those answers into the controls and into shared per-slot
 * availability flags. show_grid then lays the available slots out over three grid pages, in an
 * order chosen by the current or predicted scene, and switch_button's page index picks the visible
 * page. A per-scene shortcut table kept as JSON in the registry drives the header shortcut, its
 * launch and its reset.
 */
using PluginAPI;
using SmartKey.Common;
using SmartKey.PopWindows;
using SmartEngine.SmartKey;
using SmartKey.UControl;
using SmartKey.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Threading;

namespace SmartKey
{
    /// <summary>
    /// SmartKeyMain.xaml 的交互逻辑
    /// </summary>
    public partial class SmartKeyMain : Window
    {

        /// <summary>
        /// Backing field for Instance. Window_Closed sets it back to null, so the next Instance
        /// access builds a fresh window.
        /// </summary>
        private static SmartKeyMain _instance = null;

        /// <summary>
        /// Found as the "LoadingStory" resource and started in the constructor. ParseAllability
        /// stops it once, when it also hides grid_loading.
        /// </summary>
        Storyboard storyboard_loading;

        /// <summary>
        /// Header image for shortcut entries of ProgramType 0. Get_dic_mod loads it before its
        /// first Set_customize call, which reads it.
        /// </summary>
        BitmapImage Default_image5;

        /// <summary>
        /// Message id passed to SendMessage in s_send_start_home, with a COPYDATASTRUCT as lParam.
        /// </summary>
        const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Creates the window on first access. Hiding keeps the same object alive, and only
        /// Window_Closed makes a later access build a new one.
        /// </summary>
        public static SmartKeyMain Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SmartKeyMain();
                return _instance;
            }
        }

        /// <summary>
        /// Becomes true the first time ParseAllability hides the loading overlay, so that block
        /// runs only once.
        /// </summary>
        bool smart_key_data_laod = false;
        /// <summary>
        /// Set by ParseAllability when any entry has id F0900. It is never cleared, so it carries
        /// over between calls, and it is one of the three conditions for hiding the loading
        /// overlay.
        /// </summary>
        bool _is_0900 = false;

        //监听窗口是否显示
        public bool WinIsShow = false;

        /// <summary>
        /// True only while the first-run GuideAnimation dialog is open inside ShowWin(ref bool,
        /// string).
        /// </summary>
        public bool IsShowGuideAnimation = false;

        /// <summary>
        /// Slot table: the array index equals each control's Tag. The click handlers switch on that
        /// Tag, and the scene order arrays list these indices.
        /// </summary>
        UserControl[] _arr_btn = new UserControl[17];
        /// <summary>
        /// Per-slot visibility flag. show_grid places only slots whose flag is true. set_btn_select
        /// and AnalyzeColor write it as "reported value is not 0".
        /// </summary>
        bool[] _arr_ability = new bool[17];
        /// <summary>
        /// Records every slot index that has been written at least once. Its Count reaching 13 is
        /// one of the conditions for hiding the loading overlay. Writes go through set_btn_select,
        /// except slot 3, which ParseAllability writes directly.
        /// </summary>
        Dictionary<int, bool> _dic_ability = new Dictionary<int, bool>();

        /// <summary>
        /// Display order for the Game scene. Each order array is a permutation of all 17 slot
        /// indices. show_grid walks it and skips unavailable slots, so the order only decides
        /// position, never visibility.
        /// </summary>
        int[] _arr_game = new int[] { 0, 4, 5, 3, 1, 6, 8, 9, 7, 10, 11, 12, 13, 14, 15, 16, 2 };
        /// <summary>
        /// Work, Recreation, Study and Custom use the same order as show_grid's default array.
        /// </summary>
        int[] _arr_work = new int[] { 0, 1, 5, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 2 };
        /// <summary>
        /// DCC order: colour management (3) comes first and the refresh-rate slot (15) moves
        /// forward to sixth place.
        /// </summary>
        int[] _arr_dcc = new int[] { 3, 1, 5, 8, 0, 15, 7, 6, 9, 10, 11, 12, 13, 14, 4, 16, 2 };
        int[] _arr_meeting = new int[] { 8, 3, 1, 6, 5, 0, 4, 7, 9, 10, 11, 12, 13, 14, 15, 16, 2 };
        int[] _arr_recreation = new int[] { 0, 1, 5, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 2 };
        int[] _arr_study = new int[] { 0, 1, 5, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 2 };
        int[] _arr_custom = new int[] { 0, 1, 5, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 2 };


        /// <summary>
        /// Shortcut entry per scene. It is loaded from or seeded into the registry by Get_dic_mod,
        /// replaced wholesale after the settings dialog, and rewritten by Reset_f. Lookups go
        /// through Get_entry_mode, which falls back to Mode.Work, so the table must contain a Work
        /// entry.
        /// </summary>
        private Dictionary<Mode, ProgramScene> dic_mode_p = new Dictionary<Mode, ProgramScene>();
        /// <summary>
        /// True only while the shortcut SettingWindow is modal. ShowWin() does nothing while it is
        /// set.
        /// </summary>
        private bool is_show_tip = false;


        /// <summary>
        /// The order matters here. initButton must fill _arr_btn before any parse or layout call
        /// touches it. Get_dic_mod calls Set_customize, which writes named XAML elements, so it
        /// must run after InitializeComponent.
        /// </summary>
        public SmartKeyMain()
        {
            InitializeComponent();
            //设置窗口位置
            this.Top = SystemParameters.PrimaryScreenHeight - 423;
            this.Left = SystemParameters.PrimaryScreenWidth - 473;

            initButton();
            Get_dic_mod();

            this.DataContext = SmartKeyModel.Instance;

            // The page shown is the one switch_button selects.
            DependencyPropertyDescriptor.FromProperty(SwitchButton.SelectedIndexProperty, typeof(SwitchButton)).AddValueChanged(switch_button, (s, e) => ShowPage());
            // Applies the initial SelectedIndex once, because the value-changed hook only fires on
            // later changes.
            ShowPage();

            this.Loaded += SmartKeyWindow_Loaded;
            this.Unloaded += SmartKeyWindow_Unloaded;

            // These providers answer SetProperties with the current mode or predicted scene as
            // integer text. Window_Closed detaches them.
            SetProperties.Instance.SceneCurrentMode+= Instance_SceneCurrentMode;
            SetProperties.Instance.SceneCurrentPredict+= Instance_SceneCurrentPredict;

            storyboard_loading = this.FindResource("LoadingStory") as Storyboard;
            // The loading animation keeps running until ParseAllability meets its completion
            // condition.
            storyboard_loading.Begin();

            // Losing activation, for example through a click on another window, hides the popup
            // through the same path as the close button.
            this.Deactivated += SmartKeyMain_Deactivated;
        }

        private void SmartKeyMain_Deactivated(object sender, EventArgs e)
        {
            // Hides rather than closes, so the singleton and its controls survive for the next
            // ShowWin.
            Windows_close();
        }

        /// <summary>
        /// Raised from the Loaded handler, once the window has been loaded.
        /// </summary>
        public delegate void smartKeyMainLoaded();
        public event smartKeyMainLoaded SmartKeyMainLoaded;

    
        /// <summary>
        /// Layout for the WM_COPYDATA payload. lpData is marshalled as a pointer to an ANSI string,
        /// and cbData must count its bytes, including the terminator, as s_send_start_home computes
        /// it.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;

            public int cbData;

            [MarshalAs(UnmanagedType.LPStr)] public string lpData;
        }

        //切换窗体current_mode
        private string Instance_SceneCurrentPredict()
        {
            // Returns the predicted scene's integer enum value as decimal text.
            return ((int)SmartKeyModel.Instance.PredictScene).ToString();
        }

        //选择主窗体scene
        private string Instance_SceneCurrentMode()
        {
            // Returns the selected mode's integer enum value as decimal text. In Smart mode that
            // is Smart's own value, not the predicted scene's.
            return ((int)SmartKeyModel.Instance.Mode).ToString();
        }

        #region 主窗口显示逻辑
        /// <summary>
        /// 主窗口显示
        /// </summary>
        public void ShowWin()
        {
            // There are three cases. While the settings dialog is open, nothing happens. If the
            // window is already shown, the call hides it, so repeated calls toggle. Otherwise the
            // window is shown.
            if (is_show_tip)
            { 
            }
            else if (this.WinIsShow)
            {
                this.Windows_close();
            }
            else
            {
                // Closes any open scene-picker tip, so the window always opens without it. Null
                // arguments are fine because the handler ignores them.
                showTips_PreviewMouseUp(null, null);

                // Pages are 1-based (ShowPage maps 1 to grid1), so the window always opens on the
                // first page.
                switch_button.SelectedIndex = 1;

                this.Show();
                this.WinIsShow = true;

                //停止自动关闭
                TaskHelper.Instance.StopTimerClose();

                //上报数据
                report_data();

                // The four status queries run on a thread-pool task, so the window appears without
                // waiting for them.
                Task task = new Task(() =>
                {
                    SetProperties.Instance.GetAbility();

                    SetProperties.Instance.GetSceneStatus();
                    SetProperties.Instance.GetITSStatus();
                    SetProperties.Instance.GetNCStatus();
                });
                task.Start();


                //将窗口置于前台显示
                IntPtr thisWnd = new WindowInteropHelper(this).Handle;
                // The handle exists at this point because Show() has already created the native
                // window.
                WindowsHelper.SetWindowToFront_PCM(thisWnd);

                LogHelper.WriteLog("SmartKeyMain show");
            }
        }

        /// <summary>
        /// 主窗口显示
        /// </summary>
        public void ShowWin(ref bool isFirst, string ability)
        {
            // isFirst is a first-show flag held by the caller. The one-time setup below runs once
            // and then clears it.
            if (isFirst)
            {
                // The first-run registry flag is written only when the process runs elevated. The
                // set_first_ui_run message is sent whenever the flag is unset, so without
                // elevation it is sent again on every first show of a session.
                if (!RegistryHelper.Instance.GetFirstRunReg())
                {
                    if (App.IsRunAsAdmin())
                    {
                        RegistryHelper.Instance.SetFirstRunReg();
                    }
                    SetProperties.Instance.SendMsgToModule("set_first_ui_run", PCMMessageModule.PcmMessageModuleAssistSmartKey);
                }

                // The guide animation is modal and runs only until its registry flag is set.
                // IsShowGuideAnimation stays true for exactly the time the dialog is open.
                if (!RegistryHelper.Instance.GetSmartKeyIsFirst())
                {
                    IsShowGuideAnimation = true;
                    GuideAnimation dialog = new GuideAnimation();
                    dialog.ShowDialog();
                    RegistryHelper.Instance.SetSmartKeyIsFirst();
                    IsShowGuideAnimation = false;
                }
                // Clearing the caller's flag through ref keeps the block above from running on
                // later calls with the same variable.
                isFirst = false;
            }
            // Parsing comes before showing, so the controls already reflect the passed abilities
            // when the window appears.
            ParseAllability(ability);

            ShowWin();
        }

        /// <summary>
        /// 上报出场时的场景以及程序或智慧模式类型 场景的数字代表减去1
        /// </summary>
        public void report_data()
        {
            Mode model;

            // In Smart mode the scene actually in effect is the predicted one, so that scene is
            // reported.
            if (SmartKeyModel.Instance.Mode == Mode.Smart)
            {
                model = SmartKeyModel.Instance.PredictScene;
            }
            else
            {
                model = SmartKeyModel.Instance.Mode;
            }

            // With no scene, nothing is reported.
            if (model == Mode.None)
                return;

            // A scene with no entry reports the Work entry, which is the one shown.
            ProgramScene temp_p = dic_mode_p[Get_entry_mode(model)];
            // The third argument depends on the shortcut type: 0 sends "4" and 1 sends "6". Any
            // other type, such as 2, sends nothing. The second argument is the scene's enum value
            // minus one; a value of 3, for example, is reported as "2".
            if (temp_p.ProgramType == 0)
            {
                BDataMethod.reportEvent("SMK0001", ((int)model - 1).ToString(), "4");
            }
            else if (temp_p.ProgramType == 1)   
            {
                BDataMethod.reportEvent("SMK0001", ((int)model - 1).ToString(), "6");
            }
        }
        #endregion

        #region 整个窗口的关闭部分
        /// <summary>
        /// 窗口卸载时标记为未显示
        /// </summary>
        private void SmartKeyWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Keeps WinIsShow in step with the window if it is unloaded without passing through
            // Windows_close.
            WinIsShow = false;
        }
        #endregion

        #region 界面初始化部分
        /// <summary>
        /// 窗体初始化加载
        /// </summary>
        private void SmartKeyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Raised only when something has subscribed.
            if (SmartKeyMainLoaded != null)
            {
                SmartKeyMainLoaded();
            }
        }

        /// <summary>
        /// Builds all 17 slot controls once. Each control's Tag equals its slot index. For
        /// multi-option buttons, LstText and LstSource are parallel lists, so item i's label and
        /// image must stay at the same position. AnalyzeITS, AnalyzePower, AnalyzeColor and
        /// AnalyzeNoise later rebuild some of these lists.
        /// </summary>
        private void initButton()
        {
            #region UControl初始化

            FunctionButton its = new FunctionButton();
            its.LstText = new List<string>();
            its.LstText.Add(SEUIText.Instance.ItsText.Eco);
            its.LstText.Add(SEUIText.Instance.ItsText.Turbo);
            its.LstText.Add(SEUIText.Instance.ItsText.Auto);
            its.LstText.Add(SEUIText.Instance.ItsText.Geek);
            its.LstSource = new List<ImageSource>();
            // The images are not in file-number order: its1, its3, its2 and its4 pair with Eco,
            // Turbo, Auto and Geek by position. AnalyzeITS rebuilds the list with the same
            // pairing.
            its.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its1.png")));
            its.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its3.png")));
            its.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its2.png")));
            its.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its4.png")));
            its.Title = "性能切换";

            // All multi-option buttons share Arr_btn_Click, which tells them apart by Tag.
            its.Click += Arr_btn_Click;
            // Tag holds a boxed int. The click handlers compare Tag.ToString(), so this value must
            // match a case string such as "0".
            its.Tag = 0;
            // Sent as the last argument of the SMK1003 click report.
            its.PluginID = "F1001";
            _arr_btn[0] = its;

            FunctionButton pw = new FunctionButton();
            pw.LstText = new List<string>();
            // The fourth option is present only while AnalyzePower sees nightbility 1. Otherwise
            // it is rebuilt with the first three.
            pw.LstText.Add("常规模式");
            pw.LstText.Add("智能快充");
            pw.LstText.Add("养护模式");
            pw.LstText.Add("夜间优化");
            pw.LstSource = new List<ImageSource>();
            pw.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_pw2.png")));
            pw.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_pw3.png")));
            pw.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_pw1.png")));
            pw.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_pw4.png")));
            pw.Title = "充电设置";
            pw.Click += Arr_btn_Click;
            pw.Tag = 1;
            pw.PluginID = "F1002";
            _arr_btn[1] = pw;

            // Slot 2 is placed last in every order array.
            FunctionButton backlit = new FunctionButton();
            backlit.LstText = new List<string>();
            backlit.LstText.Add("自动");
            backlit.LstText.Add("低");
            backlit.LstText.Add("高");
            backlit.LstText.Add("关闭");
            backlit.LstSource = new List<ImageSource>();
            backlit.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its1.png")));
            backlit.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its1.png")));
            backlit.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its1.png")));
            backlit.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_its1.png")));
            backlit.Title = "键盘背光";
            backlit.Tag = 2;
            _arr_btn[2] = backlit;

            FunctionButton color = new FunctionButton();
            color.LstText = new List<string>();
            color.LstText.Add(SEUIText.Instance.ColorManagerText.Default1);
            color.LstText.Add(SEUIText.Instance.ColorManagerText.Adobe1);
            color.LstText.Add(SEUIText.Instance.ColorManagerText.SRGB1);
            color.LstText.Add(SEUIText.Instance.ColorManagerText.P31);
            color.LstSource = new List<ImageSource>();
            color.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_color4.png")));
            color.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_color3.png")));
            color.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_color1.png")));
            color.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_color2.png")));
            color.Title = "色彩管理";
            color.Click += Arr_btn_Click;
            color.Tag = 3;
            color.PluginID = "F2003";
            _arr_btn[3] = color;

            // Two-state control: TSource and FSource are its images for the checked and unchecked
            // states, and set_btn_select checks it when the reported value is 2.
            FunctionBoolButton wifi_restore = new FunctionBoolButton();
            wifi_restore.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_wifi_restore1.png"));
            wifi_restore.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_wifi_restore2.png"));
            wifi_restore.Text = "断网恢复";
            wifi_restore.Click += Arr_btn_bool_Click;
            wifi_restore.Tag = 4;
            wifi_restore.PluginID = "F3001";
            _arr_btn[4] = wifi_restore;

            // Six options. Index 4, "关闭", is the off state: ParseAllability selects it by passing
            // 5 when F4008 is not 2, and Arr_btn_Click sends enabled=false when it is chosen.
            FunctionButton dolby = new FunctionButton();
            dolby.LstText = new List<string>();
            dolby.LstText.Add("电影");
            dolby.LstText.Add("音乐");
            dolby.LstText.Add("游戏");
            dolby.LstText.Add("语音");
            dolby.LstText.Add("关闭");
            dolby.LstText.Add("自动");
            dolby.LstSource = new List<ImageSource>();
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby3.png")));
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby2.png")));
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby4.png")));
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby1.png")));
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby6.png")));
            dolby.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_dolby5.png")));
            dolby.Title = "杜比音效";
            dolby.Click += Arr_btn_Click;
            dolby.Tag = 5;
            dolby.PluginID = "F4008";
            _arr_btn[5] = dolby;

            // AnalyzeNoise rebuilds this list on every get_nc_status reply and can drop options,
            // so an index does not map to a fixed mode. Get_microphone_mode converts by label
            // instead.
            FunctionButton microphone = new FunctionButton();
            microphone.LstText = new List<string>();
            microphone.LstText.Add("关闭降噪");
            microphone.LstText.Add("多人通话");
            microphone.LstText.Add("单人通话");
            microphone.LstText.Add("人声定位");
            microphone.LstText.Add("机主声音");
            microphone.LstSource = new List<ImageSource>();
            microphone.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_microphone5.png")));
            microphone.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_microphone2.png")));
            microphone.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_microphone1.png")));
            microphone.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_microphone4.png")));
            microphone.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_microphone3.png")));
            microphone.Title = "麦克风降噪";
            microphone.Click += Arr_btn_Click;
            microphone.Tag = 6;
            microphone.PluginID = "F40061";
            _arr_btn[6] = microphone;

            FunctionBoolButton gesture = new FunctionBoolButton();
            gesture.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_gesture1.png"));
            gesture.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_gesture2.png"));
            gesture.Text = "触控板手势";
            gesture.Click += Arr_btn_bool_Click;
            gesture.Tag = 7;
            gesture.PluginID = "F40041";
            _arr_btn[7] = gesture;

            // Slots 8 and 9 are filled from the F3001 ability entry, together with slot 4.
            FunctionBoolButton protection = new FunctionBoolButton();
            protection.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_protection1.png"));
            protection.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_protection2.png"));
            protection.Text = "带宽保护";
            protection.Click += Arr_btn_bool_Click;
            protection.Tag = 8;
            protection.PluginID = "F30013";
            _arr_btn[8] = protection;

            FunctionBoolButton ap = new FunctionBoolButton();
            ap.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_ap1.png"));
            ap.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_ap2.png"));
            ap.Text = "WIFI自动切换";
            ap.Click += Arr_btn_bool_Click;
            ap.Tag = 9;
            ap.PluginID = "F30014";
            _arr_btn[9] = ap;

            FunctionBoolButton sr = new FunctionBoolButton();
            sr.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_sr1.png"));
            sr.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_sr2.png"));
            sr.Text = "超级分辨率";
            sr.Click += Arr_btn_bool_Click;
            sr.Tag = 10;
            sr.PluginID = "F2001";
            _arr_btn[10] = sr;

            FunctionBoolButton speaker = new FunctionBoolButton();
            speaker.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_speaker1.png"));
            speaker.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_speaker2.png"));
            speaker.Text = "扬声器降噪";
            speaker.Click += Arr_btn_bool_Click;
            speaker.Tag = 11;
            speaker.PluginID = "F40062";
            _arr_btn[11] = speaker;

            // Slots 12 and 13 are filled from the F4004 entry, together with the touchpad slot 7.
            FunctionBoolButton tof = new FunctionBoolButton();
            tof.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_tof1.png"));
            tof.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_tof2.png"));
            tof.Text = "隔空手势";
            tof.Click += Arr_btn_bool_Click;
            tof.Tag = 12;
            tof.PluginID = "F40043";
            _arr_btn[12] = tof;

            FunctionBoolButton touch = new FunctionBoolButton();
            touch.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_touch1.png"));
            touch.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_touch2.png"));
            touch.Text = "触摸屏手势";
            touch.Click += Arr_btn_bool_Click;
            touch.Tag = 13;
            touch.PluginID = "F40042";
            _arr_btn[13] = touch;

            FunctionBoolButton fo = new FunctionBoolButton();
            fo.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_fo1.png"));
            fo.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_fo2.png"));
            fo.Text = "开盖开机";
            fo.Click += Arr_btn_bool_Click;
            fo.Tag = 14;
            fo.PluginID = "F4002";
            _arr_btn[14] = fo;

            // Three options. ParseAllability passes F2004 minus one into set_btn_select, which
            // subtracts one again.
            FunctionButton arr = new FunctionButton();
            arr.LstText = new List<string>();
            arr.LstText.Add("低刷新率");
            arr.LstText.Add("自动刷新率");
            arr.LstText.Add("高刷新率");
            arr.LstSource = new List<ImageSource>();
            arr.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_arr1.png")));
            arr.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_arr2.png")));
            arr.LstSource.Add(new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_arr3.png")));
            arr.Title = "动态刷新率";
            arr.Click += Arr_btn_Click;
            arr.Tag = 15;
            arr.PluginID = "F2004";
            _arr_btn[15] = arr;

            // Filled from the "status" value of the F4010 entry.
            FunctionBoolButton attention = new FunctionBoolButton();
            attention.TSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_attention1.png"));
            attention.FSource = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/SmartKay/function_attention2.png"));
            attention.Text = "转头侦测";
            attention.Click += Arr_btn_bool_Click;
            attention.Tag = 16;
            attention.PluginID = "F4010";
            _arr_btn[16] = attention;

            #endregion
        }
        #endregion

        #region 解析数据部分
        /// <summary>
        /// 解析场景状态
        /// </summary>
        /// <param name="status"></param>
        public void SetSceneStatus(string status)
        {
            // Any exception, such as invalid JSON or a missing "cmd" key, is swallowed, and the
            // message is ignored.
            try
            {
                JObject jObj = JObject.Parse(status);
                // Only "predict" and "get_scene_status" messages are handled. Both update the
                // timestamp and whether the custom scene is offered.
                if (jObj["cmd"].ToString() == "predict" || jObj["cmd"].ToString() == "get_scene_status")
                {
                    SmartKeyModel.Instance.Timestamp = ConversionTool.json_string(jObj, "timestamp");
                    SmartKeyModel.Instance.IsCustomVisible = ConversionTool.json_int(jObj, "issupportcustom") == 1;
                    if (SmartKeyModel.Instance.IsCustomVisible)
                    {
                        CustomRadioBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CustomRadioBtn.Visibility = Visibility.Collapsed;
                    }

                    // Whether reset is enabled arrives only with get_scene_status.
                    if (jObj["cmd"].ToString() == "get_scene_status")
                    {
                        SmartKeyModel.Instance.IsEnabledReset = ConversionTool.json_int(jObj, "resetenable") == 1;
                    }

                    //chgtype为2时为智慧模式预测的场景
                    bool isPredict = ConversionTool.json_int(jObj, "chgtype") == 2;
                    // chgtype 2 switches to Smart with the predicted scene. Otherwise only
                    // get_scene_status sets the mode directly. A "predict" with any other chgtype
                    // changes only timestamp and custom visibility.
                    if (isPredict)
                    {
                        SmartKeyModel.Instance.Mode = Mode.Smart;
                        SmartKeyModel.Instance.PredictScene = (Mode)ConversionTool.json_int(jObj, "stype");
                        // Both branches refresh the header shortcut and re-lay out the buttons,
                        // because the order array depends on the scene.
                        Set_customize(SmartKeyModel.Instance.PredictScene);
                        show_grid();
                    }
                    else if (jObj["cmd"].ToString() == "get_scene_status")
                    {
                        SmartKeyModel.Instance.Mode = (Mode)ConversionTool.json_int(jObj, "stype");
                        Set_customize(SmartKeyModel.Instance.Mode);
                        show_grid();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 解析ability
        /// </summary>
        /// <param name="ability"></param>
        public void ParseAllability(string ability)
        {
            // The input is a JSON array of objects, each with "id", an integer "ability" (1 means
            // supported) and an "items" string that holds its own JSON object. Any failure to
            // parse the outer array is logged and ends the call.
            try
            {
                JArray jObj = JArray.Parse(ability);
                //  enabled : 是否支持某个功能
                //  enabled取整数，没有使用布尔值
                //    items : 能力的值
                foreach (JObject ja in jObj)
                {
                    // A per-entry try lets one malformed entry be logged while the rest are still
                    // processed.
                    try
                    {
                        string id = ConversionTool.json_string(ja, "id");
                        bool enabled = ConversionTool.json_int(ja, "ability") == 1;

                        if (id == "F0900")
                        {
                            _is_0900 = true;
                        }

                        // The reported value goes down by one here and by one more in
                        // set_btn_select. A value of 3 becomes 2, selects index 1 and marks the
                        // slot available. An unsupported entry passes 0, which hides the slot.
                        if (id == "F1001")//01
                        {
                            int items;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                items = ConversionTool.json_int(def, "F1001") - 1;
                            }
                            else
                            {
                                items = 0;
                            }
                            set_btn_select(0, items);
                            continue;
                        }
                        else if (id == "F3001")//02
                        {

                            // One entry carries three switches: F3001 feeds slot 4, F30013 slot 8
                            // and F30014 slot 9. For each, 0 hides it, 1 shows it unchecked and 2
                            // shows it checked.
                            int mode;
                            int protectionMode;
                            int apSwitchMode;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                mode = ConversionTool.json_int(def, "F3001");
                                protectionMode = ConversionTool.json_int(def, "F30013");
                                apSwitchMode = ConversionTool.json_int(def, "F30014");
                            }
                            else
                            {
                                mode = 0;
                                protectionMode = 0;
                                apSwitchMode = 0;
                            }
                            // The model keeps the raw values as well as the buttons.
                            SmartKeyModel.Instance.RestoreMode = mode;
                            SmartKeyModel.Instance.ProtectionMode = protectionMode;
                            SmartKeyModel.Instance.ApSwitchMode = apSwitchMode;

                            set_btn_select(4, mode);
                            set_btn_select(8, protectionMode);
                            set_btn_select(9, apSwitchMode);
                            continue;
                        }
                        else if (id == "F2003")//03 色彩管理
                        {

                            // colortype is read from the entry itself, not from its items. If the
                            // entry is unsupported it stays 0, and AnalyzeColor then leaves the
                            // option list and selection unchanged.
                            int mode;
                            int colorType = 0;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                mode = ConversionTool.json_int(def, "F2003");
                                colorType = ConversionTool.json_int(ja, "colortype");
                            }
                            else
                            {
                                mode = 0;
                            }

                           
                            // The model keeps the mode plus one: a reported 4 is stored as 5.
                            SmartKeyModel.Instance.ColorMode = mode + 1;

                            AnalyzeColor(colorType, mode);
                            // Slot 3 is not set through set_btn_select, so its _dic_ability entry
                            // is written here directly.
                            _dic_ability[3] = mode != 0;
                            continue;
                        }
                        else if (id == "F4004")//04 触控板手势
                        {

                            // The three values go to different slots: F40041 to slot 7, F40043 to
                            // slot 12 and F40042 to slot 13.
                            int threeMode;
                            int gestureTouchscreen;
                            int gestureTof;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                threeMode = ConversionTool.json_int(def, "F40041");
                                gestureTouchscreen = ConversionTool.json_int(def, "F40042");
                                gestureTof = ConversionTool.json_int(def, "F40043");
                            }
                            else
                            {
                                threeMode = 0;
                                gestureTouchscreen = 0;
                                gestureTof = 0;
                            }
                            set_btn_select(7, threeMode);
                            set_btn_select(12, gestureTof);
                            set_btn_select(13, gestureTouchscreen);
                            continue;
                        }
                        else if (id == "F2001")//05 超级分辨率
                        {
                            int mode;
                            if (enabled)
                            { 
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                mode = ConversionTool.json_int(def, "F2001");
                            }
                            else
                            {
                                mode = 0;
                            }
                            set_btn_select(10, mode);
                            continue;
                        }
                        else if (id == "F4006")//06 扬声器降噪
                        {
                            // F40061 drives the microphone option slot 6, and F40062 the speaker
                            // switch slot 11.
                            int modeDiscord;
                            int modeSet;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                modeDiscord = ConversionTool.json_int(def, "F40061");
                                modeSet = ConversionTool.json_int(def, "F40062");
                            }
                            else
                            {
                                modeDiscord = 0;
                                modeSet = 0;
                            }
                            // The model keeps the raw microphone value, while set_btn_select
                            // selects its value minus one in whatever list AnalyzeNoise last
                            // built.
                            SmartKeyModel.Instance.MicrophoneMode = modeDiscord;
                            set_btn_select(6, modeDiscord);
                            set_btn_select(11, modeSet);
                            continue;
                        }
                        else if (id == "F4008")//07
                        {
                            int dolby;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                // When F4008 is not 2, 5 is passed, which selects index 4, "关闭".
                                // Otherwise dolby_mode plus one is passed. For example, dolby_mode
                                // 1 gives 2, which selects index 1, "音乐".
                                if (ConversionTool.json_int(def, "F4008") != 2)
                                {
                                    //关闭杜比音效
                                    dolby = 5;
                                }
                                else
                                {
                                    dolby = ConversionTool.json_int(def, "dolby_mode") + 1;
                                }

                            }
                            else
                            {
                                // An unsupported entry passes 0, which hides the Dolby slot.
                                dolby = 0;

                            }
                            SmartKeyModel.Instance.DolbyMode = dolby;
                            set_btn_select(5, dolby);
                            continue;
                        }
                        else if (id == "F1002")//08
                        {
                            // charge starts at 0, so an unsupported entry hides the slot.
                            int charge = 0;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                charge = ConversionTool.json_int(def, "F1002") - 1;
                                // AnalyzePower runs before set_btn_select, so the option list
                                // already has its final length when the index is set. For example,
                                // F1002 = 3 gives charge 2 and selects index 1.
                                AnalyzePower(ConversionTool.json_int(def, "nightbility"));
                            }

                            set_btn_select(1, charge);
                            continue;
                        }
                        else if (id == "F4002")//09
                        {
                            int foMode = 0;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                foMode = ConversionTool.json_int(def, "F4002");
                            }

                            set_btn_select(14, foMode);
                            continue;
                        }
                        else if (id == "F2004")//10
                        {
                            int AdrMode = 0;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                // As with F1001, the value is reduced by one here and by one more
                                // in set_btn_select.
                                AdrMode = ConversionTool.json_int(def, "F2004") - 1;
                            }

                            set_btn_select(15, AdrMode);
                            continue;

                        }
                        else if (id == "F4010")//11
                        {
                            int AttentionMode = 0;
                            if (enabled)
                            {
                                string str = ConversionTool.json_string(ja, "items");
                                JObject def = JObject.Parse(str);
                                AttentionMode = ConversionTool.json_int(def, "status");
                            }

                            set_btn_select(16, AttentionMode);
                            continue;

                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("ParseAllability error ex:" + ex.Message + ",");
                    }

                    // Every recognised id ends with continue, so this re-layout runs only for
                    // entries with other ids (F0900 among them) or after a caught exception.
                    show_grid();
                }

                // The overlay hides once, when three things hold: it has not been hidden yet,
                // F0900 has been seen in this or an earlier call, and at least 13 distinct slots
                // have been written.
                if (!smart_key_data_laod && _is_0900 && !(_dic_ability.Count < 13))
                {
                    smart_key_data_laod = true;
                    this.grid_loading.Visibility = Visibility.Collapsed;
                    storyboard_loading.Stop();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ParseAllability error e:" + ex.Message);
            }
            
        }

        /// <summary>
        /// Takes a 1-based reported value. A multi-option button selects value minus one, a
        /// two-state button is checked only for 2, and any nonzero value makes the slot available.
        /// For example, 0 gives selection -1 and hides the slot, while 3 selects index 2.
        /// </summary>
        private void set_btn_select(int index, int model)
        {
            if (_arr_btn[index] is FunctionButton)
            {
                FunctionButton button = _arr_btn[index] as FunctionButton;
                button.SelectionItem = model - 1;
            }
            else if (_arr_btn[index] is FunctionBoolButton)
            {
                FunctionBoolButton button = (_arr_btn[index] as FunctionBoolButton);
                button.IsChecked =  model == 2;
            }
            _arr_ability[index] = model != 0;
            _dic_ability[index] = model != 0;
        }

        /// <summary>
        /// 解析色彩管理
        /// </summary>
        /// <param name="colorType"></param>
        public void AnalyzeColor(int colorType, int model)
        {
            try
            {
                FunctionButton color = _arr_btn[3] as FunctionButton;
                // colorType 1 means four options and 2 means two. The lists are rebuilt only when
                // their length differs, so repeated reports do not reload images.
                if (colorType == 1 && color.LstText.Count != 4)
                {
                    color.LstText.Clear();
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.Default1);
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.Adobe1);
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.SRGB1);
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.P31);
                    color.LstSource.Clear();
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color4.png", UriKind.Relative)));
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color3.png", UriKind.Relative)));
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color1.png", UriKind.Relative)));
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color2.png", UriKind.Relative)));
                }
                else if (colorType == 2 && color.LstText.Count != 2)
                {
                    color.LstText.Clear();
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.SRGB1);
                    color.LstText.Add(SEUIText.Instance.ColorManagerText.P31);
                    color.LstSource.Clear();
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color1.png", UriKind.Relative)));
                    color.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_color2.png", UriKind.Relative)));
                }
                // The reported mode is one above the value Get_color_mode sends back for the same
                // label. Under type 1, modes 2 to 5 select Default1, Adobe1, SRGB1 and P31. Under
                // type 2, 4 selects SRGB1 and 5 selects P31. Other values leave the selection
                // unchanged.
                if (colorType == 1)
                {
                    switch (model)
                    {
                        case 2:
                            color.SelectionItem = 0;
                            break;
                        case 3:
                            color.SelectionItem = 1;
                            break;
                        case 4:
                            color.SelectionItem = 2;
                            break;
                        case 5:
                            color.SelectionItem = 3;
                            break;
                    }
                }
                else if (colorType == 2)
                {
                    switch (model)
                    {
                        case 4:
                            color.SelectionItem = 0;
                            break;
                        case 5:
                            color.SelectionItem = 1;
                            break;
                    }
                }
                // The availability flag is set here, but only show_grid reads it, so a new value
                // shows up at the next layout.
                _arr_ability[3] = model != 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AnalyzePower error ex:" + ex.Message);
            }
        }

        /// <summary>
        /// 解析夜间优化
        /// </summary>
        /// <param name="nightbility"></param>
        public void AnalyzePower(int nightbility)
        {
            
            try
            {
                FunctionButton pw = _arr_btn[1] as FunctionButton;
                // nightbility 1 adds the night option as a fourth entry. Any other value keeps
                // three. The list is rebuilt only when its length is wrong.
                if (nightbility == 1 && pw.LstText.Count != 4)
                {
                    pw.LstText.Clear();
                    pw.LstText.Add("常规模式");
                    pw.LstText.Add("智能快充");
                    pw.LstText.Add("养护模式");
                    pw.LstText.Add("夜间优化");
                    pw.LstSource.Clear();
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw2.png", UriKind.Relative)));
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw3.png", UriKind.Relative)));
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw1.png", UriKind.Relative)));
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw4.png", UriKind.Relative)));
                }
                else if (nightbility != 1 && pw.LstText.Count != 3)
                {
                    pw.LstText.Clear();
                    pw.LstText.Add("常规模式");
                    pw.LstText.Add("智能快充");
                    pw.LstText.Add("养护模式");
                    pw.LstSource.Clear();
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw2.png", UriKind.Relative)));
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw3.png", UriKind.Relative)));
                    pw.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_pw1.png", UriKind.Relative)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AnalyzePower error ex:" + ex.Message);
            }
        }

        /// <summary>
        /// 解析性能切换
        /// </summary>
        /// <param name="jsondata"></param>
        public void AnalyzeITS(string jsondata)
        {
            try
            {
                ITSArgs iTSArgs = null;
                // A null result (for example from the JSON literal null) ends the call. Parse
                // errors are caught and logged below.
                iTSArgs = JsonConvert.DeserializeObject<ITSArgs>(jsondata);
                if (iTSArgs == null)
                {
                    return;
                }
                // Only the two ITS commands are handled. Geek_Show 1 offers four modes, and
                // anything else offers three.
                if (iTSArgs.Cmd == "get_its_mode" || iTSArgs.Cmd == "fnq_its_mode")
                {
                    FunctionButton its = _arr_btn[0] as FunctionButton;
                    if (iTSArgs.Geek_Show == 1 && its.LstText.Count != 4)
                    {
                        its.LstText.Clear();
                        its.LstText.Add(SEUIText.Instance.ItsText.Eco);
                        its.LstText.Add(SEUIText.Instance.ItsText.Turbo);
                        its.LstText.Add(SEUIText.Instance.ItsText.Auto);
                        its.LstText.Add(SEUIText.Instance.ItsText.Geek);
                        its.LstSource.Clear();
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its1.png", UriKind.Relative)));
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its3.png", UriKind.Relative)));
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its2.png", UriKind.Relative)));
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its4.png", UriKind.Relative)));
                    }
                    else if (iTSArgs.Geek_Show != 1 && its.LstText.Count != 3)
                    {
                        its.LstText.Clear();
                        its.LstText.Add(SEUIText.Instance.ItsText.Eco);
                        its.LstText.Add(SEUIText.Instance.ItsText.Turbo);
                        its.LstText.Add(SEUIText.Instance.ItsText.Auto);
                        its.LstSource.Clear();
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its1.png", UriKind.Relative)));
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its3.png", UriKind.Relative)));
                        its.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_its2.png", UriKind.Relative)));
                    }
                    // ITS_Mode is 1-based. For example, 3 selects index 2, which is Auto in the
                    // Eco, Turbo, Auto order.
                    its.SelectionItem = iTSArgs.ITS_Mode - 1;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AnalyzeITS error ex:" + ex.Message);
            }
        }

        public void AnalyzeNoise(string jsondata)
        {
            NCArgs NCArgs = null;
            try
            {
                // A parse failure is logged and leaves NCArgs null, so the rest of the method is
                // skipped.
                NCArgs = JsonConvert.DeserializeObject<NCArgs>(jsondata);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AnalyzeNoise JsonConvert error: " + ex.Message);
            }
            if (NCArgs != null)
            {
                if (NCArgs.Cmd == "get_nc_status")
                {

                    // Unlike the other Analyze methods, this rebuilds the list on every reply.
                    // "关闭降噪" and "单人通话" are always present. "多人通话" appears only when Hearset_Mode
                    // is not ON, "人声定位" only when spatial audio is supported and Hearset_Mode is
                    // not ON, and "机主声音" only when voice ID is both ON and enabled. The current
                    // selection is not reset here.
                    FunctionButton microphone = _arr_btn[6]  as FunctionButton;
                    microphone.LstText.Clear();
                    microphone.LstSource.Clear();
                    microphone.LstText.Add("关闭降噪");
                    microphone.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_microphone5.png", UriKind.Relative)));
                    if (NCArgs.Hearset_Mode != NOISECANCELLING_RETURNSTATUS.ON)
                    {
                        microphone.LstText.Add("多人通话");
                        microphone.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_microphone2.png", UriKind.Relative)));
                    }
                    microphone.LstText.Add("单人通话");
                    microphone.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_microphone1.png", UriKind.Relative)));
                    if (NCArgs.IsSupport_Spacial && NCArgs.Hearset_Mode != NOISECANCELLING_RETURNSTATUS.ON)
                    {
                        microphone.LstText.Add("人声定位");
                        microphone.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_microphone4.png", UriKind.Relative)));
                    }
                    if (NCArgs.Voiceid_Mode == NOISECANCELLING_RETURNSTATUS.ON && NCArgs.Voiceid_Enabled)
                    {
                        microphone.LstText.Add("机主声音");
                        microphone.LstSource.Add(new BitmapImage(new Uri("../Res/SmartKay/function_microphone3.png", UriKind.Relative)));
                    }
                }
                // Logged for any successfully parsed reply, including commands other than
                // get_nc_status.
                LogHelper.WriteLog("Set NC Status Finished");
            }
        }

        #endregion

        #region 按钮事件
        /// <summary>
        /// 功能按钮 切换事件
        /// </summary>
        private void Arr_btn_Click(object sender, RoutedEventArgs e)
        {
            FunctionButton temp = sender as FunctionButton;
            if (temp == null)
                return;

            // Tag was stored as an int, so it is compared as text. Tags with no case here (2) send
            // nothing but are still reported below.
            switch (temp.Tag.ToString())
            {
                case "0":
                    // Sends the 0-based selection index. AnalyzeITS reads the mode back as that
                    // index plus one.
                    SetProperties.Instance.SetITSMode(temp.SelectionItem);
                    break;
                case "1":
                    SetProperties.Instance.SetBattery(temp.SelectionItem);
                    break;
                case "3":
                    // Colour modes are sent by label, because the option list has two or four
                    // entries depending on colortype.
                    SetProperties.Instance.SetColormanager(Get_color_mode(temp.LstText[temp.SelectionItem]), 1);
                    break;
                case "5":
                    // Index 4 is "关闭", so choosing it sends enabled=false with that index. Any
                    // other index sends enabled=true.
                    SetProperties.Instance.SetDolbyMode(temp.SelectionItem != 4, temp.SelectionItem);
                    break;
                case "6":
                    FunctionButton mic = _arr_btn[6] as FunctionButton;
                    FunctionBoolButton speaker = _arr_btn[11] as FunctionBoolButton;
                    // Microphone and speaker settings go out together in one call, so changing
                    // either one resends the other's current state.
                    SetProperties.Instance.SetNoiseMode(Get_microphone_mode(mic.LstText[mic.SelectionItem]), speaker.IsChecked);
                    break;
                case "15":
                    SetProperties.Instance.SetARR(temp.SelectionItem);
                    break;
            }

            // Reports the selected mode's value minus one. In Smart mode that is Smart itself, not
            // the predicted scene.
            BDataMethod.clickEvent("SMK1003", ((int)SmartKeyModel.Instance.Mode - 1).ToString(), temp.PluginID);
        }

        /// <summary>
        /// Maps a microphone label to its mode number. Because the list AnalyzeNoise builds varies,
        /// going by label keeps the number stable. For example, if the list is [关闭降噪, 单人通话], index
        /// 1 still sends 2. An unknown label sends 0.
        /// </summary>
        private int Get_microphone_mode(string s)
        {
            int ret = 0;
            switch (s)
            {
                case "关闭降噪":
                    ret = 0;
                    break;
                case "多人通话":
                    ret = 1;
                    break;
                case "单人通话":
                    ret = 2;
                    break;
                case "人声定位":
                    ret = 3;
                    break;
                case "机主声音":
                    ret = 4;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Maps a colour label to the value sent to SetColormanager: Default1 is 1, Adobe1 2, SRGB1
        /// 3 and P31 4. An unknown label gives 0.
        /// </summary>
        private int Get_color_mode(string s)
        {
            int ret = 0;
            if (s == SEUIText.Instance.ColorManagerText.Default1)
            {
                ret = 1;
            }
            else if (s == SEUIText.Instance.ColorManagerText.SRGB1)
            {
                ret = 3;
            }
            else if (s == SEUIText.Instance.ColorManagerText.Adobe1)
            {
                ret = 2;
            }
            else if (s == SEUIText.Instance.ColorManagerText.P31)
            {
                ret = 4;
            }
            return ret;
        }

        /// <summary>
        /// 功能按钮 开关事件
        /// </summary>
        private void Arr_btn_bool_Click(object sender, RoutedEventArgs e)
        {
            FunctionBoolButton temp = sender as FunctionBoolButton;
            if (temp == null)
                return;
            // Each two-state control sends its new IsChecked value to its own setter. The speaker
            // switch (11) instead resends the combined noise setting, as the microphone case does.
            switch (temp.Tag.ToString())
            {
                case "4":
                    SetProperties.Instance.SetWifiRestore(temp.IsChecked);
                    break;
                case "7":
                    SetProperties.Instance.SetPad(temp.IsChecked);
                    break;
                case "8":
                    SetProperties.Instance.SetWifiProtection(temp.IsChecked);
                    break;
                case "9":
                    SetProperties.Instance.SetWifiAPSwitch(temp.IsChecked);
                    break;
                case "10":
                    SetProperties.Instance.SetSR(temp.IsChecked);
                    break;
                case "11":
                    FunctionButton mic = _arr_btn[6] as FunctionButton;
                    FunctionBoolButton speaker = _arr_btn[11] as FunctionBoolButton;
                    SetProperties.Instance.SetNoiseMode(Get_microphone_mode(mic.LstText[mic.SelectionItem]), speaker.IsChecked);
                    break;
                case "12":
                    SetProperties.Instance.SetTof(temp.IsChecked);
                    break;
                case "13":
                    SetProperties.Instance.SetPanel(temp.IsChecked);
                    break;
                case "14":
                    SetProperties.Instance.SetFlipopen(temp.IsChecked);
                    break;
                case "16":
                    SetProperties.Instance.SetAttentionSwitch(temp.IsChecked);
                    break;
            }
            
            BDataMethod.clickEvent("SMK1003", ((int)SmartKeyModel.Instance.Mode - 1).ToString(), temp.PluginID);
            
        }

        /// <summary>
        /// 将按钮排序后分类到三个页面
        /// </summary>
        private void show_grid()
        {

            // Lays the available slots out as three columns across grid rows 0 and 2, six per
            // page. The variable row holds the grid column, column_i the grid row, and column_n
            // the page. With 17 slots at most, pages never exceed three (6 + 6 + 5).
            Grid[] arr_grid = new Grid[] { grid1, grid2, grid3 };

            // This is the default order, used in Smart mode for Mode.None and for any scene
            // without a case. Smart mode has no Custom case, so it also lands here; the default
            // order is the same as _arr_custom.
            int[] arr_btn = new int[] { 0, 1, 5, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 2 };
            if (SmartKeyModel.Instance.Mode == Mode.Smart)
            {
                switch (SmartKeyModel.Instance.PredictScene)
                {
                    case Mode.Game:
                        arr_btn = _arr_game;
                        break;
                    case Mode.Work:
                        arr_btn = _arr_work;
                        break;
                    case Mode.WorkMeeting:
                        arr_btn = _arr_meeting;
                        break;
                    case Mode.Recreation:
                        arr_btn = _arr_recreation;
                        break;
                    case Mode.Study:
                        arr_btn = _arr_study;
                        break;
                    case Mode.DCC:
                        arr_btn = _arr_dcc;
                        break;
                    case Mode.None:
                        break;
                }
            }
            else
            {
                switch (SmartKeyModel.Instance.Mode)
                {
                    case Mode.Game:
                        arr_btn = _arr_game;
                        break;
                    case Mode.Work:
                        arr_btn = _arr_work;
                        break;
                    case Mode.WorkMeeting:
                        arr_btn = _arr_meeting;
                        break;
                    case Mode.Recreation:
                        arr_btn = _arr_recreation;
                        break;
                    case Mode.Study:
                        arr_btn = _arr_study;
                        break;
                    case Mode.DCC:
                        arr_btn = _arr_dcc;
                        break;
                    case Mode.Custom:
                        arr_btn = _arr_custom;
                        break;
                    case Mode.None:
                        break;
                }
            }
            
            int row = -1, column_i = 0, column_n = 0;

            // All three pages are cleared first. A WPF element can have only one parent, so
            // re-adding a button still held by another grid would throw.
            grid1.Children.Clear();
            grid2.Children.Clear();
            grid3.Children.Clear();

            foreach (int i in arr_btn)
            {
                if (_arr_ability[i])
                {
                    // Trace: the 1st to 3rd available slots go to columns 0 to 2 of grid row 0,
                    // and the 4th to 6th to columns 0 to 2 of grid row 2. The 7th wraps to page 2
                    // at column 0, row 0.
                    row++;
                    if (row > 2)
                    {
                        row = 0;
                        column_i += 2;
                    }
                    if (column_i > 2)
                    {
                        column_i = 0;
                        column_n++;
                    }
                    arr_grid[column_n].Children.Add(_arr_btn[i]);
                    Grid.SetColumn(_arr_btn[i], row);
                    Grid.SetRow(_arr_btn[i], column_i);
                }
            }

            // Page count is the last page used plus one. With no available slot it is still 1.
            // SelectedIndex is not adjusted here, so after a shrink it can point past MaxPage
            // until the wheel or ShowWin resets it.
            switch_button.MaxPage = column_n + 1;
        }
        #endregion

      
        private void ShowPage()
        {
            // SelectedIndex is 1-based: 1 shows grid1, 2 grid2 and 3 grid3. Any other value hides
            // all three.
            Grid[] pages = new Grid[] { grid1, grid2, grid3 };
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].Visibility = i + 1 == switch_button.SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region 窗体和按钮事件
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The page buttons show only while the pointer is over the border.
            switch_button.IsShowButton = true;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            switch_button.IsShowButton = false;
        }

        private void Border_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up moves one page forward and wheel down one page back, clamped to 1..MaxPage.
            // A delta of 0 counts as down. An index above MaxPage snaps back to MaxPage on the
            // next wheel up.
            if (e.Delta > 0)
            {
                if (switch_button.SelectedIndex >= switch_button.MaxPage)
                {
                    switch_button.SelectedIndex = switch_button.MaxPage;
                }
                else
                {
                    switch_button.SelectedIndex++;
                }

            }
            else
            {
                if (switch_button.SelectedIndex <= 1)
                {
                    switch_button.SelectedIndex = 1;
                }
                else
                {
                    switch_button.SelectedIndex--;
                }
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Windows_close();
        }

        /// <summary>
        /// Hides rather than closes, so the singleton survives. The TaskHelper close timer started
        /// here is stopped again by the next ShowWin.
        /// </summary>
        private void Windows_close()
        {
            WinIsShow = false;

            TaskHelper.Instance.StartTimerClose();

            this.Hide();
        }

        private void btn_magnify_Click(object sender, RoutedEventArgs e)
        {
            bool createNewMutex;
            // The named mutex tells whether the tray side is present. If it already existed, this
            // call did not create it, so "ShowHome" is sent to that side. If this call created it,
            // nothing is sent and it is disposed straight away.
            Mutex mut_t = new Mutex(true, "SmartEngineTray", out createNewMutex);
            //互斥锁 一个进程
            if (!createNewMutex)
            {
                //向隔壁进程发送信息
                try
                {
                    LogHelper.WriteLog("s_send_start_home begin");
                    s_send_start_home();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("s_send_start_home error" + ex.Message);
                }

            }
            mut_t.Dispose();
            this.Windows_close();
        }

        private void showTips_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Closes the scene tip and unchecks the toggle that opens it.
            showTips.Visibility = Visibility.Collapsed;
            checkBox_scene.IsChecked = false;
        }

        /// <summary>
        /// 切换场景
        /// </summary>
        private void RadioSceneChange_Click(object sender, RoutedEventArgs e)
        {
            // Each scene radio button's Tag must hold a boxed Mode, because the cast unboxes it
            // directly.
            SmartKeyModel.Instance.Mode = (Mode)((RadioButton)sender).Tag;
            // With no prediction yet, Smart mode falls back to Work, so the header and layout
            // below have a concrete scene.
            if (SmartKeyModel.Instance.PredictScene == Mode.None)
            {
                SmartKeyModel.Instance.PredictScene = Mode.Work;
            }
            //发送场景切换命令
            SetProperties.Instance.SetSceneMode(SmartKeyModel.Instance.Mode);

            // Reports the newly chosen mode's value minus one.
            BDataMethod.clickEvent("SMK1002", "Value", ((int)SmartKeyModel.Instance.Mode - 1).ToString());

            Mode temp_mode = SmartKeyModel.Instance.Mode == Mode.Smart ? SmartKeyModel.Instance.PredictScene : SmartKeyModel.Instance.Mode;

            // The header and layout use the scene in effect, which in Smart mode is the predicted
            // one.
            Set_customize(temp_mode);


            show_grid();
        }

        private void checkBox_scene_Click(object sender, RoutedEventArgs e)
        {
            // The scene in effect is the one checked.
            foreach (RadioButton radio in ((Panel)SmartRadioBtn.Parent).Children)
            {
                // Every child of SmartRadioBtn's parent panel must be a RadioButton whose Tag is a
                // Mode. Any other child makes the typed foreach throw.
                radio.IsChecked = (Mode)radio.Tag == SmartKeyModel.Instance.Mode;
            }
            showTips.Visibility = Visibility.Visible;
        }

        #region mousehook
        public void StartMouseHook()
        {
        }
        public void StopMouseHook()
        {
        }
        private void MyMouseEventHandler(int wParam, MouseHookStruct mouseMsg)
        {
            // Only left-button-down acts: it hides the window and calls StopMouseHook. The other
            // listed messages do nothing.
            switch (wParam)
            {
                case 0x200: //WM_MOUSEMOVE
                    break;
                case 0x201: //WM_LBUTTONDOWN
                    Windows_close();
                    StopMouseHook();
                    break;
                case 0x202: //WM_LBUTTONUP
                    break;
                case 0x203:
                    break;
                case 0x204:
                    break;
                case 0x205:
                    break;
                case 0x206:
                    break;
            }
            return;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Any minimise or maximise is undone at once, so the popup always stays at its normal
            // size.
            this.WindowState = WindowState.Normal;
        }
    

        #endregion


        #endregion

        private void win2_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void win2_MouseLeave(object sender, MouseEventArgs e)
        {
        }




        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the singleton makes the next Instance access build a new window. Detaching
            // the providers stops SetProperties from calling into the closed window.
            _instance = null;
            SetProperties.Instance.SceneCurrentMode -= Instance_SceneCurrentMode;
            SetProperties.Instance.SceneCurrentPredict -= Instance_SceneCurrentPredict;
        }


        private void Get_dic_mod()
        {
            // A non-empty registry value replaces the whole table. Any scene missing from it later
            // falls back to Work through Get_entry_mode.
            string str = RegistryHelper.Instance.GetSmartkeyScene();
            if (!string.IsNullOrEmpty(str))
            {
                dic_mode_p = JsonHelper.FromJSON<Dictionary<Mode, ProgramScene>>(str);
            }
            else
            {
                // With nothing stored, the table is seeded with seven scenes, each holding the
                // default ProgramType 0 entry, and written back. Smart and None get no entry, so
                // they use Work's.
                dic_mode_p[Mode.Work] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.Game] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.WorkMeeting] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.Study] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.Recreation] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.DCC] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                dic_mode_p[Mode.Custom] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
                string s = JsonHelper.ToJSON(dic_mode_p);
                RegistryHelper.Instance.UpdateSmartkeyScene(s);
            }

            // Loaded before Set_customize, because the ProgramType 0 branch reads it.
            Default_image5 = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/Customize/DefaultValue5.png"));


            // Shows Work's entry until a scene message or scene click chooses another.
            Set_customize(Mode.Work);
        }

        /// <summary>
        /// The scene whose entry is used: the scene itself, or Work when it has no entry, such as
        /// Smart or None.
        /// </summary>
        private Mode Get_entry_mode(Mode mode)
        {
            return dic_mode_p.ContainsKey(mode) ? mode : Mode.Work;
        }

        /// <summary>
        /// Fills the header shortcut for a scene. A scene without an entry shows the Work entry.
        /// </summary>
        private void Set_customize(Mode mode)
        {
            mode = Get_entry_mode(mode);
            ProgramScene p = dic_mode_p[mode];


            // The tooltip is cleared first, because CheckStringChinese sets one only when it
            // shortens the text.
            customize_text.ToolTip = null;

            // Type 0 shows the default label and image. Type 1 needs the file to exist and uses
            // its associated icon. Type 2 needs the package to be installed and uses ImagePath. A
            // missing target resets the entry, and the header is refreshed again inside Reset_f.
            // Any other type changes nothing but the tooltip.
            if (p.ProgramType == 0)
            {
                customize_text.Text = "快速检索";
                customize_image.Background = new ImageBrush
                {
                    ImageSource = Default_image5
                };
            }
            else if (p.ProgramType == 1)
            {
                if (File.Exists(dic_mode_p[mode].Filepath))
                {
                    BitmapSource bitmapSource = AssistTool.GetAssociatedIconSource(dic_mode_p[mode].Filepath);
                    customize_image.Background = new ImageBrush
                    {
                        ImageSource = bitmapSource
                    };
                    CheckStringChinese(customize_text, p.Name);
                }
                else
                {
                    // Reset_f replaces the entry with a type 0 one and calls Set_customize again.
                    // That second pass takes the type 0 branch, so the recursion stops after one
                    // level.
                    Reset_f(mode);
                }
            }
            else if (p.ProgramType == 2)
            {
                if (Is_install_program(p.Filepath))
                {
                    customize_image.Background = new ImageBrush
                    {
                        ImageSource = new BitmapImage(new Uri(dic_mode_p[mode].ImagePath, UriKind.Absolute))
                    };
                    CheckStringChinese(customize_text, p.Name);
                }
                else
                {
                    Reset_f(mode);
                }
            }



        }

        private void CheckStringChinese(TextBlock run, string text)
        {
            bool hasWide = false;
            // Any character above 127 marks the text as wide.
            foreach (var i in text)
            {
                if (i > 127)
                {
                    hasWide = true;
                    break;
                }
            }

            // Wide text over 6 characters is cut to its first 4 plus "...". Other text over 9
            // characters is cut to its first 6 plus "...". In both cases the full text becomes the
            // tooltip. For example, "Visual Studio Code" (18) becomes "Visual...", and a
            // 6-character wide name is shown whole.
            if (hasWide)
            {
                if (text.Length > 6)
                {
                    run.Text = text.Substring(0, 4) + "...";
                    run.ToolTip = text;
                }
                else
                {
                    run.Text = text;
                }
            }
            else
            {
                if (text.Length > 9)
                {
                    run.Text = text.Substring(0, 6) + "...";
                    run.ToolTip = text;
                }
                else
                {
                    run.Text = text;
                }
            }

        }

        private void btn_customize_Click(object sender, RoutedEventArgs e)
        {
            // A scene with no entry opens on Work's entry, the one shown in the header.
            Mode temp_mode = SmartKeyModel.Instance.Mode == Mode.Smart ? SmartKeyModel.Instance.PredictScene : SmartKeyModel.Instance.Mode;
            // The dialog opens on the scene in effect, which is the predicted scene in Smart mode.
            // A scene with no entry opens on the Work entry, which is the one shown.
            SettingWindow dialog = new SettingWindow(dic_mode_p, Get_entry_mode(temp_mode));
            // The custom option in the dialog is enabled only when the last scene status reported
            // custom support.
            dialog.custom.IsEnabled = SmartKeyModel.Instance.IsCustomVisible;

            // The click comes from the visible window, so this first call hides it. is_show_tip
            // then blocks outside ShowWin calls while the dialog is modal, and the second call
            // shows the window again with fresh status queries.
            ShowWin();
            is_show_tip = true;
            dialog.ShowDialog();
            is_show_tip = false;
            ShowWin();
            // The dialog's table replaces the local one wholesale and is saved to the registry at
            // once.
            dic_mode_p = dialog.GetDic();
            string s = JsonHelper.ToJSON(dic_mode_p);
            RegistryHelper.Instance.UpdateSmartkeyScene(s);
        }


        private void btn_start_Click(object sender, RoutedEventArgs e)
        {
            // In Smart mode the predicted scene's program is used. A scene with no entry falls
            // back to the Work entry, which is then the one reset.
            Mode mode = SmartKeyModel.Instance.Mode == Mode.Smart ? SmartKeyModel.Instance.PredictScene : SmartKeyModel.Instance.Mode;
            // The entry is looked up through the fallback, so a scene without an entry launches
            // Work's.
            Mode entry = Get_entry_mode(mode);
            ProgramScene temp = dic_mode_p[entry];
            // Type 1 runs only if the file exists, type 2 only if the package is installed, and
            // type 0 always runs. A missing target resets the entry that was looked up instead of
            // launching. The report carries the scene's value minus one, not the entry's.
            if (temp.ProgramType == 1)
            {
                if (File.Exists(temp.Filepath))
                {
                    SmartKeyTool.Scene(temp);
                    BDataMethod.clickEvent("SMK1004", ((int)mode - 1).ToString(), temp.Name);
                }
                else
                {
                    Reset_f(entry);
                }
            }
            else if (temp.ProgramType == 0)
            {
                SmartKeyTool.Scene(temp);
                BDataMethod.clickEvent("SMK1004", ((int)mode - 1).ToString(), temp.Name);
            }
            else if (temp.ProgramType == 2)
            {
                if (Is_install_program(temp.Filepath))
                {
                    SmartKeyTool.Scene(temp);
                    BDataMethod.clickEvent("SMK1004", ((int)mode - 1).ToString(), temp.Name);
                }
                else
                {
                    Reset_f(entry);
                }
            }

        }

        private bool Is_install_program(string Filepath)
        {

            try
            {
                // The text before the first '!' is matched, case-insensitively, as a substring of
                // each app container name. For example, "Pkg_abc!App" matches any container name
                // containing "pkg_abc". Entries with no name are skipped, and any exception is
                // logged and counts as not installed.
                string packAcName = Filepath.Split(new char[] { '!' })[0];
                LoopUtil loopUtil = new LoopUtil();
                var list = loopUtil._AppList;
                foreach (var item in list)
                {
                    if (item.appContainerName == null) continue;
                    string IacValue = item.appContainerName.ToLower();
                    if (IacValue.Contains(packAcName.ToLower()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("IsTheSoft error:" + ex.Message + "。");
            }
            return false;

        }

        private void Reset_f(Mode mode)
        {
            // The old name is read before the entry is replaced, so the toast can name the target
            // that went missing.
            ProgramScene ph = dic_mode_p[mode];
            ToastHelper.Instance.showToastTip1(ph.Name);
            // The entry goes back to the default type 0 shortcut and the whole table is saved
            // again. The header is then redrawn for the same scene.
            dic_mode_p[mode] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 };
            string s = JsonHelper.ToJSON(dic_mode_p);
            RegistryHelper.Instance.UpdateSmartkeyScene(s);
            BDataMethod.clickEvent("SMK0001", "Value", "2");
            Set_customize(mode);
        }


        /// <summary>
        /// 与托盘进程通信，通知其显示主页
        /// </summary>
        private static void s_send_start_home()
        {
            IntPtr ParenthWnd = new IntPtr(0);
            // The tray side is found by window title. If no such window exists, the call logs and
            // returns without sending anything.
            ParenthWnd = FindWindow(null, "smart_engine_tray_blank");

            if (ParenthWnd == IntPtr.Zero)
            {
                LogHelper.WriteLog("ParenthWnd is IntPtr.Zero");
                return;
            }
            else
            {
                string msg = "ShowHome";
                byte[] sarr = System.Text.Encoding.Default.GetBytes(msg);
                int len = sarr.Length;
                COPYDATASTRUCT cds;
                cds.dwData = (IntPtr)0;
                // "ShowHome" is 8 ANSI bytes, so cbData is 9, counting the null terminator the
                // LPStr marshaller appends.
                cds.cbData = len + 1;
                cds.lpData = msg;
                // SendMessage is synchronous: it returns only after the target window has handled
                // WM_COPYDATA, so the marshalled string stays valid for the whole exchange.
                SendMessage(ParenthWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
            }
        }


        /// <summary>
        /// This overload takes the struct by reference, so lParam points at a marshalled
        /// COPYDATASTRUCT.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// A null class name matches any window class, so only the title is compared.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    }


}
