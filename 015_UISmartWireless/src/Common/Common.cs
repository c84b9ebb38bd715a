namespace UISmartWireless.Common
{
    /// <summary>
    /// 网络诊断的总体状态
    /// </summary>
    public enum NetworkStatus
    {
        None,
        Diagnose,
        Error
    }

    /// <summary>
    /// One diagnosis step's state as the service sends it ("Status"). The step's message is the
    /// one numbered value - 1 in GetDiagnoseMsg: 2 is a pass, 5 a hosts repair that succeeded.
    /// </summary>
    public enum DiagnoseStatus
    {
        Default = 0,
        Diagnose = 1,
        Error = 3,
        SucceedReset = 4,
        HostRepairError = 6
    }
}
