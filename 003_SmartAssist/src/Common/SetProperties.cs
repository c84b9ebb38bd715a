using PluginAPI;

namespace SmartAssist.Common
{
    /// <summary>
    /// 主程序发给服务的消息
    /// </summary>
    public class SetProperties
    {
        private static SetProperties g_instance;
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
        /// Asks the service for the ability list; the reply comes back as "ability".
        /// </summary>
        public void GetPluginCapability()
        {
            LPCMsgHelper.Instance.SendGetAbilityToService();
        }

        /// <summary>
        /// Hands a page command ("PAGE=F1001") to the running instance, as the service's homeCmd.
        /// </summary>
        public void HomeCmd(string cmd)
        {
            LPCMsgHelper.Instance.SendMsgToModule("homeCmd", cmd, PCMMessageModule.PcmMessageModuleAssist);
        }

        public void UIOpen()
        {
            LPCMsgHelper.Instance.SendMsgToModule("ui_open", PCMMessageModule.PcmMessageModuleService);
        }

        public void UIClose()
        {
            LPCMsgHelper.Instance.SendMsgToModule("ui_close", PCMMessageModule.PcmMessageModuleService);
        }

        /// <summary>
        /// Asks the service to show the tray.
        /// </summary>
        public void UIShowTray()
        {
            LPCMsgHelper.Instance.SendMsgToModule("ui_show_tray", PCMMessageModule.PcmMessageModuleService);
        }

        /// <summary>
        /// Asks the service to check for an update; the agent's result code.
        /// </summary>
        public int CallUpdate()
        {
            return LPCMsgHelper.Instance.SendMsgToModule("call_update", PCMMessageModule.PcmMessageModuleService);
        }
    }
}
