/*
 * Process-wide holder of smart-key state: a lazily created singleton with a mode, a predicted
 * scene, two flags and six integer mode settings. Setters only store values and raise no change
 * notifications, and most of them skip the write when the value is unchanged.
 */
namespace SmartKey.ViewModels
{
    public class SmartKeyModel
    {
        /// <summary>
        /// Created on the first read of Instance, with no lock around the check and assignment. The
        /// private constructor leaves Instance as the only way to obtain the object.
        /// </summary>
        private static SmartKeyModel _instance = null;
        public static SmartKeyModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SmartKeyModel();
                }
                return _instance;
            }
        }

        private string _timestamp = null;
        private Mode _mode = Mode.Smart;
        /// <summary>
        /// Starts as the value produced by new Mode(), separate from Mode, which starts at
        /// Mode.Smart.
        /// </summary>
        private Mode _scene_predict = new Mode();
        private bool _is_custom_visible = false;
        private bool _is_enabled_reset = false;
        private int _restore_mode = 0;
        private int _color_mode = 0;
        private int _protection_mode = 0;
        private int _ap_switch_mode = 0;
        private int _microphone_mode = 0; 
        private int _dolby_mode = 0;
      
        private SmartKeyModel()
        {

        }

        public string Timestamp
        {
            get
            {
                return _timestamp;
            }

            // Null or empty input is stored as "0", but only when it differs from the current
            // value: setting "" over null stores "0", while setting null over null leaves null in
            // place.
            set
            {
                if (_timestamp != value)
                {
                    _timestamp = value;
                    if (string.IsNullOrEmpty(_timestamp))
                        _timestamp = "0";
                }
            }
        }

        /// <summary>
        /// Unlike most properties here, Mode and PredictScene assign without comparing first.
        /// </summary>
        public Mode Mode
        {
            get
            {
                return _mode;
            }

            set
            {
                _mode = value;
            }
        }

        public Mode PredictScene
        {
            get
            {
                return _scene_predict;
            }
            set
            {
                _scene_predict = value;
            }
        }

        /// <summary>
        /// The change check on this flag, and on the other flag and the integer modes, only avoids
        /// redundant writes, because no event is raised either way.
        /// </summary>
        public bool IsCustomVisible
        {
            get
            {
                return _is_custom_visible;
            }
            set
            {
                if (_is_custom_visible != value)
                {
                    _is_custom_visible = value;
                 
                }
            }
        }

        public bool IsEnabledReset
        {
            get
            {
                return _is_enabled_reset;
            }

            set
            {
                if (_is_enabled_reset != value)
                {
                    _is_enabled_reset = value;
              
                }
            }
        }

        /// <summary>
        /// The integer modes start at 0 and accept any int, with no range enforced.
        /// </summary>
        public int RestoreMode
        {
            get
            {
                return _restore_mode;
            }

            set
            {
                if (_restore_mode != value)
                {
                    _restore_mode = value;
                }
            }
        }

        public int ColorMode
        {
            get
            {
                return _color_mode;
            }

            set
            {
                if (_color_mode != value)
                {
                    _color_mode = value;
                }
            }
        }

        public int ProtectionMode
        {
            get
            {
                return _protection_mode;
            }

            set
            {
                if (_protection_mode != value)
                {
                    _protection_mode = value;
                }
            }
        }

        public int ApSwitchMode
        {
            get
            {
                return _ap_switch_mode;
            }
            set
            {
                if (_ap_switch_mode != value)
                {
                    _ap_switch_mode = value;
                }
            }
        }

        public int MicrophoneMode
        {
            get
            {
                return _microphone_mode;
            }

            set
            {
                if (_microphone_mode != value)
                {
                    _microphone_mode = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the other integer modes: reads return the last stored value,
        /// or 0 until it is set.
        /// </summary>
        public int DolbyMode
        {
            get
            {
                return _dolby_mode;
            }

            set
            {
                if (_dolby_mode != value)
                {
                    _dolby_mode = value;
                }
            }
        }

    }
}
