/*
 * Holds one item of a checked list: an id, a display name, a checked flag and an associated
 * object. Only SetCheckedWithNotifyPropertyChanged raises PropertyChanged, and only when the flag
 * actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;

public class CheckedListEditorObject : INotifyPropertyChanged
{
    public CheckedListEditorObject(string id, string displayName)
    {
        Id = id;
        DisplayName = displayName;
    }

    public string Id { get; private set; }
    /// <summary>
    /// Assigning this directly raises no PropertyChanged event.
    /// </summary>
    public bool IsChecked { get; set; }
    public string DisplayName { get; private set; }

    /// <summary>
    /// The represented object column (not the column which is displayed).
    /// </summary>
    public object Object { get; set; }

    /// <summary>
    /// Returns Id rather than DisplayName.
    /// </summary>
    public override string ToString() => Id;

    public void SetCheckedWithNotifyPropertyChanged(bool isChecked)
    {
        // Setting the same value again does nothing and raises no event.
        if (IsChecked != isChecked)
        {
            IsChecked = isChecked;
            OnPropertyChanged("IsChecked");
        }
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
