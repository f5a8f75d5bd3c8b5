/*
 * Lets XPO store a CheckedObjectProvider property as a string column: reading wraps the stored
 * string in a new provider, and writing saves the provider's PropertyFromStorage.
 */
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;

public class CheckedObjectValueConverter : ValueConverter
{
    public override object ConvertFromStorageType(object value)
    {
        return new CheckedObjectProvider()
        {
            PropertyFromStorage = value as string
        };
    }

    public override object ConvertToStorageType(object value)
    {
        // Any value that is not a provider, including null, is stored as null.
        return (value as CheckedObjectProvider)?.PropertyFromStorage;
    }

    public override Type StorageType => typeof(string);
}
