/*
 * Sends text commands to numbered modules through the shared SESyncAgentHelper instance and raises
 * events for the host around those sends. Every send goes through SESyncAgentHelper.SendMessage,
 * and its integer result is handed back to the caller. Scene-switch commands also raise
 * SceneChanged. Setting commands are followed by a second, JSON-formatted notice to the scene
 * plugin, which depends on the mode reported by the host's SceneCurrentMode and
 * SceneCurrentPredict callbacks. Those two callbacks must therefore be assigned before any setting
 * command is sent.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;

namespace PluginAPI
{
    #region 通讯代码
    public class LPCMsgHelper
    {
        /// <summary>
        /// Receives the module number and a scene index from 2 to 9. Only
        /// SendSceneChangeMsgToModule raises it.
        /// </summary>
        public event Action<int, int> SceneChanged;

        private static LPCMsgHelper g_instance;

        /// <summary>
        /// Supplied by the host. SendSetMsgToModule calls it on every setting command, but its
        /// result is used only when the current mode is "2", where it replaces the mode in the JSON
        /// notice.
        /// </summary>
        public Func<String> SceneCurrentPredict;

        /// <summary>
        /// Supplied by the host and called unconditionally by SendSetMsgToModule. It must be set
        /// and must return a non-null string, or that method throws.
        /// </summary>
        public Func<String> SceneCurrentMode;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void fnMsgCallBack(IntPtr msgData, int len);

        private static fnMsgCallBack MsgCallBackImp_hand;

        public event Action<string, string> SendMsgToUIEvent;
        private LPCMsgHelper()
        {
        }

        /// <summary>
        /// Created on first access and reused afterwards. The private constructor leaves no other
        /// way to obtain an instance.
        /// </summary>
        public static LPCMsgHelper Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new LPCMsgHelper();
                }
                return g_instance;
            }
        }
        /// <summary>
        /// The message is sent first and its result is returned whether or not a scene change is
        /// recognised. The event still fires when the send reported a non-zero code.
        /// </summary>
        public int SendSceneChangeMsgToModule(String msg, PCMMessageModule module = PCMMessageModule.PcmMessageModuleGuesterplugin)
        {
            int ret = SendMsgToModule(msg, (PCMMessageModule)((int)module));
            bool sceneChanged = false;
            int sceneIndex = 0;
            // Only messages to the scene plugin are mapped. The same text sent to any other module
            // never raises SceneChanged.
            if (module == PCMMessageModule.PcmMessageModuleSceneplugin)
            {
                // Maps each known command to a fixed index; for example, "set_mode_game" gives 5.
                // Unknown text leaves sceneChanged false, so no event is raised.
                switch (msg)
                {
                    case "set_mode_smart":
                        sceneIndex = 2;
                        sceneChanged = true;
                        break;
                    case "set_mode_work":
                        sceneIndex = 3;
                        sceneChanged = true;
                        break;
                    case "set_mode_study":
                        sceneIndex = 4;
                        sceneChanged = true;
                        break;
                    case "set_mode_game":
                        sceneIndex = 5;
                        sceneChanged = true;
                        break;
                    case "set_mode_video":
                        sceneIndex = 6;
                        sceneChanged = true;
                        break;
                    case "set_mode_custom":
                        sceneIndex = 7;
                        sceneChanged = true;
                        break;
                    case "set_mode_metting":
                        sceneIndex = 8;
                        sceneChanged = true;
                        break;
                    case "set_mode_dcc":
                        sceneIndex = 9;
                        sceneChanged = true;
                        break;
                    default:
                        break;
                }
            }
            if (sceneChanged)
            {
                // The event is raised from a started Task after a 100 ms pause. By then this
                // method has returned, and handlers may run on another thread.
                System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    SceneChanged?.Invoke((int)module, sceneIndex);
                });
                t.Start();
            }
            return ret;
        }
        /// <summary>
        /// Same as the three-argument form with no proto, so the follow-up scene notice uses the
        /// short JSON shape.
        /// </summary>
        public int SendSetMsgToModule(String msg, PCMMessageModule module = PCMMessageModule.PcmMessageModuleGuesterplugin)
        {
            return SendSetMsgToModule(msg, null, module);
        }
        public int SendSetMsgToModule(String msg, String msgProto, PCMMessageModule module)
        {
            // The caller gets the return value of this first send. The result of the follow-up
            // notice below is discarded.
            int ret = SendMsgToModule(msg, msgProto, module);
            string statemsg = "manual_modify";
            String scenemode = SceneCurrentMode();
            String current_predict = SceneCurrentPredict();


            string mode = scenemode;
            // Mode "2" reports the predicted scene instead of the mode and tags the notice
            // auto_modify. Mode "7" tags it custom_modify, and any other mode stays manual_modify.
            // Example: mode "2", prediction "5", msg "x" and no proto yield auto_modify with
            // {"category":"x","scenemode":5}.
            if (scenemode.Equals("2"))
            {
                statemsg = "auto_modify";
                mode = current_predict;
            }
            else if (scenemode.Equals("7"))
            {
                statemsg = "custom_modify";
            }

            string sceneModeMsg = string.Empty;

            if (!string.IsNullOrEmpty(msgProto))
            {
                // msg is placed inside quotes without escaping, while msgProto and mode are
                // inserted raw, so both must already be valid JSON values. The module number is
                // written as F plus four digits; for example, 12 becomes "F0012".
                sceneModeMsg = "{\"moduleid\":" + string.Format("\"F{0:0000}\"", (int)module) + ",\"category\":\"" + msg + "\""
                              + ",\"proto\":" + msgProto + ",\"scenemode\":" + mode + "}";
            }
            else
            {
                sceneModeMsg = "{\"category\":\"" + msg + "\",\"scenemode\":" + mode + "}";
            }

            SendMsgToModule(statemsg, sceneModeMsg, PCMMessageModule.PcmMessageModuleSceneplugin);


            return ret;
        }

        public int SendMsgToModule(String msg, PCMMessageModule module)
        {
            // Any response text from the agent is discarded. Use the overload with resp to read
            // it.
            LogHelper.WriteLog($"Send To {module} msg = {msg}");
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, null,out string response);
        }

        public int SendMsgToModule(String msg, PCMMessageModule module, out string resp)
        {
            LogHelper.WriteLog($"Send To {module} msg = {msg}");
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, null, out resp);
        }

        /// <summary>
        /// Asks the service module for its abilities. Only the status code is returned, and the
        /// reply text is dropped.
        /// </summary>
        public int SendGetAbilityToService()
        {
            LogHelper.WriteLog($"SendGetAbilityToService");
            return SESyncAgentHelper.Instance.SendMessage((int)PCMMessageModule.PcmMessageModuleService, "ability", null,out string response);
        }
        public int SendMsgToModule(String msg, String msgProto, PCMMessageModule module = PCMMessageModule.PcmMessageModuleService)
        {
            LogHelper.WriteLog("send msg = " + msg + ", module = " + module + ", msgProto = " + msgProto);
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, msgProto,out string response);
        }

        public int SendMsgToModule(String msg, String msgProto, PCMMessageModule module, out string resp)
        {
            LogHelper.WriteLog("send msg = " + msg + ", module = " + module + ", msgProto = " + msgProto);
            return SESyncAgentHelper.Instance.SendMessage((int)module, msg, msgProto,out resp);
        }



        /// <summary>
        /// Raises SendMsgToUIEvent synchronously on the caller's thread. Without subscribers
        /// nothing happens.
        /// </summary>
        public void SendMsgToUI(string msg, string msgProto)
        {
            SendMsgToUIEvent?.Invoke(msg, msgProto);
        }
    }
    #endregion
}
