/*
 * Base for bindable objects. NotifyPropertyChanged uses the calling member's name when no name is
 * given, and NotifyPropertiesChanged raises one event per listed name, in the order given.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELDERIA.Desktop.Common.Models;

public abstract class NotifyChangeBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // Without subscribers nothing is raised.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void NotifyPropertiesChanged(params string[] propertyNames)
    {
        foreach (var propertyName in propertyNames)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}
