/*
 * Lazily builds the CheckedObjectProvider that backs a property of an
 * IPersistentCheckedListEditorSupported owner. GetCheckedObjectProvider returns an already
 * initialized provider unchanged. Otherwise it replaces the ref field with a new provider on the
 * owner's session that keeps the stored string. Unless saving, it then loads the checked items
 * through ReloadCheckedObjectProviderCheckedItems, which marks the provider initialized.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;

public static class PersistentCheckedListEditorSupportedExtension
{
    public static CheckedObjectProvider GetCheckedObjectProvider(this IPersistentCheckedListEditorSupported sourceOwner, string propertyName, ref CheckedObjectProvider sourceObject, bool isSaving)
    {
        if (sourceObject is { IsInitialized: true })
        {
            return sourceObject;
        }

        ElrivioArgumentException.ThrowIfNull(sourceOwner, nameof(sourceOwner));
        // Keeps the string the value converter put into the old provider; it is null when the
        // field was null.
        string? propertyStorageDataSource = sourceObject?.PropertyFromStorage;
        sourceObject = new CheckedObjectProvider(sourceOwner.Session, false)
        {
            PropertyFromStorage = propertyStorageDataSource,
            PropertyName = propertyName,
            Owner = sourceOwner
        };
        // When saving, checked items are not loaded and this method does not mark the provider
        // initialized.
        if (isSaving)
        {
            return sourceObject;
        }

        sourceOwner.ReloadCheckedObjectProviderCheckedItems(propertyName, sourceObject);
        return sourceObject;
    }

    public static void ReloadCheckedObjectProviderCheckedItems(this IPersistentCheckedListEditorSupported sourceOwner, string propertyName, CheckedObjectProvider sourceObject)
    {
        ElrivioArgumentException.ThrowIfNull(sourceObject, nameof(sourceObject));
        sourceObject.ReloadCheckedItems();
        // Set only after a successful reload, so if ReloadCheckedItems throws, the next call
        // rebuilds and retries.
        sourceObject.IsInitialized = true;
    }
}
