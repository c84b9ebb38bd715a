/*
 * Holds the selected charging mode and the service version for the battery page, raising change
 * notifications through ViewModelBase.
 */
using PluginAPI;
using System;
using UIPowerBattery.Common;

namespace UIPowerBattery.ViewModels
{
    public class BatteryViewModel : ViewModelBase
    {           
        private int _version;

        private BatteryMode _Mode;


        public BatteryMode Mode {
            get
            {
                return _Mode;
            }
            set
            {
                // Every assignment, even of the same value, moves the old value into LastMode and
                // notifies, so setting Fast twice leaves LastMode as Fast.
                LastMode = _Mode;
                _Mode = value;
                
                OnPropertyChanged("Mode");
            }
        }

        public int Version { get { return _version; } set { _version = value; OnPropertyChanged("Version"); } }

        public BatteryMode LastMode {
            get;
            set;
        }
    }
}
