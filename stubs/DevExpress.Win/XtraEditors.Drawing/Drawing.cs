// Stands in for DevExpress.XtraEditors.Drawing (editor painters and the paint arguments of editor buttons), written
// from this project's callers: no painting is done.
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraEditors.Drawing
{
    public class BaseEditPainter { }
    public class TextEditPainter : BaseEditPainter { }
    public class ButtonEditPainter : TextEditPainter { }
    public class HyperLinkEditPainter : ButtonEditPainter { }
    public class PictureEditPainter : BaseEditPainter { }
    public class ImageComboBoxEditPainter : ButtonEditPainter { }
    public class EditorButtonObjectInfoArgs : ObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(DevExpress.XtraEditors.Controls.EditorButton button) { Button = button; }
        public DevExpress.XtraEditors.Controls.EditorButton Button { get; }
        public bool AllowHtmlDraw { get; set; }
    }
    public class EditorButtonPainter : ObjectPainter { }
    public class FilterPanelInfoArgsBase : ObjectInfoArgs { }
    public class SkinEditorButtonPainter : EditorButtonPainter
    {
        public SkinEditorButtonPainter(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel) { }
    }
}
