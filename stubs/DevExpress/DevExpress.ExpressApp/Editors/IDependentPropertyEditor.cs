// Stands in for DevExpress.ExpressApp.Editors.IDependentPropertyEditor, written from this project's callers: a
// property editor that is refreshed when the properties it names change.
using System.Collections.Generic;

namespace DevExpress.ExpressApp.Editors
{
    public interface IDependentPropertyEditor
    {
        IList<string> MasterProperties { get; }
    }
}
