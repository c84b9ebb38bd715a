/*
 * Base view model that raises PropertyChanged with the given name; when no handler is attached,
 * OnPropertyChanged does nothing.
 */
using System.Windows.Controls;
using System.ComponentModel;


namespace SmartAssist.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
