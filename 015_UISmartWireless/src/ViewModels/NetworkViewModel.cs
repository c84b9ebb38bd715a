using PluginAPI;
using UISmartWireless.Common;

namespace UISmartWireless.ViewModels
{
    public class NetworkViewModel : ViewModelBase
    {
        private NetworkStatus _networkStatus;
        /// <summary>
        /// Diagnose while a diagnosis runs; Error when one of its steps failed.
        /// </summary>
        public NetworkStatus NetworkStatus
        {
            get { return _networkStatus; }
            set
            {
                _networkStatus = value;
                OnPropertyChanged("NetworkStatus");
            }
        }
    }
}
