/*
 * Data contracts for serialized video-pause settings and status. VideoOptionStatus holds the last
 * pause and resume times as strings and whether the last setting succeeded. VideoSupportCollection
 * wraps the list of supported players. VideoClient describes one player by its process and
 * window-process names, a pause hotkey and behaviour flags. Only members marked DataMember are
 * serialized, under the names given.
 */
using System.Runtime.Serialization;

namespace PelviDex.Models
{
    [DataContract]
    public class VideoOptionStatus
    {  
        [DataMember(Name = "last_pause_time")]
        public string LastPauseTime { get; set; }
        [DataMember(Name = "last_resume_time")]
        public string LastResumeTime { get; set; }
        [DataMember(Name = "is_last_set_successed")]
        public bool IsLastSetSuccessed { get; set; }
    }

    [DataContract]
    public class VideoSupportCollection
    {
        [DataMember(Name = "hpd_viedo_pause_support_list")]
        public VideoClient[] VideoClientList { get; set; }
    }

    [DataContract]
    public class VideoClient
    {
        /// <summary>
        /// Runtime process handle with no DataMember attribute, so it is not part of the serialized
        /// form; the same holds for WinProcess.
        /// </summary>
        public System.Diagnostics.Process Process { get; set; }
        [DataMember(Name = "process_name")]
        public string ProcessName { get; set; }
        [DataMember(Name = "hotkey_pause")]
        public string HotkeyPause { get; set; }
        [DataMember(Name = "app_name")]
        public string AppName { get; set; }
        [DataMember(Name = "app_type")]
        public string AppType { get; set; }
        [DataMember(Name = "can_audio_session_sync_immediately")]
        public bool CanAudioSessionSyncImmediately { get; set; }
        public System.Diagnostics.Process WinProcess { get; set; }
        [DataMember(Name = "win_process_name")]
        public string WindowProcessName { get; set; }
        [DataMember(Name = "use_help_lock")]
        public bool UseHelpLock { get; set; }

        [DataMember(Name = "special_player")]
        public bool SpecialPlayer { get; set; }
    }
}
