/*
 * Base class for WPF view models. It raises PropertyChanged by name, given either as a string or
 * as a lambda such as () => Count, which yields "Count". OnPropertyChanged and the expression
 * overload both route through the public string overload.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PluginAPI
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> action)
        {
            var propertyName = GetPropertyName(action);
            RaisePropertyChanged(propertyName);
        }

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // The cast throws InvalidCastException unless the lambda body is a plain member
            // access. For () => a.B only "B" is taken, not the path.
            var expression = (MemberExpression)action.Body;
            string propertyName = expression.Member.Name;
            return propertyName;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
