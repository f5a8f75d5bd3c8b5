/*
 * A label control that adds no behaviour to LabelControl and only provides its own type.
 */
using DevExpress.XtraEditors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Label {
public class ElrivioLabelControl : LabelControl {
    public ElrivioLabelControl() {
    }
}
}
