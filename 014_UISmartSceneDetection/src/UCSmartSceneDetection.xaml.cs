/*
 * The first page, with scene radios, the smart mode's predicted scene and a status bar of
 * features. On load it asks the service for the scene status. The host then passes JSON to
 * SetPluginStatus, which sends it by cmd to SetSceneStatus or ShowStatusBar. Clicks send scene
 * commands through LPCMsgHelper. _mode and _predictScene are the shared state: the constructor
 * exposes them to LPCMsgHelper as delegates, so other panels' messages carry them.
 */
using Newtonsoft.Json.Linq;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UISmartSceneDetection.ViewModels;

namespace UISmartSceneDetection
{
    /// <summary>
    /// UCSmartSceneDetection.xaml 的交互逻辑：智能场景（F0900），恒为第一页
    /// </summary>
    public partial class UCSmartSceneDetection : UserControl, IPluginAPI
    {
        /// <summary>
        /// "不再提示" of the restore dialog (HKLM, 64-bit view).
        /// </summary>
        private const string regPath = @"SOFTWARE\Evritra\SmartEngine\ModuleSettings\Scene";
        /// <summary>
        /// ResetBtn_Click reads this value, and ResetWindow receives both the path and the value
        /// name.
        /// </summary>
        private const string property = "ResetNotTip";

        private PCMMessageModule _moduleId = PCMMessageModule.PcmMessageModuleSceneplugin;

        /// <summary>
        /// A mode with no entry here, such as Mode.None, makes ChangeScene do nothing.
        /// </summary>
        private static readonly Dictionary<Mode, string> SceneCommands = new Dictionary<Mode, string>
        {
            { Mode.Smart, "set_mode_smart" },
            { Mode.Work, "set_mode_work" },
            { Mode.Study, "set_mode_study" },
            { Mode.Game, "set_mode_game" },
            { Mode.Recreation, "set_mode_video" },
            { Mode.Custom, "set_mode_custom" },
            { Mode.WorkMeeting, "set_mode_metting" },
            { Mode.DCC, "set_mode_dcc" }
        };

        /// <summary>
        /// The features shown in the status bar. Their state is the item named after the feature:
        /// 2 on, 1 off; the thermal mode is one of the four ITS modes.
        /// </summary>
        private static readonly Dictionary<string, string> StatusTitles = new Dictionary<string, string>
        {
            { "F1001", "性能切换" },
            { "F2001", "超级分辨率" },
            { "F3001", "断网恢复" },
            { "F4002", "开盖开机" },
            { "F4008", "杜比音效" }
        };

        /// <summary>
        /// Buttons are created once for each feature id and reused on every ability report, so
        /// StatusBarPanel never gets duplicates.
        /// </summary>
        private Dictionary<string, StatusBarButtonControl> _statusButtons = new Dictionary<string, StatusBarButtonControl>();

        /// <summary>
        /// Both start at None. Until a status arrives, ShowScene checks no radio unless one is
        /// tagged None, and it shows no prediction.
        /// </summary>
        private Mode _mode = Mode.None;
        private Mode _predictScene = Mode.None;

        public UCSmartSceneDetection()
        {
            InitializeComponent();

            // Every panel's SendSetMsgToModule reports the change against the current scene.
            LPCMsgHelper.Instance.SceneCurrentMode = () => ((int)_mode).ToString();
            // The delegates read the fields at call time, so they always report the latest values.
            // A second instance of this control would replace them.
            LPCMsgHelper.Instance.SceneCurrentPredict = () => ((int)_predictScene).ToString();

            Loaded += UCSmartSceneDetection_Loaded;
        }

        private void UCSmartSceneDetection_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, and each time
            // the status request is sent again.
            LPCMsgHelper.Instance.SendMsgToModule("get_scene_status", _moduleId);
        }

        #region 场景
        private void SceneRadio_Click(object sender, RoutedEventArgs e)
        {
            // Tag must hold a Mode value, not a string; unboxing anything else throws.
            ChangeScene((Mode)((RadioButton)sender).Tag);
        }

