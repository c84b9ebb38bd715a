namespace UIPowerBattery.Common
{
    /// <summary>
    /// Charging_Mode in replies and the analytics cfg value both use these numbers.
    /// </summary>
    public enum BatteryMode
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 标准
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 长效
        /// </summary>
        Care = 2,
        /// <summary>
        /// 快速充电
        /// </summary>
        Fast = 3,
        /// <summary>
        /// 夜间模式
        /// </summary>
        Night = 4
    }

    /// <summary>
    /// The GET command text is this enum's name lower-cased. Replies may carry Cmd as a number or a
    /// name, so reordering or renaming changes what is understood.
    /// </summary>
    public enum CmdType
    {
        /// <summary>
        /// 获取当前充电模式
        /// </summary>
        GET_CHARGING_MODE,
        /// <summary>
        /// New Battery Mode -Normal mode 标准
        /// </summary>
        SET_NORMAL_MODE,
        /// <summary>
        /// New Battery Mode -Storage mode  长效
        /// </summary>
        SET_STORAGE_MODE,
        /// <summary>
        /// New Battery Mode -QuickCharging mode  快速充电
        /// </summary>
        SET_QUICKCHARGING_MODE,
        /// <summary>
        /// 夜间模式
        /// </summary>
        SET_NIGHT_MODE,

        /// <summary>
        /// 获取开关值
        /// </summary>
        GET_SWITCH
    }
}
