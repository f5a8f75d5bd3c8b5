/*
 * Extends checked-list editor support with OnCheckedListEitorSave, which receives the name of the
 * edited property.
 */
using VELTETOR.Enterprise.BusinessModelling.UI.CheckList;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor
{
    public interface INonPersistentCheckedListEditorSupported : IPersistentCheckedListEditorSupported
    {
        void OnCheckedListEitorSave(string propertyName);
    }
}
