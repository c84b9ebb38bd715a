namespace UISmartNoiseCancelling.ViewModels
{
    /// <summary>
    /// 麦克风降噪模式，作为 F40061 发送：关闭 0，多人通话 1，单人通话 2，人声定位 3，机主声音 4
    /// </summary>
    public enum MicroPhoneMode
    {
        Environmental = 0,
        Shared = 1,
        Private = 2,
        Spacial = 3,
        VoiceID = 4
    }

    /// <summary>
    /// 杜比音效模式，作为 dolby_mode 发送
    /// </summary>
    public enum ActiveProfile
    {
        Movie = 0,
        Music = 1,
        Games = 2,
        Voip = 3,
        Dynamic = 5
    }

    /// <summary>
    /// The command names, sent lower-cased; replies carry them as "Cmd".
    /// </summary>
    public enum NCCmd
    {
        Get_NC_Status,
        Get_Hearset_Status,
        Set_NC,
        Set_VoiceId,
        Remove_VoiceId
    }

    /// <summary>
    /// The service's numbers are not in the repository. This is the plainest reading of the code:
    /// a status that is neither ON nor OFF means the feature is not supported, and a missing
    /// field (0) reads as that; OFF and ON follow the 1 off / 2 on of the other switches.
    /// </summary>
    public enum NOISECANCELLING_RETURNSTATUS
    {
        NOT_SUPPORT = 0,
        OFF = 1,
        ON = 2
    }

    /// <summary>
    /// The noise-cancelling service's reply.
    /// </summary>
    public class NCArgs
    {
        public NCCmd Cmd { get; set; }
        public MicroPhoneMode Microphone_mode { get; set; }
        public NOISECANCELLING_RETURNSTATUS Voiceid_Mode { get; set; }
        public NOISECANCELLING_RETURNSTATUS Hearset_Mode { get; set; }
        public NOISECANCELLING_RETURNSTATUS Speaker_Mode { get; set; }
        public NOISECANCELLING_RETURNSTATUS MHRaw_mode { get; set; }
        public bool Ability { get; set; }
        public bool Voiceid_Enabled { get; set; }
        public bool IsSupport_Spacial { get; set; }
        public bool Result { get; set; }
        public int vendorid { get; set; }
    }
}
