/*
 * Enumerated identifiers for plugin UI modules, each with an explicit integer value.
 */
namespace UIPluginProxy
{
    public enum PluginEnums
    {
        UISceneDetection=0,
        UIITS=1,
        UIPowerBattery=2,
        UISmartWireless=3,
        UIGPUOverclock=4
    }
}
