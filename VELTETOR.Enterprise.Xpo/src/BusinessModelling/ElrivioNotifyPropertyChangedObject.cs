namespace VELTETOR.Enterprise.BusinessModelling;

using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Base of objects that live only in memory (dialogs, combo boxes, domain components) and report
/// every property change through <see cref="INotifyPropertyChanged"/>.
/// </summary>
public abstract class ElrivioNotifyPropertyChangedObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Stores the value and raises the change only when it differs from the held one; returns
    /// whether the value changed.
    /// </summary>
    protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
    {
        if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue))
        {
            return false;
        }

        T oldValue = propertyValueHolder;
        propertyValueHolder = newValue;
        OnChanged(propertyName, oldValue, newValue);
        return true;
    }

    /// <summary>
    /// Runs after a property value changed: first <see cref="OnChangedBegin"/>, then the
    /// <see cref="PropertyChanged"/> event.
    /// </summary>
    protected virtual void OnChanged(string propertyName, object? oldValue, object? newValue)
    {
        OnChangedBegin(propertyName, oldValue, newValue);
        RaisePropertyChangedEvent(propertyName);
    }

    /// <summary>
    /// A change of the property whose old and new values are not known.
    /// </summary>
    protected void OnChanged(string propertyName)
    {
        OnChanged(propertyName, null, null);
    }

    /// <summary>
    /// Hook that runs before listeners are told of the change.
    /// </summary>
    protected virtual void OnChangedBegin(string propertyName, object? oldValue, object? newValue)
    {
    }

    protected void RaisePropertyChangedEvent(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
