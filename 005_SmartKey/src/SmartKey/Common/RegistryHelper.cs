/*
 * Gives SmartKey one shared object over its stored values: machine flags in the shared config path
 * under LocalMachine, the guide flag and scene shortcuts under the SmartKey path of the current
 * user, and the ability cache through RegeditMonitor. Flags are written as DWORD 1 and read back
 * through IsOne.
 */
using Microsoft.Win32;
using PluginAPI;

namespace SmartKey.Common
{
    /// <summary>
    /// SmartKey 的注册表状态：能力缓存（与 SmartAssist 共用），首次运行，引导是否看过，各场景的快捷程序
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// The same path SmartAssist uses for its config.
        /// </summary>
        private const string configPath = @"SOFTWARE\Evritra\SmartEngine\config";
        private const string smartKeyPath = @"SOFTWARE\Evritra\SmartEngine\SmartKey";

        private static RegistryHelper g_instance;
        public static RegistryHelper Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new RegistryHelper();
                }
                return g_instance;
            }
        }

        public string GetAbilityCache()
        {
            return RegeditMonitor.Instance.GetAbilityCache();
        }

        public void UpdateAbilityCache(string ability)
        {
            RegeditMonitor.Instance.UpdateAbilityCache(ability);
        }

        /// <summary>
        /// Machine-wide, written with administrator rights.
        /// </summary>
        public bool GetFirstRunReg()
        {
            // A missing key or value reads as null, and so as false.
            return IsOne(RegeditHelper.GetLocalMachineRegValue(configPath, "smartkey_first_run"));
        }

        public void SetFirstRunReg()
        {
            RegeditHelper.SetLocalMachineRegValue64(configPath, "smartkey_first_run", "1", RegistryValueKind.DWord);
        }

        /// <summary>
        /// Whether the guide has been shown to this user.
        /// </summary>
        public bool GetSmartKeyIsFirst()
        {
            return IsOne(RegeditHelper.GetCurrentUserRegValue(smartKeyPath, "guide_shown"));
        }

        public void SetSmartKeyIsFirst()
        {
            RegeditHelper.SetCurrentUserRegValue(smartKeyPath, "guide_shown", "1", RegistryValueKind.DWord);
        }

        /// <summary>
        /// The scenes' shortcuts, as JSON keyed by scene.
        /// </summary>
        public string GetSmartkeyScene()
        {
            // null when the value is missing or is not a string.
            return RegeditHelper.GetCurrentUserRegValue(smartKeyPath, "scene_program") as string;
        }

        public void UpdateSmartkeyScene(string json)
        {
            // Stored as REG_SZ; a null json makes SetValue throw, which RegeditHelper logs and
            // turns into false.
            RegeditHelper.SetCurrentUserRegValue(smartKeyPath, "scene_program", json, RegistryValueKind.String);
        }

        public bool GetSupportSmartKey()
        {
            return IsOne(RegeditHelper.GetLocalMachineRegValue(configPath, "support_smartkey"));
        }

        public void SetSupportSmartKey()
        {
            RegeditHelper.SetLocalMachineRegValue64(configPath, "support_smartkey", "1", RegistryValueKind.DWord);
        }

        /// <summary>
        /// DWORD values come back as int, so only DWORD 1 counts; a string "1", a QWORD 1 or null
        /// gives false.
        /// </summary>
        private static bool IsOne(object value)
        {
            return value is int && (int)value == 1;
        }
    }
}