        /// <summary>
        /// Sends the scene; LPCMsgHelper then raises SceneChanged for the other panels.
        /// </summary>
        private void ChangeScene(Mode mode)
        {
            string cmd;
            // An unknown mode returns before any state changes, so nothing is shown or sent.
            if (!SceneCommands.TryGetValue(mode, out cmd))
            {
                return;
            }
            // State and view change before the send, so SceneCurrentMode already returns the new
            // mode. The view does not wait for the service.
            _mode = mode;
            ShowScene();
            LPCMsgHelper.Instance.SendSceneChangeMsgToModule(cmd, _moduleId);
            LogHelper.WriteLog("Scene Send Cmd " + cmd);
        }

        /// <summary>
        /// The service's scene_state, read as SmartKey reads it: chgtype 2 is the smart mode's
        /// prediction; get_scene_status also carries the manual scene and whether restore is
        /// possible.
        /// </summary>
        private void SetSceneStatus(JObject jObj, string cmd)
        {
            // A message without issupportcustom gives null, which is not 1, so the custom radio is
            // hidden. This includes predict messages that lack the flag.
            CustomRadioBtn.Visibility = jObj.Value<int?>("issupportcustom") == 1 ? Visibility.Visible : Visibility.Collapsed;
            if (cmd == "get_scene_status")
            {
                // Only a full status message updates the reset button; predict messages leave it
                // as it was.
                ResetBtn.IsEnabled = jObj.Value<int?>("resetenable") == 1;
            }
            // A missing stype gives 0. Any integer is cast to Mode, even one with no named member.
            Mode stype = (Mode)(jObj.Value<int?>("stype") ?? 0);
            // For example, a predict message with chgtype 2 and stype 3 sets _mode to Smart and
            // _predictScene to (Mode)3. A predict message with any other chgtype changes neither
            // field and only redraws.
            if (jObj.Value<int?>("chgtype") == 2)
            {
                _mode = Mode.Smart;
                _predictScene = stype;
            }
            else if (cmd == "get_scene_status")
            {
                _mode = stype;
            }
            ShowScene();
        }

