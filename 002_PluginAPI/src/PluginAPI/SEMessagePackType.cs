/*
 * Defines the numeric identifiers of message modules, which are passed as send targets
 * (LoadingTasks sends to PcmMessageModuleService). It also defines a key/value string pair laid
 * out for native calls.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The values are explicit and not contiguous, so a number such as 2 is still a legal
/// PCMMessageModule but matches no named member. The enum sits outside the PluginAPI namespace.
/// </summary>
public enum PCMMessageModule
{
    PcmMessageModuleNone = 0,
    PcmMessageModuleService = 1,
    PcmMessageModuleAssist = 6,
    PcmMessageModuleAssisttray = 7,
    PcmMessageModuleAssistSmartKey = 8,
    PcmMessageModulePluginhost = 100,
    PcmMessageModulePluginhost64 = 500,
    PcmMessageModuleMonitor = 800,
    PcmMessageModuleSceneplugin = 900,
    PcmMessageModuleIntelligentthermalsystemplugin = 1001,
    PcmMessageModuleSmartbattery = 1002,
    PcmMessageModuleGpuOc = 1003,
    PcmMessageModuleEmprocess = 1009,
    PcmMessageModuleWirelessplugin = 3001,
    PcmMessageModuleSsd = 3002,
    PcmMessageModuleOldesave = 3004,
    PcmMessageModuleSuperresolution = 2001,
    PcmMessageModuleRefreshplugin = 2002,
    PcmMessageModuleColormanager = 2003,
    PcmMessageModuleAdaptiverefreshrate = 2004,
    PcmMessageModuleAdaptivedisplay = 2005,
    PcmMessageModuleZerotouch = 4001,
    PcmMessageModuleFlipopen = 4002,
    PcmMessageModuleGuesterplugin = 4004,
    PcmMessageModuleKeypadbacklight = 4005,
    PcmMessageModuleNoisecancelling = 4006,

    PcmMessageModuleWakeonvoice = 4007,
    PcmMessageModuleDolby = 4008,
    PcmMessageModuleAttention = 4010,

}

namespace PluginAPI
{
    public struct ParamPair
    {
        /// <summary>
        /// LPTStr marshals each field as a pointer to a null-terminated string in the platform's
        /// default character width.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)] public string Key;
        [MarshalAs(UnmanagedType.LPTStr)] public string Value;
    }
}
