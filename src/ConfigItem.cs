/*
 * Base class that raises PropertyChanged for a named property, and only when some handler is
 * subscribed.
 */
using System.ComponentModel;

namespace PartGroupsEditor
{
    public class ConfigItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
