/*
 * Builds settings commands for the smart key and sends them to other plugin modules through
 * SESyncAgentHelper, using one shared instance reached through Instance. Every command passes
 * through a SendMsgToModule overload, which takes a category string, an optional JSON proto and a
 * PCMMessageModule whose integer value becomes the target id. Most setters nest a small JSON value
 * under a key made of "F" plus the module number. Setters that go through SendSetMsgToModule also
 * report the change to the scene plugin. That report reads the current scene mode and prediction
 * through the SceneCurrentMode and SceneCurrentPredict delegates, so both must be assigned before
 * any such setter runs.
 */
using System;
using PluginAPI;

namespace SmartKey.Common
{
    public class SetProperties
    {
        /// <summary>
        /// Created on the first read of Instance and reused for every later call; apart from the
        /// two delegates the object holds no state.
        /// </summary>
        private static SetProperties g_instance = null;
        public static SetProperties Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new SetProperties();
                } 
                return g_instance;
            }
        }
        /// <summary>
        /// The caller supplies both delegates. SendSetMsgToModule invokes them without a null
        /// check, so an unassigned delegate throws NullReferenceException there. A return of "2"
        /// from SceneCurrentMode makes the report use the prediction value instead.
        /// </summary>
        public Func<string> SceneCurrentMode;
        public Func<string> SceneCurrentPredict;

        /// <summary>
        /// Logs, then sends a category-only message with a null proto; the response text is
        /// discarded and only the integer status from SendMessage is returned.
        /// </summary>
        public int SendMsgToModule(string msg, PCMMessageModule module)
        {
            LogHelper.WriteLog($"Send To {module} msg = {msg}");
            string resp;
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, null, out resp);
        }
        /// <summary>
        /// Same as the first overload, but the response string is handed back to the caller.
        /// </summary>
        public int SendMsgToModule(string msg, PCMMessageModule module,out string resp)
        {
            LogHelper.WriteLog($"Send To {module} msg = {msg}");
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, null, out resp);
        }
        /// <summary>
        /// Sends a category plus a proto; every setter below that carries a value uses this
        /// overload or the next one.
        /// </summary>
        public int SendMsgToModule(string msg, string msgProto, PCMMessageModule module)
        {
            LogHelper.WriteLog($"send msg = {msg}, module = {module}");
            string resp;
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, msgProto, out resp);
        }

        /// <summary>
        /// Unlike the other overloads, this one writes no log line.
        /// </summary>
        public int SendMsgToModule(string msg, string msgProto, PCMMessageModule module,out string resp)
        {
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, msgProto, out resp);
        }
        /// <summary>
        /// Sends the setting to its target first, then tells the scene plugin whether the change
        /// was made by hand or while automatic mode was active. Only the status of the first send
        /// is returned.
        /// </summary>
        public int SendSetMsgToModule(string msg, string msgProto, PCMMessageModule module = PCMMessageModule.PcmMessageModuleGuesterplugin)
        {
            int ret = SendMsgToModule(msg, msgProto, module);
            string moduleSetState = "manual_modify";
            string moduleCurState = SceneCurrentMode();
            string sceneCurPredict = SceneCurrentPredict();
            // scenemode normally carries the current mode. When the mode is "2", the category
            // becomes auto_modify and the predicted scene is reported instead: mode "2" with
            // predict "4" gives auto_modify with "scenemode":4.
            string modeCurInt = moduleCurState;
            if (moduleCurState.Equals("2"))
            {
                moduleSetState = "auto_modify";
                modeCurInt = sceneCurPredict;
            }
            string jsonMsg = string.Empty;
            // With a proto, the report also carries the target id, padded to at least four digits
            // (module value 7 gives "F0007"), and the proto itself. Proto and scenemode are
            // inserted unquoted, so they appear as raw JSON values, e.g.
            // {"moduleid":"F0007","category":"set_x","proto":{...},"scenemode":3}.
            if (!string.IsNullOrEmpty(msgProto))
            {
                jsonMsg = "{\"moduleid\":" +
                    $"\"F{(int)module:0000}\"" +
                    ",\"category\":\"" + msg + "\",\"proto\":" +
                    msgProto +
                    ",\"scenemode\":" + modeCurInt +
                    "}";
            }
            else
            {
                // SetPanel and SetTof pass a null proto, so they land here and the report holds
                // only the category and the scene mode.
                jsonMsg = "{\"category\":\"" + msg + "\"" +
                    ",\"scenemode\":" + modeCurInt +
                    "}";
            }

            // The result of this report send is ignored.
            SendMsgToModule(moduleSetState, jsonMsg, PCMMessageModule.PcmMessageModuleSceneplugin);
            return ret;
        }

        /// <summary>
        /// Each of these queries sends a bare category to its module; the return value and any
        /// response are dropped, so replies are not read here.
        /// </summary>
        public void GetAbility()
        {
            string msgpro = "ability";

            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleService);
        }
        public void GetSceneStatus()
        {
            string msgpro = "get_scene_status";

            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleSceneplugin);
        }
        public void GetITSStatus()
        {
            string msgpro = "get_its_mode";

            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
        }
        public void GetNCStatus()
        {
            string msgpro = "get_nc_status";

            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleNoisecancelling);
        }
        /// <summary>
        /// Maps the mode to its scene plugin command. Any value without a case returns before
        /// anything is sent or logged, and Recreation maps to set_mode_video.
        /// </summary>
        public void SetSceneMode(Mode settingMode)
        {
            string msgpro = "";
            switch (settingMode)
            {
                case Mode.Smart:
                    msgpro = "set_mode_smart";
                    break;
                case Mode.Work: //办公模式
                    msgpro = "set_mode_work";
                    break;
                case Mode.Study: //学习模式
                    msgpro = "set_mode_study";
                    break;
                case Mode.Game:
                    msgpro = "set_mode_game";
                    break;
                case Mode.Recreation:
                    msgpro = "set_mode_video";
                    break;
                case Mode.Custom:   // 自定义
                    msgpro = "set_mode_custom";
                    break;
                case Mode.WorkMeeting://会议
                    msgpro = "set_mode_metting";
                    break;
                case Mode.DCC:
                    msgpro = "set_mode_dcc";
                    break;
                default:
                    return;
            }

            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleSceneplugin);
            LogHelper.WriteLog("smart key SetSceneMode Send Cmd " + msgpro);
        }
        /// <summary>
        /// Sends the restore command to the scene plugin; the log text is the same one SetSceneMode
        /// writes.
        /// </summary>
        public void RestoreSmartScene()
        {
            string msgpro = "set_restore_smart";
            SendMsgToModule(msgpro, PCMMessageModule.PcmMessageModuleSceneplugin);
            LogHelper.WriteLog("smart key SetSceneMode Send Cmd " + msgpro);
        }
        /// <summary>
        /// The sent value is ITSMode + 2, nested twice under the module id: ITSMode 1 gives
        /// {"F....":{"F....":3}}. It goes through the plain overload, so no scene report follows.
        /// </summary>
        public void SetITSMode(int ITSMode)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_its";
            string jsonproto = string.Format("{{\"{0}\":{1}}}", moduleid, ITSMode + 2);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendMsgToModule(jsoncategory, jsonproto,module);
        }
        /// <summary>
        /// Same shape as SetITSMode: batteryMode 0 gives the inner value 2, and no scene report is
        /// sent.
        /// </summary>
        public void SetBattery(int batteryMode)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleSmartbattery;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_battery";
            string jsonproto = string.Format("{{\"{0}\":{1}}}", moduleid, batteryMode + 2);

            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendMsgToModule(jsoncategory, jsonproto, PCMMessageModule.PcmMessageModuleSmartbattery);
        }
        /// <summary>
        /// The key here is the fixed string F2003 rather than one derived from module, and the
        /// value is mode + 1, wrapped inline: mode 1 gives {"F2003":{"F2003":2}}. color_type 2
        /// sends it directly. Every other color_type goes through SendSetMsgToModule and so also
        /// reports to the scene plugin.
        /// </summary>
        public void SetColormanager(int mode,int color_type =1)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleColormanager;
            string moduleid = $"F{2003:0000}";

            string jsoncategory = "set_color";
            string jsonproto = string.Format("{{\"{0}\":{1}}}", moduleid, mode + 1);

            jsonproto = "{\"" + moduleid + "\":" + jsonproto + "}";
            if (color_type == 2)
            {
                SendMsgToModule(jsoncategory, jsonproto,module);
            }
            else
            {
                SendSetMsgToModule(jsoncategory, jsonproto, module);
            }
        }
        /// <summary>
        /// Encodes the checkbox as 2 when checked and 1 when not, and reports the change to the
        /// scene plugin.
        /// </summary>
        public void SetWifiRestore(bool IsChecked)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleWirelessplugin;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_wl";
            string jsonproto = string.Format("{{\"{0}\":{1}}}", moduleid, IsChecked ? 2 : 1);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendSetMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// The inner key is the literal F30013, not moduleid; only the outer wrapper uses the
        /// derived id.
        /// </summary>
        public void SetWifiProtection(bool protection)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleWirelessplugin;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_pt";
            string jsonproto = string.Format("{{\"F30013\":{0}}}", protection ? 2 : 1);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendSetMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// Like SetWifiProtection, but with the literal inner key F30014; true sends 2 and false
        /// sends 1.
        /// </summary>
        public void SetWifiAPSwitch(bool protection)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleWirelessplugin;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_ap";
            string jsonproto = string.Format("{{\"F30014\":{0}}}", protection ? 2 : 1);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendSetMsgToModule(jsoncategory, jsonproto, PCMMessageModule.PcmMessageModuleWirelessplugin);

        }
        /// <summary>
        /// Builds two inner keys by appending 1 and 2 to the module id. MicrophoneMode is written
        /// as given, while SpeakerMode becomes 1 or 0, so (2, true) gives the inner object
        /// {"F....1":2,"F....2":1}.
        /// </summary>
        public void SetNoiseMode(int MicrophoneMode, bool SpeakerMode)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleNoisecancelling;
            string moduleid = $"F{(int)module:0000}";
            string micmoduleid = $"F{(int)module:0000}1";
            string spmoduleid = $"F{(int)module:0000}2";

            string jsoncategory = "set_nc";
            string jsonproto = "{\"" + micmoduleid + "\":" + MicrophoneMode.ToString()
                + ",\"" + spmoduleid + "\":" + (SpeakerMode ? "1" : "0")+"}";
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendSetMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// The inner object holds the on/off flag (2 or 1) under the module id plus a separate
        /// dolby_mode field. The outer wrap is written inline but has the same shape
        /// GetMsgProtoFormat produces.
        /// </summary>
        public void SetDolbyMode(bool b, int dolby_mode)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleDolby;
            string moduleid = $"F{(int)module:0000}";

            string jsoncategory = "set_dolby";
            string jsonproto = string.Format("{{\"{0}\":{1},\"dolby_mode\":{2}}}", moduleid, b ? 2 : 1, dolby_mode);
            jsonproto = "{\"" + moduleid + "\":" + jsonproto + "}";
            SendSetMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// Pad uses the plain send with no proto, so unlike SetPanel and SetTof it produces no
        /// scene report.
        /// </summary>
        public void SetPad(bool IsChecked)
        {
            string category = IsChecked ? "set_pad_start" : "set_pad_stop";
            SendMsgToModule(category, PCMMessageModule.PcmMessageModuleGuesterplugin);
        }
        public void SetPanel(bool IsChecked)
        {
            string category = IsChecked ? "set_panel_start" : "set_panel_stop";
            SendSetMsgToModule(category, null, PCMMessageModule.PcmMessageModuleGuesterplugin);
        }
        public void SetTof(bool IsChecked)
        {
            string category = IsChecked ? "set_tof_start" : "set_tof_stop";
            SendSetMsgToModule(category, null, PCMMessageModule.PcmMessageModuleGuesterplugin);
        }
        /// <summary>
        /// This flag is encoded as 1 or 0, not the 2 or 1 that most other switches here send.
        /// </summary>
        public void SetSR(bool Status)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleSuperresolution;
            string moduleid = $"F{(int)module:0000}";
            string jsoncategory = "set_sr";
            string jsonproto = string.Format("{{\"{0}\":{1}}}",
                moduleid,
                Status ? 1 : 0);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendSetMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// Sent with the plain overload, so the scene plugin is not told about this change.
        /// </summary>
        public void SetFlipopen(bool IsChecked)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleFlipopen;
            string moduleid = $"F{(int)module:0000}";
            // 开关机翻盖打开 1 功能未开启  2 功能开启
            string jsoncategory = "set_fp";
            string jsonproto = string.Format("{{\"{0}\":{1}}}", moduleid, IsChecked ? 2 : 1);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// mode is offset by 2 before sending, so mode 0 sends 2 and mode 1 sends 3; no scene
        /// report follows.
        /// </summary>
        public void SetARR(int mode)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleAdaptiverefreshrate;
            string moduleid = $"F{(int)module:0000}"; //"F2004"
            //摄像头 1 功能未开启  2 功能开启  3 功能开启人物跟随
            string jsoncategory = "set_arr";
            string jsonproto = string.Format("{{\"{0}\":{1}}}",
                moduleid, mode + 2);
            jsonproto = GetMsgProtoFormat(moduleid, jsonproto);
            SendMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// The inner key is status instead of the module id, giving {"F....":{"status":2}} when b
        /// is true and 1 when false.
        /// </summary>
        public void SetAttentionSwitch(bool b)
        {
            PCMMessageModule module = PCMMessageModule.PcmMessageModuleAttention;
            string moduleid = $"F{(int)module:0000}";
            string jsoncategory = "set_attention_status";
            string jsonproto = string.Format("{{\"status\":{0}}}",
                b ? 2 : 1);
            jsonproto = "{\"" + moduleid + "\":" + jsonproto + "}";
            SendMsgToModule(jsoncategory, jsonproto, module);
        }
        /// <summary>
        /// Wraps an already built JSON value as the single member of an object keyed by the module
        /// id: ("F0007", "{\"F0007\":3}") gives {"F0007":{"F0007":3}}.
        /// </summary>
        private static string GetMsgProtoFormat(string _strModuleId, string msgpro)
        {
            string jsonpro = "{\"" + _strModuleId + "\":" + msgpro + "}";
            return jsonpro;
        }
    }
}
