// Stands in for DevExpress.XtraVerticalGrid (the property grid control and its rows), written from this project's
// callers over the WinForms PropertyGrid: rows are the properties of the selected object, each with its field name,
// type and display format; the grid raises the events its callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : PropertyGrid
    {
        /// <summary>
        /// Each change reports a new PGridEditorRow, unlike DevExpress, which passes the grid's own
        /// row.
        /// </summary>
        public PropertyGridControl() { PropertyValueChanged += (s, e) => CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(RowFor(e.ChangedItem?.PropertyDescriptor), e.ChangedItem?.Value)); }

        /// <summary>
        /// These objects only hold values here; DevExpress applies them, so setting Editable to
        /// false makes its grid read-only.
        /// </summary>
        public VGridAppearanceCollection Appearance { get; } = new VGridAppearanceCollection();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();
        public VGridOptionsFind OptionsFind { get; } = new VGridOptionsFind();
        public VGridOptionsSelectionAndFocus OptionsSelectionAndFocus { get; } = new VGridOptionsSelectionAndFocus();
        public DevExpress.Utils.ToolTipController ToolTipController { get; set; }

        /// <summary>Reads the rows again from the selected object's properties.</summary>
        public void RetrieveFields()
        {
            if (SelectedObject == null) return;
            var args = new CustomPropertyDescriptorsEventArgs(SelectedObject, TypeDescriptor.GetProperties(SelectedObject));
            // Descriptors that a handler puts in e.Properties are ignored here, whereas DevExpress
            // builds its rows from them.
            CustomPropertyDescriptors?.Invoke(this, args);
            Refresh();
        }

        /// <summary>
        /// Always an empty hit info (Row null, HitInfoType None) in this stub, whatever the point;
        /// DevExpress reports the row under it.
        /// </summary>
        public VGridHitInfo CalcHitInfo(Point point) => new VGridHitInfo();

        static PGridEditorRow RowFor(PropertyDescriptor descriptor) =>
            descriptor == null ? null : new PGridEditorRow { Properties = { FieldName = descriptor.Name, RowType = descriptor.PropertyType, IsSourceReadOnly = descriptor.IsReadOnly } };

        public event CellValueChangedEventHandler CellValueChanged;
        public event EventHandler<CustomPropertyDescriptorsEventArgs> CustomPropertyDescriptors;
        /// <summary>
        /// Neither this event nor PopupMenuShowing is ever raised here; DevExpress raises both.
        /// </summary>
        public event EventHandler<GetCustomRowCellEditEventArgs> CustomRecordCellEdit;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
    }

    public class VGridAppearanceCollection
    {
        public AppearanceObject ReadOnlyRow { get; } = new AppearanceObject();
        public AppearanceObject ReadOnlyRecordValue { get; } = new AppearanceObject();
    }

    public class VGridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool CopyToClipboardWithRowHeaders { get; set; } = true;
    }

    public class VGridOptionsFind
    {
        public FindPanelVisibility Visibility { get; set; }
        public FindMode FindMode { get; set; }
        public string FindNullPrompt { get; set; }
    }

    public class VGridOptionsSelectionAndFocus
    {
        public bool MultiSelect { get; set; }
        public MultiSelectMode MultiSelectMode { get; set; }
    }

    public class VGridHitInfo
    {
        public BaseRow Row { get; set; }
        public HitInfoTypeEnum HitInfoType { get; set; }
    }

    public class CustomPropertyDescriptorsEventArgs : EventArgs
    {
        public CustomPropertyDescriptorsEventArgs(object source, PropertyDescriptorCollection properties) { Source = source; Properties = properties; }
        public object Source { get; }
        public PropertyDescriptorCollection Properties { get; set; }
    }

    public enum FindPanelVisibility { Default, Always }
    public enum FindMode { Default, Always }
    public enum HitInfoTypeEnum { None, RecordCellButton }
    public enum MultiSelectMode { RowSelect, CellSelect }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class BaseRow
    {
        public RowProperties Properties { get; } = new RowProperties();
    }

    public class RowProperties
    {
        public string FieldName { get; set; }
        public Type RowType { get; set; }
        public bool ReadOnly { get; set; }
        public bool IsSourceReadOnly { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
    }

    public class EditorRow : BaseRow { }
    public class PGridEditorRow : EditorRow { }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, object value) { Row = row; Value = value; }
        public BaseRow Row { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class GetCustomRowCellEditEventArgs : EventArgs
    {
        public GetCustomRowCellEditEventArgs(BaseRow row) { Row = row; }
        public BaseRow Row { get; }
        public DevExpress.XtraEditors.Repository.RepositoryItem RepositoryItem { get; set; }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.Utils.Menu.DXPopupMenu menu, BaseRow row) { Menu = menu; Row = row; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
        public BaseRow Row { get; }
        public bool InRow => Row != null;
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
