/*
 * Base for view models: OnPropertyChanged raises PropertyChanged with the given name so bindings
 * refresh, and does nothing when nobody has subscribed.
 */
using System.ComponentModel;

namespace UIIntelligentThermalSystem.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
