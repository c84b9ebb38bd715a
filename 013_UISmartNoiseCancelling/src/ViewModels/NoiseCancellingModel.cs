/*
 * Holds the bindable state of the noise cancelling and Dolby page. Every setter stores the value
 * and then calls OnPropertyChanged with the property's name as a string literal, even when the
 * value has not changed. Because the names are literals, renaming a property means changing its
 * string too, or bound views stop updating. Nothing here ties one property to another; any rule
 * between them lives with the callers.
 */
using PluginAPI;

namespace UISmartNoiseCancelling.ViewModels
{
    /// <summary>
    /// 降噪与杜比页面的状态
    /// </summary>
    public class NoiseCancellingModel : ViewModelBase
    {
        private MicroPhoneMode _microPhoneMode;
        /// <summary>
        /// Every setter in this class works the same way: it stores the value, then notifies using
        /// the literal name.
        /// </summary>
        public MicroPhoneMode MicroPhoneMode { get { return _microPhoneMode; } set { _microPhoneMode = value; OnPropertyChanged("MicroPhoneMode"); } }

        private MicroPhoneMode _lastMicroPhoneMode;
        /// <summary>
        /// A separate slot from MicroPhoneMode. Nothing here copies the current mode into it;
        /// callers must set it themselves.
        /// </summary>
        public MicroPhoneMode LastMicroPhoneMode { get { return _lastMicroPhoneMode; } set { _lastMicroPhoneMode = value; OnPropertyChanged("LastMicroPhoneMode"); } }

        private bool _isSupportMicrophone;
        public bool IsSupportMicrophone { get { return _isSupportMicrophone; } set { _isSupportMicrophone = value; OnPropertyChanged("IsSupportMicrophone"); } }

        private bool _isSupportSpeaker;
        public bool IsSupportSpeaker { get { return _isSupportSpeaker; } set { _isSupportSpeaker = value; OnPropertyChanged("IsSupportSpeaker"); } }

        private bool _isSupportVoiceId;
        public bool IsSupportVoiceId { get { return _isSupportVoiceId; } set { _isSupportVoiceId = value; OnPropertyChanged("IsSupportVoiceId"); } }

        private bool _dolbyEnabled;
        /// <summary>
        /// DolbyEnabled and DolbyOnOff are independent fields, so setting one does not change the
        /// other.
        /// </summary>
        public bool DolbyEnabled { get { return _dolbyEnabled; } set { _dolbyEnabled = value; OnPropertyChanged("DolbyEnabled"); } }

        private bool _dolbyOnOff;
        public bool DolbyOnOff { get { return _dolbyOnOff; } set { _dolbyOnOff = value; OnPropertyChanged("DolbyOnOff"); } }

        private ActiveProfile _dolbyMode;
        public ActiveProfile DolbyMode { get { return _dolbyMode; } set { _dolbyMode = value; OnPropertyChanged("DolbyMode"); } }

        private bool _voiceidEnabled;
        public bool VoiceidEnabled { get { return _voiceidEnabled; } set { _voiceidEnabled = value; OnPropertyChanged("VoiceidEnabled"); } }

        private NOISECANCELLING_RETURNSTATUS _voiceIdStatus;
        /// <summary>
        /// Holds a NOISECANCELLING_RETURNSTATUS value; its default is that enum's zero member.
        /// </summary>
        public NOISECANCELLING_RETURNSTATUS VoiceIdStatus { get { return _voiceIdStatus; } set { _voiceIdStatus = value; OnPropertyChanged("VoiceIdStatus"); } }

        private bool _extendSpeakerEnable;
        public bool ExtendSpeakerEnable { get { return _extendSpeakerEnable; } set { _extendSpeakerEnable = value; OnPropertyChanged("ExtendSpeakerEnable"); } }

        private bool _extendMicroPhoneEnable;
        public bool ExtendMicroPhoneEnable { get { return _extendMicroPhoneEnable; } set { _extendMicroPhoneEnable = value; OnPropertyChanged("ExtendMicroPhoneEnable"); } }

        private bool _speakerCancelling;
        public bool SpeakerCancelling { get { return _speakerCancelling; } set { _speakerCancelling = value; OnPropertyChanged("SpeakerCancelling"); } }

        private bool _meetingState;
        public bool MeetingState { get { return _meetingState; } set { _meetingState = value; OnPropertyChanged("MeetingState"); } }

        private int _vendorid;
        /// <summary>
        /// A plain int that is stored and notified, with no range check.
        /// </summary>
        public int Vendorid { get { return _vendorid; } set { _vendorid = value; OnPropertyChanged("Vendorid"); } }
    }
}
