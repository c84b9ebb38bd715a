namespace SmartKey
{
    /// <summary>
    /// 场景，编号与 set_mode_* 及服务的 stype 一致
    /// </summary>
    public enum Mode
    {
        None = 0,
        Smart = 2,
        Work = 3,
        Study = 4,
        Game = 5,
        /// <summary>
        /// set_mode_video
        /// </summary>
        Recreation = 6,
        Custom = 7,
        /// <summary>
        /// set_mode_metting
        /// </summary>
        WorkMeeting = 8,
        DCC = 9
    }
}
