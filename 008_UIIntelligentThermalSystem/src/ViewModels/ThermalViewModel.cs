/*
 * Holds the bindable state of the thermal page, raising PropertyChanged through ViewModelBase's
 * OnPropertyChanged. Mode, Iepmbox, ShowItempBox, ShowGeek, EnabledGeek and ItsText notify on
 * every set even when the value is unchanged, while SceneMode and IsYogaPro notify only when it
 * differs; LastMode does not notify.
 */
using PluginAPI;
using UIIntelligentThermalSystem.Common;

namespace UIIntelligentThermalSystem.ViewModels
{
    public class ThermalViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults to Smart, matching the control's initial _oldMode.
        /// </summary>
        CPUMode _Mode = CPUMode.Smart;
        public CPUMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                // The previous value is copied into LastMode before the new one is stored, even
                // when both are equal: setting Smart over Quiet leaves LastMode Quiet, and setting
                // Smart again makes it Smart.
                LastMode = _Mode;
                _Mode = value;
                OnPropertyChanged("Mode");
            }
        }

        public CPUMode LastMode { get; set; }

        bool iepmbox;
        public bool Iepmbox
        {
            get
            {
                return iepmbox;
            }
            set
            {
                iepmbox = value;
                OnPropertyChanged("Iepmbox");
            }
        }

        bool showIepmbox;
        public bool ShowItempBox
        {
            get
            {
                return showIepmbox;
            }
            set
            {
                showIepmbox = value;
                OnPropertyChanged("ShowItempBox");
            }
        }

        bool show_geek;
        public bool ShowGeek
        {
            get
            {
                return show_geek;
            }
            set
            {
                show_geek = value;
                OnPropertyChanged("ShowGeek");
            }
        }

        bool enabled_geek;
        public bool EnabledGeek
        {
            get
            {
                return enabled_geek;
            }
            set
            {
                enabled_geek = value;
                OnPropertyChanged("EnabledGeek");
            }
        }

        int sceneMode;
        public int SceneMode
        {
            get { return sceneMode; }
            set
            {
                // Because of this equality check, setting the same scene again raises no
                // PropertyChanged.
                if (value != sceneMode)
                {
                    sceneMode = value;
                    OnPropertyChanged("SceneMode");
                }
            }
        }

        PluginAPI.ITSText _ist_text;
        public ITSText ItsText
        {
            get
            {
                return _ist_text;
            }
            set
            {
                _ist_text = value;
                OnPropertyChanged("ItsText");
            }
        }

        bool _IsYogaPro;
        public bool IsYogaPro
        {
            get { return _IsYogaPro; }
            set
            {
                if (value != _IsYogaPro)
                {
                    _IsYogaPro = value;
                    OnPropertyChanged("IsYogaPro");
                }
            }
        }
    }
}
