/*
 * Gives SmartAssist one shared object for its stored flags. Some are read and written through
 * EvritraBusiness, the machine ones are written through RegeditHelper as DWORD 1 in the 64-bit
 * view, and the ability cache is handed to RegeditMonitor.
 */
using Microsoft.Win32;
using PluginAPI;

namespace SmartAssist.Common
{
    /// <summary>
    /// 主程序的注册表状态：用户协议，首次运行，本机标记，能力缓存
    /// </summary>
    public class RegistryHelper
    {
        private const string configPath = @"SOFTWARE\Evritra\SmartEngine\config";

        private static RegistryHelper g_instance;
        /// <summary>
        /// Created on first use and returned on every later call.
        /// </summary>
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

        /// <summary>
        /// Whether this user has agreed to the licence.
        /// </summary>
        public bool GetCurrentUserInt()
        {
            // The default is 0, so a missing value reads as not agreed; only 1 counts.
            return EvritraBusiness.GetInstance().GetRegediSettingtValue("user_agreement", 0) == 1;
        }

        public void SetCurrentUserInt()
        {
            EvritraBusiness.GetInstance().SetRegeditValue(ViewModels.HomeViewModel.AssistSettingPath, "user_agreement", 1, Registry.CurrentUser);
        }

        /// <summary>
        /// Records on the machine that SmartAssist has run.
        /// </summary>
        public void UpdateFirstRunReg()
        {
            // The write's bool result is dropped, so a failure, e.g. without rights to
            // LocalMachine, only shows in RegeditHelper's log.
            RegeditHelper.SetLocalMachineRegValue64(configPath, "smartassist_first_run", "1", RegistryValueKind.DWord);
        }

        /// <summary>
        /// The machine marker: the ability cache is trusted once it is there.
        /// </summary>
        public bool GetLocalMachineRegValue()
        {
            object value = EvritraBusiness.GetInstance().GetLocalMachineRegValue(configPath, "smartassist_marker");
            // A DWORD comes back as an int, so only DWORD 1 counts; a missing value, a string "1"
            // or any other type reads as false.
            return value is int && (int)value == 1;
        }

        public void SetLocalMachineRegValue()
        {
            RegeditHelper.SetLocalMachineRegValue64(configPath, "smartassist_marker", "1", RegistryValueKind.DWord);
        }

        public string GetAbilityCache()
        {
            return RegeditMonitor.Instance.GetAbilityCache();
        }

        public void UpdateAbilityCache(string ability)
        {
            RegeditMonitor.Instance.UpdateAbilityCache(ability);
        }
    }
}
