namespace SmartKey
{
    /// <summary>
    /// The thermal module's reply (F1001).
    /// </summary>
    public class ITSArgs
    {
        public string Cmd { get; set; }
        public int ITS_Mode { get; set; }
        public int Geek_Show { get; set; }
    }

    /// <summary>
    /// As the noise-cancelling panel reads it: neither ON nor OFF means not supported.
    /// </summary>
    public enum NOISECANCELLING_RETURNSTATUS
    {
        NOT_SUPPORT = 0,
        OFF = 1,
        ON = 2
    }

    /// <summary>
    /// The noise-cancelling module's reply (F4006).
    /// </summary>
    public class NCArgs
    {
        public string Cmd { get; set; }
        public NOISECANCELLING_RETURNSTATUS Hearset_Mode { get; set; }
        public NOISECANCELLING_RETURNSTATUS Voiceid_Mode { get; set; }
        public bool IsSupport_Spacial { get; set; }
        public bool Voiceid_Enabled { get; set; }
    }
}