        private void ShowScene()
        {
            foreach (RadioButton radio in ScenePanel.Children)
            {
                radio.IsChecked = (Mode)radio.Tag == _mode;
            }
            // The prediction line and the correction button appear only in smart mode once a
            // prediction is known.
            bool isSmart = _mode == Mode.Smart && _predictScene != Mode.None;
            PredictTxt.Text = isSmart ? "当前预测场景：" + SceneName(_predictScene) : string.Empty;
            ErrorBtn.Visibility = isSmart ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Gives the radio's Content as the scene name, or an empty string when no radio carries
        /// the mode.
        /// </summary>
        private string SceneName(Mode mode)
        {
            foreach (RadioButton radio in ScenePanel.Children)
            {
                if ((Mode)radio.Tag == mode)
                {
                    return radio.Content.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The user corrects the prediction: the scene picked is applied.
        /// </summary>
        private void ErrorBtn_Click(object sender, RoutedEventArgs e)
        {
            ChangeErrorWindow window = new ChangeErrorWindow { Owner = Window.GetWindow(this) };
            window.SetUI(_predictScene);
            // A confirmed pick that differs from the prediction goes through ChangeScene, which
            // sets _mode to that scene. That leaves smart mode, so ShowScene hides the prediction.
            if (window.ShowDialog() == true && window.Mode != _predictScene)
            {
                ChangeScene(window.Mode);
            }
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            object notTip = RegeditHelper.GetLocalMachineRegValue(regPath, property);
            // Only a boxed int equal to 1 skips the dialog. Any other result, including a missing
            // value, asks first.
            if (!(notTip is int && (int)notTip == 1))
            {
                ResetWindow window = new ResetWindow(regPath, property, SceneName(_mode)) { Owner = Window.GetWindow(this) };
                // If the dialog is closed without confirming, set_restore_smart is not sent.
                if (window.ShowDialog() != true)
                {
                    return;
                }
            }
            LPCMsgHelper.Instance.SendMsgToModule("set_restore_smart", _moduleId);
            LogHelper.WriteLog("Scene Send Cmd set_restore_smart");
        }
        #endregion

        #region 功能状态
        /// <summary>
        /// One status button for each supported feature of the list; a feature no longer
        /// reported is hidden.
        /// </summary>
        private void ShowStatusBar(JArray allability)
        {
            // All buttons are hidden first, then only the features in this report are shown again.
            foreach (StatusBarButtonControl button in _statusButtons.Values)
            {
                button.Visibility = Visibility.Collapsed;
            }
            // Each element is cast to JObject, so a non-object element throws. A missing
            // allability list makes the foreach throw too. Both exceptions are caught and logged
            // by SetPluginStatus, and any buttons not reached stay hidden.
            foreach (JObject ability in allability)
            {
                string id = ability.Value<string>("id");
                string title;
                // The null check must come before TryGetValue, because a Dictionary lookup with a
                // null key throws.
                if (ability.Value<int?>("ability") != 1 || id == null || !StatusTitles.TryGetValue(id, out title))
                {
                    continue;
                }
                StatusBarButtonControl button;
                if (!_statusButtons.TryGetValue(id, out button))
                {
                    button = new StatusBarButtonControl { PluginID = id, TitleText = title, Margin = new Thickness(0, 0, 12, 8) };
                    button.Click += StatusBarButton_Click;
                    _statusButtons[id] = button;
                    StatusBarPanel.Children.Add(button);
                }
                // For example, {"id":"F2001","ability":1,"items":{"F2001":2}} shows 开启. A missing
                // items object or key gives 0, which shows empty text.
                button.ValueText = GetStatusText(id, (ability["items"] as JObject)?.Value<int?>(id) ?? 0);
                button.Visibility = Visibility.Visible;
            }
        }

        private static string GetStatusText(string id, int value)
        {
            if (id == "F1001")
            {
                // The thermal modes as set_its numbers them: Eco 2, Turbo 3, Auto 4, Geek 5.
                ITSText its = SEUIText.Instance.ItsText;
                string[] modes = { its.Eco, its.Turbo, its.Auto, its.Geek };
                // For example, value 4 gives modes[2], the Auto text. Values outside 2–5 show
                // nothing.
                return value >= 2 && value <= 5 ? modes[value - 2] : string.Empty;
            }
            // Other features show 开启 for 2, 关闭 for 1 and empty text for any other value.
            return value == 2 ? "开启" : value == 1 ? "关闭" : string.Empty;
        }

        /// <summary>
        /// Opens the feature's page through the host.
        /// </summary>
        private void StatusBarButton_Click(object sender, RoutedEventArgs e)
        {
            // The host receives the feature id in the form "Page=F2001".
            LPCMsgHelper.Instance.SendMsgToUI("showHomeCmd", "Page=" + ((StatusBarButtonControl)sender).PluginID);
        }
        #endregion

        #region IPluginAPI实现
        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return (int)_moduleId;
        }

        public int Preload()
        {
            return 0;
        }

        /// <summary>
        /// Ignored, because this page gets its data through SetPluginStatus.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
        }

        public bool GetCapability()
        {
            return false;
        }

        /// <summary>
        /// The host passes the wrapped ability list ({"cmd":"allability",...}) and the
        /// service's scene_state; a page id is acknowledged.
        /// </summary>
        public bool SetPluginStatus(string status)
        {
            LogHelper.WriteLog("Scene Call Back Proto ... " + status);
            // This is checked before parsing because such a string cannot be JSON and would
            // otherwise throw.
            if (status.StartsWith("F0900"))
            {
                return true;
            }
            try
            {
                JObject jObj = JObject.Parse(status);
                string cmd = jObj.Value<string>("cmd");
                if (cmd == "allability")
                {
                    ShowStatusBar(jObj["allability"] as JArray);
                    return true;
                }
                if (cmd == "predict" || cmd == "get_scene_status")
                {
                    SetSceneStatus(jObj, cmd);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Scene SetPluginStatus error: " + ex.Message);
            }
            // Returns false for an unknown cmd, bad JSON or an exception inside either handler.
            return false;
        }

        public bool DisposePlugin()
        {
            return true;
        }
        #endregion
    }
}
