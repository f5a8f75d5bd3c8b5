// Stands in for DevExpress.XtraEditors.ViewInfo (the layout state an editor computes before painting), written from
// this project's callers: the classes they derive from or name in editor registrations.
namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseEditViewInfo : System.IDisposable
    {
        public virtual object EditValue { get; set; }
        public string ErrorIconText { get; set; }
        public DevExpress.XtraEditors.Repository.RepositoryItem Item { get; set; }
        public virtual System.Windows.Forms.Padding ContextImagePadding => System.Windows.Forms.Padding.Empty;
        protected virtual System.Windows.Forms.Padding MaskBoxPadding => System.Windows.Forms.Padding.Empty;
        protected virtual void OnEditValueChanged() { }
        public virtual void Dispose() { }
    }
    public class BaseControlViewInfo : BaseEditViewInfo { }
    public class TextEditViewInfo : BaseEditViewInfo { }
    public class ButtonEditViewInfo : TextEditViewInfo { }
    public class PopupBaseEditViewInfo : ButtonEditViewInfo { }
    public class DateEditViewInfo : PopupBaseEditViewInfo { }
    public class PopupContainerEditViewInfo : PopupBaseEditViewInfo { }
    public class ComboBoxViewInfo : PopupBaseEditViewInfo { }
    public class ImageComboBoxEditViewInfo : ComboBoxViewInfo { }
    public class HyperLinkEditViewInfo : ButtonEditViewInfo { }
    public class PictureEditViewInfo : BaseEditViewInfo { }
    public class CheckEditViewInfo : BaseEditViewInfo
    {
        public CheckObjectInfoArgs CheckInfo { get; } = new CheckObjectInfoArgs();
        public System.Drawing.Rectangle GetTextBounds() => System.Drawing.Rectangle.Empty;
    }

    public class CheckObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public System.Drawing.Rectangle GlyphRect { get; set; }
    }
}
