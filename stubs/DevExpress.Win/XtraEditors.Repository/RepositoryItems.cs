// Stands in for DevExpress.XtraEditors.Repository (the settings objects behind each editor, also used as in-place
// editors of grid cells), written from this project's callers: plain components holding what they set and raising
// the editor events they pass on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly;
        int updateLevel;

        public BaseEdit OwnerEdit { get; internal set; }
        public virtual object Clone() { var c = (RepositoryItem)MemberwiseClone(); c.OwnerEdit = null; return c; }
        public string Name { get; set; }
        /// <summary>
        /// Unlike DevExpress, where a clone is a new item with its settings assigned, this copy
        /// shares the same Appearance, DisplayFormat, EditFormat, collection and event-handler
        /// instances as the original.
        /// </summary>
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnPropertiesChanged(); } }
        public bool AllowFocused { get; set; } = true;
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public string NullText { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public virtual string EditorTypeName => GetType().Name.Replace("RepositoryItem", "");
        // the view info kind registered under this item's editor name (EditorRegistrationInfo), else the plain one
        public virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo() =>
            DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Contains(EditorTypeName) && DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName].ViewInfoType is Type type
                && typeof(DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(RepositoryItem) }) != null
                ? (DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo)Activator.CreateInstance(type, this) : new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(this);

        public void BeginUpdate() => updateLevel++;
        public void EndUpdate() { if (--updateLevel == 0) OnPropertiesChanged(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();

        protected virtual void OnPropertiesChanged() { if (updateLevel == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>Creates the editor registered under EditorTypeName (or the stand-in's editor class of that name),
        /// with a copy of these settings.</summary>
        public virtual BaseEdit CreateEditor()
        {
            var edit = (BaseEdit)Activator.CreateInstance(EditorType(EditorTypeName));
            edit.Properties.Assign(this);
            edit.UpdateInner();
            return edit;
        }

        static Type EditorType(string name)
        {
            var editors = DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors;
            if (name != null && editors.Contains(name)) return editors[name].EditorType;
            return typeof(BaseEdit).Assembly.GetTypes().FirstOrDefault(t => typeof(BaseEdit).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Name == name || t.Name == name + "Edit") && t.GetConstructor(Type.EmptyTypes) != null) ?? typeof(TextEdit);
        }

        public virtual void Assign(RepositoryItem item)
        {
            readOnly = item.readOnly; NullText = item.NullText;
            // Only ReadOnly, NullText and the display format's string and type are copied. The
            // DevExpress Assign also copies the item's other settings, such as appearances, edit
            // format and event handlers.
            DisplayFormat.FormatString = item.DisplayFormat.FormatString; DisplayFormat.FormatType = item.DisplayFormat.FormatType;
        }

        /// <summary>The text shown for a value: the display format applied, then the CustomDisplayText handlers.</summary>
        public virtual string GetDisplayText(object editValue)
        {
            var text = DisplayFormat.GetDisplayText(editValue);
            var args = new CustomDisplayTextEventArgs(editValue, text);
            // NullText is not used here: a null value gets whatever the display format gives.
            // DevExpress shows NullText for a null value.
            CustomDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }

        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
        internal void RaiseEditValueChanging(object sender, ChangingEventArgs e) => EditValueChanging?.Invoke(sender, e);
        internal void RaiseParseEditValue(object sender, ConvertEditValueEventArgs e) => ParseEditValue?.Invoke(sender, e);

        public event EventHandler PropertiesChanged;
        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event ConvertEditValueEventHandler ParseEditValue;
        public event ConvertEditValueEventHandler FormatEditValue;
        public DefaultBoolean AllowHtmlDraw { get; set; }
        /// <summary>
        /// These events, FormatEditValue and the ones below, are never raised in this stub.
        /// DevExpress raises them while formatting, validating, entering, leaving or clicking the
        /// editor.
        /// </summary>
        public event CancelEventHandler Validating;
        public event EventHandler Enter;
        public event EventHandler Leave;
        public event MouseEventHandler MouseUp;
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public int MaxLength { get; set; }
        public bool AllowMouseWheel { get; set; } = true;
        public string NullValuePrompt { get; set; }
        public Color NullValuePromptForeColor { get; set; }
        public DevExpress.XtraEditors.ShowNullValuePromptOptions ShowNullValuePrompt { get; set; }
        public bool ShowNullValuePromptWhenFocused { get; set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettings MaskSettings { get; } = new MaskSettings();
        /// <summary>
        /// Mask and MaskSettings are held but never applied to typed text. DevExpress restricts
        /// input to the mask.
        /// </summary>
        public ImageOptions ContextImageOptions { get; } = new ImageOptions();
        public BorderStyles BorderStyle { get; set; }
        public Padding Padding { get; set; }
        public event EventHandler<DevExpress.XtraEditors.Controls.BeforeShowMenuEventArgs> BeforeShowMenu;
        public event EventHandler<DevExpress.XtraEditors.TextEditCustomHighlightTextEventArgs> CustomHighlightText;
        public Padding TextPadding { get; set; }

        /// <summary>The character shown for each typed one (a password); '\0' shows the text.</summary>
        internal char PasswordChar { get; set; }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemTextEdit text) { MaxLength = text.MaxLength; PasswordChar = text.PasswordChar; }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public int ActionButtonIndex { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit { }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public bool AcceptsTab { get; set; }
        public ScrollBars ScrollBars { get; set; }
        public DefaultBoolean UseAdvancedMode { get; set; }
        public bool WordWrap { get; set; } = true;
    }

    public class RepositoryItemColorEdit : RepositoryItemPopupBase
    {
        public System.Drawing.Color AutomaticColor { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public decimal Increment { get; set; } = 1m;
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
    }

    /// <summary>The settings of a time-of-day editor.</summary>
    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public CalendarView CalendarView { get; set; }
        public bool ShowToday { get; set; } = true;
        public DefaultBoolean VistaDisplayMode { get; set; }
        public DefaultBoolean VistaEditTime { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public int DropDownRows { get; set; } = 7;
        public object Client { get; set; }
        public bool ShowClearButton { get; set; } = true;
        public bool ShowSearchButton { get; set; } = true;

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemComboBox combo && !(this is RepositoryItemImageComboBox)) { var items = combo.Items.ToArray(); Items.Clear(); Items.AddRange(items); }
        }
    }

    /// <summary>The search box's button that empties it.</summary>
    public class ClearButton : EditorButton { public ClearButton() : base(ButtonPredefines.Delete) { } }

    /// <summary>The search box's button that starts the search.</summary>
    public class SearchButton : EditorButton { public SearchButton() : base(ButtonPredefines.Glyph) { } }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        readonly ImageComboBoxItemCollection imageItems = new ImageComboBoxItemCollection();
        public new virtual ImageComboBoxItemCollection Items => imageItems;
        public object SmallImages { get; set; }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemImageComboBox combo) { var items = combo.Items.ToArray(); Items.Clear(); Items.AddRange(items); }
        }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase { }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupContainerEdit
    {
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
    }

    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        public object Helper { get; set; }
        object dataSource;
        public object DataSource { get => dataSource; set { dataSource = value; OnDataSourceChanged(); } }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        protected virtual void OnDataSourceChanged() { }
        protected virtual void RaiseBeforePopup(EventArgs e) { }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemLookUpEditBase lookup) { DataSource = lookup.DataSource; DisplayMember = lookup.DisplayMember; ValueMember = lookup.ValueMember; }
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase { }

    public class RepositoryItemGridLookUpEditBase : RepositoryItemLookUpEditBase
    {
        public DevExpress.XtraGrid.Views.Grid.GridView PopupView { get; set; } = new DevExpress.XtraGrid.Views.Grid.GridView();
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemGridLookUpEditBase
    {
        public ShowDropDown ShowDropDown { get; set; }
        public bool ImmediatePopup { get; set; }
        public bool ShowClearButton { get; set; } = true;
    }

    public enum ShowDropDown { Never, SingleClick }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public bool SingleClick { get; set; }
        public event OpenLinkEventHandler OpenLink;
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; }
        public bool AllowGrayed { get; set; }
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();

        /// <summary>A check editor's view info, unless another kind is registered for it.</summary>
        public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
        {
            var info = base.CreateViewInfo();
            return info.GetType() == typeof(DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo) ? new DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo(this) : info;
        }
    }

    public class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
    }

    public enum CalendarView { Default, Vista }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public ContentAlignment PictureAlignment { get; set; }
        public PictureSizeMode SizeMode { get; set; }
        public Size SvgImageSize { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public ContextMenuStrip ContextMenuStrip { get; set; }
        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
        public bool ShowMenu { get; set; } = true;
        public string OpenFileDialogFilter { get; set; }
        public PictureStoreMode PictureStoreMode { get; set; }
        public string SaveFileDialogFilter { get; set; }
        public int SaveFileDialogFilterIndex { get; set; }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public override string EditorTypeName => nameof(ProgressBarControl);
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public bool PercentView { get; set; }
        public bool ShowTitle { get; set; }
        public ProgressViewStyle ProgressViewStyle { get; set; }
    }

    public class RepositoryItemTokenEdit : RepositoryItem
    {
        public TokenEditMode EditMode { get; set; }
        public TokenEditValueType EditValueType { get; set; }
        public TokenEditTokenCollection Tokens { get; } = new TokenEditTokenCollection();
        public List<string> Separators { get; } = new List<string>();
        public bool Editable { get; set; } = true;
        public int MaxTokenCount { get; set; }
        public DefaultBoolean ShowDropDownOnClick { get; set; }
        public DefaultBoolean ClearCheckStatesOnLostFocus { get; set; }
        public bool ShowRemoveTokenButtons { get; set; } = true;
        public event EventHandler<TokenEditValidateTokenEventArgs> ValidateToken;
    }

    public class ComboBoxItemCollection : Collection<object>
    {
        public void AddRange(object[] items) { foreach (var item in items) Add(item); }
    }
}
