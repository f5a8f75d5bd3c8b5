// Stands in for DevExpress.XtraEditors.ViewInfo (the layout state an editor computes before painting), written from
// this project's callers: the classes they derive from or name in editor registrations.
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseEditViewInfo : System.IDisposable
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; }
        public RepositoryItem Item { get; }
        public virtual object EditValue { get; set; }
        public string ErrorIconText { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowHtmlDraw { get; set; }
        public virtual Padding ContextImagePadding => Padding.Empty;
        protected virtual Padding MaskBoxPadding => Padding.Empty;
        protected virtual void OnEditValueChanged() { }
        public virtual void Dispose() { }
        /// <summary>
        /// In this stub every point counts as a hit inside the editor. DevExpress instead works out
        /// the hit from where the point lies in the editor's layout.
        /// </summary>
        public EditHitInfo CalcHitInfo(System.Drawing.Point point) => new EditHitInfo { HitPoint = point, IsInEdit = true };
    }

    public class EditHitInfo
    {
        public System.Drawing.Point HitPoint { get; set; }
        public bool IsInEdit { get; set; }
    }

    public class TextEditViewInfo : BaseEditViewInfo { public TextEditViewInfo(RepositoryItem item) : base(item) { } }
    public class ButtonEditViewInfo : TextEditViewInfo { public ButtonEditViewInfo(RepositoryItem item) : base(item) { } }
    public class PopupBaseEditViewInfo : ButtonEditViewInfo { public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { } }
    public class DateEditViewInfo : PopupBaseEditViewInfo { public DateEditViewInfo(RepositoryItem item) : base(item) { } }
    public class PopupContainerEditViewInfo : PopupBaseEditViewInfo { public PopupContainerEditViewInfo(RepositoryItem item) : base(item) { } }
    public class ComboBoxViewInfo : PopupBaseEditViewInfo { public ComboBoxViewInfo(RepositoryItem item) : base(item) { } }
    public class ImageComboBoxEditViewInfo : ComboBoxViewInfo { public ImageComboBoxEditViewInfo(RepositoryItem item) : base(item) { } }
    public class HyperLinkEditViewInfo : ButtonEditViewInfo { public HyperLinkEditViewInfo(RepositoryItem item) : base(item) { } }
    public class PictureEditViewInfo : BaseEditViewInfo { public PictureEditViewInfo(RepositoryItem item) : base(item) { } }

    public class CheckEditViewInfo : BaseEditViewInfo
    {
        public CheckEditViewInfo(RepositoryItem item) : base(item) { }
        public CheckObjectInfoArgs CheckInfo { get; } = new CheckObjectInfoArgs();
        /// <summary>
        /// This stub always returns an empty rectangle. DevExpress returns the bounds it computed
        /// for the check editor's caption text.
        /// </summary>
        public System.Drawing.Rectangle GetTextBounds() => System.Drawing.Rectangle.Empty;
    }

    public class CheckObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public System.Drawing.Rectangle GlyphRect { get; set; }
    }
}
