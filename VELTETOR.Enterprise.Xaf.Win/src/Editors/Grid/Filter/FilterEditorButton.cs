/*
 * An editor button for the filter panel. It keeps a second caption string beside its current one
 * and carries the info args used to draw it; HtmlCaption reads and writes the same Caption.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter
{
    public class FilterEditorButton : EditorButton
    {
        public string OriginalCaption { get; set; }

        public string HtmlCaption
        {
            get => Caption;
            set => Caption = value;
        }

        public EditorButtonObjectInfoArgs ObjectInfo { get; set; }

        public FilterEditorButton(ButtonPredefines buttonPredefines) : base(buttonPredefines) { }
    }
}
