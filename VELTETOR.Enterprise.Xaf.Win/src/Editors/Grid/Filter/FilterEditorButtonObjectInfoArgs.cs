/*
 * A separate info-args type for filter editor buttons that adds nothing to the base args.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Controls;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter
{
    public class FilterEditorButtonObjectInfoArgs : EditorButtonObjectInfoArgs
    {
        public FilterEditorButtonObjectInfoArgs(EditorButton button) : base(button) { }
    }
}
