/*
 * Pairs a typed value with a display caption and a grid column that the constructor leaves unset;
 * ToString returns the caption, so a combo box shows that text.
 */
using DevExpress.XtraGrid.Columns;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls
{
    public class DmsComboBoxItem<T>
    {
        public T Value { get; set; }
        public string Caption { get; set; }
        public GridColumn Column { get; set; }

        public DmsComboBoxItem(T value, string caption)
        {
            Value = value;
            Caption = caption;
        }

        public override string ToString()
        {
            return Caption;
        }
    }
}
