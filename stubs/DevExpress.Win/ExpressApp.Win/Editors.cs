// Stands in for DevExpress.ExpressApp.Win.Editors (XAF's WinForms property editors, their repository items and
// in-place editors, and the grid list editor), written from this project's callers: property editors create DevExpress
// editor controls and move values between them and the edited object through the XAF core's read/write cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.ExpressApp.Win.Editors
{
    /// <summary>A property editor whose control is a WinForms control bound through ControlBindingProperty.</summary>
    public abstract class WinPropertyEditor : PropertyEditor
    {
        protected WinPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public new Control Control => (Control)base.Control;
        public string ControlBindingProperty { get; protected set; }
        protected override void OnControlCreated() => base.OnControlCreated();
    }

    /// <summary>A property editor over a DevExpress editor configured by a repository item.</summary>
    public abstract class DXPropertyEditor : WinPropertyEditor, IInplaceEditSupport
    {
        protected DXPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { ControlBindingProperty = "EditValue"; }
        public new BaseEdit Control => (BaseEdit)base.Control;

        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();

        protected virtual void SetupRepositoryItem(RepositoryItem item)
        {
            if (item is RepositoryItemTextEdit text && MemberInfo?.Size > 0) text.MaxLength = MemberInfo.Size;
            if (!string.IsNullOrEmpty(DisplayFormat)) item.DisplayFormat.FormatString = DisplayFormat;
            SetRepositoryItemReadOnly(item, !AllowEdit);
        }

        protected virtual void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly) => item.ReadOnly = readOnly;

        protected override object CreateControlCore()
        {
            var item = CreateRepositoryItem();
            SetupRepositoryItem(item);
            return item.CreateEditor();
        }

        /// <summary>The control's changed value is written to the member (also of controls an editor creates itself).</summary>
        protected override void OnControlCreated()
        {
            if (base.Control is BaseEdit edit) edit.EditValueChanged += (s, e) => OnControlValueChanged();
            base.OnControlCreated();
        }

        /// <summary>The control's value; a number of another type (a typed number of a member without a value yet)
        /// converted to the member's number type.</summary>
        protected override object GetControlValueCore()
        {
            var value = Control?.EditValue;
            var type = MemberInfo?.MemberType == null ? null : Nullable.GetUnderlyingType(MemberInfo.MemberType) ?? MemberInfo.MemberType;
            return value != null && type != null && value.GetType() != type && IsNumber(value.GetType()) && IsNumber(type)
                ? Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture) : value;
        }

        static bool IsNumber(Type type) => type == typeof(decimal) || type.IsPrimitive && type != typeof(bool) && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr);

        protected override void ReadValueCore()
        {
            if (Control != null) Control.EditValue = PropertyValue;
        }

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            if (Control != null) SetRepositoryItemReadOnly(Control.Properties, !AllowEdit);
        }

        /// <summary>The repository item used when the property is edited in a grid cell.</summary>
        public RepositoryItem CreateRepositoryItemForInplaceEdit()
        {
            var item = CreateRepositoryItem();
            SetupRepositoryItem(item);
            return item;
        }

        RepositoryItem IInplaceEditSupport.CreateRepositoryItem() => CreateRepositoryItemForInplaceEdit();
    }

    /// <summary>What can give a repository item for editing in a grid cell.</summary>
    public interface IInplaceEditSupport
    {
        RepositoryItem CreateRepositoryItem();
    }

    /// <summary>An in-place editor of a grid cell that knows its grid.</summary>
    public interface IGridInplaceEdit
    {
        object GridEditingObject { get; set; }
    }

    public class StringPropertyEditor : DXPropertyEditor
    {
        public StringPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public new TextEdit Control => (TextEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemStringEdit();
        protected override object CreateControlCore() => base.CreateControlCore();

        /// <summary>A password member ([PasswordPropertyText(true)] or the model's IsPassword) shows its text masked.</summary>
        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            var isPassword = MemberInfo?.FindAttribute<System.ComponentModel.PasswordPropertyTextAttribute>()?.Password == true
                || MemberInfo?.FindAttributes<ModelDefaultAttribute>().Any(a => a.PropertyName == "IsPassword" && string.Equals(a.PropertyValue, "True", StringComparison.OrdinalIgnoreCase)) == true;
            if (isPassword && item is RepositoryItemTextEdit text) text.PasswordChar = '*';
        }
    }

    public class DefaultPropertyEditor : StringPropertyEditor
    {
        public DefaultPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
    }

    public class IntegerPropertyEditor : DXPropertyEditor
    {
        public IntegerPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public new IntegerEdit Control => (IntegerEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemIntegerEdit();
    }

    public class LongPropertyEditor : IntegerPropertyEditor
    {
        public LongPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
    }

    public class BytePropertyEditor : IntegerPropertyEditor
    {
        public BytePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
    }

    public class DecimalPropertyEditor : DXPropertyEditor
    {
        public DecimalPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public new SpinEdit Control => (SpinEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDecimalEdit();
    }

    public class DoublePropertyEditor : DXPropertyEditor
    {
        public DoublePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public new SpinEdit Control => (SpinEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDoubleEdit();
    }

    public class FloatPropertyEditor : DoublePropertyEditor
    {
        public FloatPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
    }

    public class DatePropertyEditor : DXPropertyEditor
    {
        public DatePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateTimeEdit();
    }

    public class TimeSpanPropertyEditor : DXPropertyEditor
    {
        public TimeSpanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTimeSpanEdit();
    }

    public class BooleanPropertyEditor : DXPropertyEditor
    {
        public BooleanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemBooleanEdit();
        protected override void SetupRepositoryItem(RepositoryItem item) { base.SetupRepositoryItem(item); InitializeAppearance(item); }
        protected virtual void InitializeAppearance(RepositoryItem item) { }

        /// <summary>The check box is enabled as AllowEdit says: one that cannot be changed shows greyed.</summary>
        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            if (base.Control is Control control) control.Enabled = AllowEdit;
        }

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            if (base.Control is Control control) control.Enabled = AllowEdit;
        }

        /// <summary>Whether the model names an image for both true and false.</summary>
        protected bool IsDefinedBoolImages => !string.IsNullOrEmpty(Model?.ImageForTrue) && !string.IsNullOrEmpty(Model?.ImageForFalse);
    }

    public class EnumPropertyEditor : DXPropertyEditor
    {
        public EnumPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemEnumEdit(MemberInfo?.MemberType);

        /// <summary>The enum type of the member (the type inside a nullable one).</summary>
        protected Type GetUnderlyingType()
        {
            var type = MemberInfo?.MemberType;
            return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
        }
    }

    public class TypePropertyEditor : DXPropertyEditor
    {
        public TypePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        /// <summary>The types offered: the persistent business classes that pass IsSuitableType.</summary>
        protected override RepositoryItem CreateRepositoryItem()
        {
            var item = new RepositoryItemComboBox();
            foreach (var type in DevExpress.ExpressApp.XafTypesInfo.Instance.PersistentTypes.Select(t => t.Type).Where(t => t != null && IsSuitableType(t)).OrderBy(t => t.FullName))
                item.Items.Add(type);
            return item;
        }

        protected virtual bool IsSuitableType(Type type) => true;
    }

    public class ObjectPropertyEditor : DXPropertyEditor, DevExpress.ExpressApp.Editors.IComplexViewItem
    {
        public ObjectPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        /// <summary>The object editor needs nothing of the object space or application: it shows the value it is bound to.</summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application) { }
        public new ObjectEdit Control => (ObjectEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemObjectEdit();
    }

    public class LookupPropertyEditor : DXPropertyEditor, DevExpress.ExpressApp.Editors.IComplexViewItem
    {
        IObjectSpace lookupObjectSpace;
        XafApplication application;
        public LookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        /// <summary>Keeps the object space the lookup lists the objects of the edited reference's type from.</summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            lookupObjectSpace = objectSpace;
            this.application = application;
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            FillDataSource(item);
        }

        /// <summary>Lists the objects of the edited reference's type in the lookup.</summary>
        void FillDataSource(RepositoryItem item)
        {
            if (item is RepositoryItemLookupEdit lookup && lookupObjectSpace != null && MemberInfo?.MemberType != null)
                lookup.DataSource = lookupObjectSpace.GetObjects(MemberInfo.MemberType, null);
        }

        public new LookupEdit Control => (LookupEdit)base.Control;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookupEdit();

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            if (base.Control is LookupEdit edit)
            {
                edit.QueryPopUp += (s, e) => OnQueryPopUp(e);
                if (application != null && MemberInfo != null) edit.Properties.Helper = new LookupEditorHelper(application, lookupObjectSpace, MemberInfo.MemberType, Model);
            }
        }

        /// <summary>Raised before the lookup's list opens; cancelling keeps it closed.</summary>
        public event System.ComponentModel.CancelEventHandler QueryPopUp;

        protected virtual void OnQueryPopUp(System.ComponentModel.CancelEventArgs e) => QueryPopUp?.Invoke(this, e);

        /// <summary>Reads the lookup's objects again.</summary>
        public void Refresh() => FillDataSource((base.Control as BaseEdit)?.Properties);
    }

    public class ImagePropertyEditor : DXPropertyEditor
    {
        public ImagePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPictureEdit();

        /// <summary>A transparent bitmap of the given size, shown where there is no image.</summary>
        public static System.Drawing.Image GetTransparentImage(int width, int height) => new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height));
    }

    public class PopupCriteriaPropertyEditor : DXPropertyEditor
    {
        public PopupCriteriaPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupCriteriaEdit();
    }

    /// <summary>Edits a criteria string in a filter editor control (as text, the criteria string itself).</summary>
    public class AdvancedCriteriaPropertyEditor : WinPropertyEditor
    {
        public AdvancedCriteriaPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { ControlBindingProperty = "Text"; }
        public new FilterEditorControl Control => (FilterEditorControl)base.Control;

        protected override object CreateControlCore()
        {
            var control = new FilterEditorControl();
            control.TextChanged += (s, e) => OnControlValueChanged();
            return control;
        }

        protected override object GetControlValueCore() => Control?.Text;

        protected override void ReadValueCore()
        {
            if (Control != null) Control.Text = PropertyValue as string;
        }
    }

    public class StringEdit : ButtonEdit
    {
        public new RepositoryItemStringEdit Properties => (RepositoryItemStringEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemStringEdit();
    }

    public class RepositoryItemStringEdit : RepositoryItemButtonEdit
    {
        /// <summary>Sets the input mask of the editor.</summary>
        public void Init(string editMask, EditMaskType editMaskType)
        {
            Mask.EditMask = editMask;
            Mask.MaskType = string.IsNullOrEmpty(editMask) ? DevExpress.XtraEditors.Mask.MaskType.None : editMaskType == EditMaskType.RegEx ? DevExpress.XtraEditors.Mask.MaskType.RegEx : DevExpress.XtraEditors.Mask.MaskType.Simple;
        }
    }

    public class EnumEdit : ImageComboBoxEdit
    {
        readonly Type enumType;
        public EnumEdit(Type type) { enumType = type; Properties.SetupEnum(type); }
        public new RepositoryItemEnumEdit Properties => (RepositoryItemEnumEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemEnumEdit(enumType);
    }

    /// <summary>A combo box of the values of an enumeration.</summary>
    public class RepositoryItemEnumEdit : RepositoryItemImageComboBox
    {
        public RepositoryItemEnumEdit() { }
        public RepositoryItemEnumEdit(Type type) { SetupEnum(type); }
        public override BaseEdit CreateEditor() { var edit = new EnumEdit(EnumType); edit.Properties.Assign(this); return edit; }
        public Type EnumType { get; private set; }

        public void SetupEnum(Type type)
        {
            EnumType = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            Items.Clear();
            if (EnumType != null && EnumType.IsEnum)
                foreach (var value in Enum.GetValues(EnumType)) Items.Add(new ImageComboBoxItem(value.ToString(), value, -1));
        }
    }

    public class BooleanEdit : CheckEdit { }

    public class RepositoryItemBooleanEdit : RepositoryItemCheckEdit { }

    public class RepositoryItemBoolComboBoxEdit : RepositoryItemImageComboBox
    {
        public override string EditorTypeName => nameof(ImageComboBoxEdit);
        public DevExpress.Utils.HorzAlignment GlyphAlignment { get; set; }
        public object LargeImages { get; set; }
    }

    public class DateTimeEdit : DateEdit
    {
        public new RepositoryItemDateTimeEdit Properties => (RepositoryItemDateTimeEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemDateTimeEdit();
    }

    public class RepositoryItemDateTimeEdit : RepositoryItemDateEdit
    {
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
    }

    public class IntegerEdit : SpinEdit
    {
        internal override Type ValueType => typeof(int);
    }

    public class RepositoryItemIntegerEdit : RepositoryItemSpinEdit
    {
        public override string EditorTypeName => nameof(IntegerEdit);
    }
    public class RepositoryItemDecimalEdit : RepositoryItemSpinEdit
    {
        public override string EditorTypeName => nameof(SpinEdit);
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
    }

    public class RepositoryItemDoubleEdit : RepositoryItemSpinEdit
    {
        public override string EditorTypeName => nameof(SpinEdit);
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
    }

    /// <summary>The lookup editor of XAF: a popup listing the objects of the edited reference's type.</summary>
    public class LookupEdit : LookUpEditBase
    {
        public Frame Frame { get; set; }
        public new RepositoryItemLookupEdit Properties => (RepositoryItemLookupEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemLookupEdit();

        /// <summary>The drop-down of the helper's lookup list view; none without a helper.</summary>
        protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm() =>
            Properties.Helper is LookupEditorHelper helper ? PopupForm = new LookupEditPopupForm(this) { ListView = helper.CreateListView() } : null;

        /// <summary>Drops the lookup list view down under the editor; the object the user clicks in it becomes the value.</summary>
        public override void ShowPopup()
        {
            var args = new System.ComponentModel.CancelEventArgs();
            OnQueryPopUp(args);
            if (args.Cancel || !(CreatePopupForm() is LookupEditPopupForm form) || form.ListView == null) return;
            var listView = form.ListView;
            listView.CreateControls();
            var control = (Control)listView.Control;
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.FormBorderStyle = FormBorderStyle.None;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = PointToScreen(new System.Drawing.Point(0, Height));
            form.Size = new System.Drawing.Size(Math.Max(Width, 300), 250);
            listView.SelectionChanged += (s, e) =>
            {
                if (listView.CurrentObject != null) { EditValue = listView.CurrentObject; form.Close(); }
            };
            form.FormClosed += (s, e) => listView.Dispose();
            form.Show(FindForm());
        }

        /// <summary>The data source's objects; without one, the helper's objects when the user drops the list down.</summary>
        internal override IEnumerable<object> ListValues(bool opening) =>
            Properties.DataSource == null && opening && Properties.Helper is LookupEditorHelper helper ? helper.GetObjects().Cast<object>() : base.ListValues(opening);

        /// <summary>An object's text: its type's default member (as XAF shows a referenced object).</summary>
        internal override string ListText(object value) =>
            XafTypesInfo.Instance.FindTypeInfo(value.GetType())?.DefaultMember?.GetValue(value)?.ToString() ?? base.ListText(value);
    }

    /// <summary>What the lookup editor lists: the lookup list view of the reference's type over the editor's object space.</summary>
    public class LookupEditorHelper
    {
        readonly XafApplication application;
        readonly IObjectSpace objectSpace;
        readonly Type lookupObjectType;
        readonly IModelMemberViewItem model;

        public LookupEditorHelper(XafApplication application, IObjectSpace objectSpace, Type lookupObjectType, IModelMemberViewItem model)
        {
            this.application = application;
            this.objectSpace = objectSpace;
            this.lookupObjectType = lookupObjectType;
            this.model = model;
        }

        /// <summary>The objects of the reference's type in the editor's object space.</summary>
        internal IEnumerable GetObjects() => objectSpace.GetObjects(lookupObjectType, null);

        /// <summary>The list view the model names for the member, else the type's default lookup list view.</summary>
        public ListView CreateListView()
        {
            var listViewId = (model?.View as IModelListView)?.Id ?? application.FindLookupListViewId(lookupObjectType);
            return application.CreateListView(listViewId, application.CreateCollectionSource(objectSpace, lookupObjectType, listViewId), false);
        }
    }

    public class RepositoryItemLookupEdit : RepositoryItemLookUpEditBase
    {
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemLookupEdit();
    }

    /// <summary>The drop-down of the lookup editor, showing a list view of the objects to choose from.</summary>
    public class LookupEditPopupForm : DevExpress.XtraEditors.Popup.PopupBaseForm
    {
        public LookupEditPopupForm(LookupEdit ownerEdit) { OwnerEdit = ownerEdit; }
        public LookupEdit OwnerEdit { get; }
        public ListView ListView { get; set; }
        public System.Drawing.Size CalcFormSize(System.Drawing.Size contentSize) => new System.Drawing.Size(Math.Max(contentSize.Width, OwnerEdit?.Width ?? 0), contentSize.Height + 4);
    }

    /// <summary>Shows a referenced object; its button opens the object.</summary>
    public class ObjectEdit : ButtonEdit
    {
        public new RepositoryItemObjectEdit Properties => (RepositoryItemObjectEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemObjectEdit();
        protected virtual void ShowObject() { }
    }

    public class RepositoryItemObjectEdit : RepositoryItemButtonEdit { }

    public class XafPictureEdit : PictureEdit { }

    public class PopupCriteriaEdit : PopupContainerEdit
    {
        public object GridEditingObject { get; set; }
        public event EventHandler ShowPopupWindow;
        public new RepositoryItemPopupCriteriaEdit Properties => (RepositoryItemPopupCriteriaEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemPopupCriteriaEdit();
    }

    public class RepositoryItemPopupCriteriaEdit : RepositoryItemPopupContainerEdit
    {
        public object Helper { get; private set; }
        public XafApplication Application { get; private set; }
        public void Init(object helper, XafApplication application) { Helper = helper; Application = application; }
    }

    public class RepositoryItemRtfEditEx : RepositoryItemMemoEdit
    {
        public override string EditorTypeName => nameof(MemoEdit);
    }

    /// <summary>A static text item of a detail view shown by a label.</summary>
    public class StaticTextViewItem : StaticText
    {
        public StaticTextViewItem(IModelStaticText model, Type objectType) : base(model, objectType) { }
        public LabelControl Label => Control as LabelControl;
        protected override object CreateControlCore() => new LabelControl { Text = Text };
    }
}
