/*
 * Base for bindable models, which raise PropertyChanged by name through OnPropertyChanged; it does
 * nothing when no one is subscribed.
 */
using System.ComponentModel;

namespace PelnoDor.Models
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
