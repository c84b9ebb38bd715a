/*
 * Holds the settings centre's four on/off choices as plain properties, each false until set.
 */
namespace SmartAssist.Models
{
    /// <summary>
    /// 设置中心的选项
    /// </summary>
    public class SettingInfo
    {
        public bool IsBootUp { get; set; }
        public bool IsAutoUpdate { get; set; }
        public bool IsReminder { get; set; }
        public bool IsParticipation { get; set; }
    }
}
