// Stand-in for the maker's telemetry client (DataPlugin.dll), which can't be had here.
// It keeps the calls the parts make and sends nothing anywhere.
namespace PluginAPI
{
    public static class BDataMethod
    {
        public static void Init()
        {
        }

        public static void clickEvent(string id, string key, string value, string key2 = null, string value2 = null, string key3 = null, string value3 = null)
        {
        }

        public static void reportEvent(string id, string key, string value, string key2 = null, string value2 = null, string key3 = null, string value3 = null)
        {
        }

        public static void showEvent(string id, string key = null, string value = null)
        {
        }
    }
}
