/*
 * Returns a list view's KnownListEditorType; the result may be null.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Code;

namespace VELTETOR.Enterprise.Xaf.Editors;

public interface IElrivioEditorHandler
{
    KnownListEditorType? GetListEditorType(ListView listView);
}
