using PluginAPI;
using SmartAssist.Common;
using SmartAssist.ViewModels;
using SmartEngine.SmartAssist;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SmartAssist.UIConfig
{
    /// <summary>
    /// 主界面菜单的模块表：模块来自程序目录下的 UIConfig.xml，只保留服务报告有能力的功能；
    /// 面板由 App.PluginProxy 创建
    /// </summary>
    public class ControlManager
    {
        private const string ConfigFile = "UIConfig.xml";

        private static ControlManager g_instance;
        public static ControlManager Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new ControlManager();
                }
                return g_instance;
            }
        }

        /// <summary>
        /// Each feature's ability (1 supported), as the service reported it.
        /// </summary>
        private Dictionary<string, int> abilities = new Dictionary<string, int>();

        private List<ControlInfo> configControls;

        /// <summary>
        /// The ability list the menu was built from at start, from the cache.
        /// </summary>
        public string Capstr { get; set; }

        private ControlManager()
        {
            try
            {
                using (FileStream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFile)))
                {
                    configControls = (List<ControlInfo>)new XmlSerializer(typeof(List<ControlInfo>)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ControlManager read " + ConfigFile + " error: " + ex.Message);
                configControls = new List<ControlInfo>();
            }
        }

        public void AddAbility(string id, int ability, string items)
        {
            abilities[id] = ability;
        }

        public void GetUIPlugins_Startup()
        {
            GetUIPlugins();
        }

        /// <summary>
        /// A new menu list, in the configuration's order, of the features the service supports
        /// (PureSight and XPower also on the machines the whitelist names). Each entry carries
        /// its panel, so a page opened by command finds it before the entry is clicked.
        /// </summary>
        public void GetUIPlugins()
        {
            List<ControlInfo> plugins = configControls.Where(IsSupported).ToList();
            plugins.ForEach(LazyInitUIControl);
            HomeViewModel.Instance.HomeViewPlugin = plugins;
        }

        /// <summary>
        /// A feature is shown when it or one of its pages is supported: the noise-cancelling
        /// panel also serves a machine with Dolby only, the zero-touch panel one with attention
        /// only.
        /// </summary>
        private bool IsSupported(ControlInfo info)
        {
            List<string> ids = info.PluginId ?? new List<string> { info.ControlID };
            int ability;
            if (ids.Any(id => abilities.TryGetValue(id, out ability) && ability == 1))
            {
                return true;
            }
            return (ids[0] == "F9001" && WhitelistTool.Instance.IsSupportPureSight()) || (ids[0] == "F9002" && WhitelistTool.Instance.IsSupportXPower());
        }

        /// <summary>
        /// The panel of a feature; a page of a panel (F30012, F4008 of the noise-cancelling
        /// panel) gives the panel that holds it.
        /// </summary>
        public IPluginAPI GetUIPlugin(string id)
        {
            if (App.PluginProxy == null || string.IsNullOrEmpty(id))
            {
                return null;
            }
            ControlInfo owner = configControls.FirstOrDefault(c => c.PluginId != null && c.PluginId.Contains(id));
            return App.PluginProxy.GetUIControlById(owner?.PluginId[0] ?? id);
        }

        public void LazyInitUIControl(ControlInfo info)
        {
            info.UIControl = GetUIPlugin(info.PluginId?[0] ?? info.ControlID)?.GetCurrentControl();
        }

        /// <summary>
        /// Uninstall: the menu's panels that keep something to undo reset it.
        /// </summary>
        public void ResetControl()
        {
            foreach (ControlInfo info in HomeViewModel.Instance.HomeViewPlugin)
            {
                (info.UIControl as IUnInstall)?.Reset();
            }
        }
    }
}
