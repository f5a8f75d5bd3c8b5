/*
 * An object editor that opens the object only when EditValue is not null; with no value,
 * ShowObject does nothing.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Win.Editors;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.ObjectEditor {
public class ElrivioObjectEdit : DevExpress.ExpressApp.Win.Editors.ObjectEdit {
    protected override void ShowObject() {
        if (this.EditValue != null) {
            base.ShowObject();
        }
    }
}
}
