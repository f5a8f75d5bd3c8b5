/*
 * Object that supplies the checked combo box items for each property name and exposes its XPO
 * session, dictionary and data layer.
 */
using VELTETOR.Enterprise.BusinessModelling.UI.CheckList;
using System.Collections.Generic;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata.Helpers;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor
{
    public interface IPersistentCheckedListEditorSupported : ISessionProvider, IXPDictionaryProvider, IDataLayerProvider
    {
        List<CheckedListEditorObject> GetItemsInComboBox(string propertyName);
    }
}
