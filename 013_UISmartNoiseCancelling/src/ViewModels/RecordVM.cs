/*
 * Holds the bindable state of the voiceprint recording window. Each setter stores the value and
 * then calls OnPropertyChanged with the property's name as a literal. MicrophoneMute and Succeed
 * are nullable, so they have a third state, null, besides true and false.
 */
using PluginAPI;

namespace UISmartNoiseCancelling.ViewModels
{
    /// <summary>
    /// 声纹录入窗口的状态
    /// </summary>
    public class RecordVM : ViewModelBase
    {
        private bool? _microphoneMute;
        /// <summary>
        /// Null until something sets it, which is distinct from both muted and unmuted.
        /// </summary>
        public bool? MicrophoneMute { get { return _microphoneMute; } set { _microphoneMute = value; OnPropertyChanged("MicrophoneMute"); } }

        private bool _recording;
        public bool Recording { get { return _recording; } set { _recording = value; OnPropertyChanged("Recording"); } }

        private bool _verifySucceed;
        public bool VerifySucceed { get { return _verifySucceed; } set { _verifySucceed = value; OnPropertyChanged("VerifySucceed"); } }

        private bool _verifyRecording;
        public bool VerifyRecording { get { return _verifyRecording; } set { _verifyRecording = value; OnPropertyChanged("VerifyRecording"); } }

        private bool _verifyRecordingFinsh;
        /// <summary>
        /// The property and its notification string are both spelled VerifyRecordingFinsh, so
        /// bindings must use that exact spelling.
        /// </summary>
        public bool VerifyRecordingFinsh { get { return _verifyRecordingFinsh; } set { _verifyRecordingFinsh = value; OnPropertyChanged("VerifyRecordingFinsh"); } }

        private bool _processing;
        public bool Processing { get { return _processing; } set { _processing = value; OnPropertyChanged("Processing"); } }

        private bool? _succeed;
        /// <summary>
        /// Null until a result is set, so a view can tell "no result yet" apart from failure.
        /// </summary>
        public bool? Succeed { get { return _succeed; } set { _succeed = value; OnPropertyChanged("Succeed"); } }
    }
}
