/*
 * Forwards the main window's report calls unchanged to BDataMethod, and names the event ids those
 * calls take as constants whose values equal their names.
 */
using PluginAPI;

namespace SmartAssist.Common.BigData
{
    /// <summary>
    /// 主界面的数据上报，交给 PluginAPI 的 BDataMethod
    /// </summary>
    public static class BigDataMethod
    {
        /// <summary>
        /// Always returns 0, whatever BDataMethod.Init did.
        /// </summary>
        public static int Init()
        {
            BDataMethod.Init();
            return 0;
        }

        /// <summary>
        /// key and value default to null and are passed on as they are.
        /// </summary>
        public static void clickEvent(string eventId, string key = null, string value = null)
        {
            BDataMethod.clickEvent(eventId, key, value);
        }

        public static void showEvent(string eventId, string key = null, string value = null)
        {
            BDataMethod.showEvent(eventId, key, value);
        }
    }

    /// <summary>
    /// 主界面的事件编号。The maker's numbers are not in the repository: each value is its own
    /// name.
    /// </summary>
    public static class HomeViewBigData
    {
        /// <summary>
        /// Each value is the string sent as eventId, so changing a value changes what is reported,
        /// while renaming only the constant does not.
        /// </summary>
        public const string S主界面打开 = "S主界面打开";
        public const string C引擎关闭 = "C引擎关闭";
        public const string C引擎最小化 = "C引擎最小化";
        public const string C引擎设置 = "C引擎设置";
        public const string C设置点击检测更新 = "C设置点击检测更新";
        public const string C点击设置我要反馈 = "C点击设置我要反馈";
        public const string C点击设置关于 = "C点击设置关于";
        public const string C关于交互 = "C关于交互";
        public const string C设置设置中心 = "C设置设置中心";
        public const string S更新提示更新版本 = "S更新提示更新版本";
        public const string C更新版本提示交互 = "C更新版本提示交互";
        public const string S更新失败界面显示 = "S更新失败界面显示";
        public const string C升级失败 = "C升级失败";
        public const string C弹出网络异常交互 = "C弹出网络异常交互";
        public const string S更新网路异常 = "S更新网路异常";
        public const string S显示关于 = "S显示关于";
        public const string S打开智能无线 = "S打开智能无线";
        public const string C启用渠道 = "C启用渠道";
    }
}
