/*
 * Checked-list item built from an editor object: its display name becomes the description that
 * ToString returns, and its Id becomes the stored value.
 */
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;
using VELTETOR.Utils;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor
{
    public class ExtendedCeckedListBoxItem : CheckedListBoxItem
    {
        public ExtendedCeckedListBoxItem(CheckedListEditorObject obj)
        {
            ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));
            Description = obj.DisplayName;
            Value = obj.Id;
            // Unchecked objects keep the item's default check state.
            if (obj.IsChecked)
                CheckState = CheckState.Checked;
        }

        public override string ToString() => Description;
    }
}
