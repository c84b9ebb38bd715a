using Microsoft.Win32;
using PluginAPI;
using System;

namespace PelviDex.Utils
{
    /// <summary>
    /// The registry-notify calls come from PluginAPI's RegeditMonitor; this class adds the pause
    /// record, kept under the current user's PelviDex key.
    /// </summary>
    public class RegistryHelper : RegeditMonitor
    {
        private const string RegPath_VideoPause = @"SOFTWARE\Evritra\SmartEngine\PelviDex";

        public static void WriteRegStatus(string valueName, string value)
        {
            RegeditHelper.SetCurrentUserRegValue(RegPath_VideoPause, valueName, value, RegistryValueKind.String);
        }

        /// <summary>
        /// default(T) when the value is missing.
        /// </summary>
        public static T GetRegStatus<T>(string valueName)
        {
            object value = RegeditHelper.GetCurrentUserRegValue(RegPath_VideoPause, valueName);
            return value is T ? (T)value : default(T);
        }
    }
}
