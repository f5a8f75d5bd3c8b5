// Stands in for the DevExpress.XtraEditors controls (editors, buttons, labels, panels, forms) as plain WinForms
// controls, written from this project's callers: the members they use, no skinning or painting. Editors show their
// value and take input with the plain WinForms control of their kind (text box, check box, drop-down list, buttons).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>What gives editors and buttons a common look (a layout control does).</summary>
    public interface IStyleController { }

    public class BaseControl : Control, ISupportInitialize
    {
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public DevExpress.Utils.ToolTipIconType ToolTipIconType { get; set; }
        public DevExpress.Utils.SuperToolTip SuperTip { get; set; }
        public IStyleController StyleController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public bool IsDesignMode => DesignMode;
        public bool IsDisposing => Disposing;
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class BaseStyleControl : BaseControl { }

    /// <summary>An editor: the value lives in <see cref="EditValue"/>; its settings in <see cref="Properties"/>. A plain
    /// WinForms control of the editor's kind, docked inside, shows the value and gives the user's input to EditValue.</summary>
    public class BaseEdit : BaseControl
    {
        object editValue;
        RepositoryItem properties;
        readonly Control inner;
        bool showingValue, takingValue;

        public BaseEdit()
        {
            properties = CreateRepositoryItem(); properties.OwnerEdit = this;
            inner = CreateInnerControl();
            if (inner != null) { inner.Dock = DockStyle.Fill; Controls.Add(inner); }
            properties.PropertiesChanged += (s, e) => UpdateInner();
        }

        protected override System.Drawing.Size DefaultSize => new System.Drawing.Size(150, 24);

        /// <summary>The WinForms control showing the value; none for editors without one.</summary>
        internal virtual Control CreateInnerControl() => null;

        /// <summary>Shows the value and the settings (read-only...) in the inner control.</summary>
        internal virtual void ShowValue(Control inner) { }

        /// <summary>Shows the editor's buttons as they are now (button editors).</summary>
        internal virtual void UpdateButtons() { }

        /// <summary>Shows the value, the settings and the buttons, without taking the shown value back as the user's.</summary>
        internal void UpdateInner()
        {
            if (inner != null && !showingValue)
            {
                showingValue = true;
                try { ShowValue(inner); } finally { showingValue = false; }
            }
            UpdateButtons();
        }

        /// <summary>The user's value from the inner control becomes EditValue (unless EditValueChanging cancels it:
        /// then a list or check box shows the kept value again; a text box does when it is left).</summary>
        internal void TakeValue(object value)
        {
            if (showingValue) return;
            takingValue = true;
            try { EditValue = value; } finally { takingValue = false; }
            if (!Equals(editValue, value) && !(inner is TextBoxBase)) UpdateInner();
        }

        protected override void OnCreateControl() { base.OnCreateControl(); UpdateInner(); }

        // the repository item registered under this editor's name (EditorRegistrationInfo), else the editor's own kind
        RepositoryItem CreateRepositoryItem()
        {
            var name = EditorTypeName;
            var info = name != null && Registrator.EditorRegistrationInfo.Default.Editors.Contains(name) ? Registrator.EditorRegistrationInfo.Default.Editors[name] : null;
            var core = CreateRepositoryItemCore();
            return info?.PropertiesType != null && core.GetType().IsAssignableFrom(info.PropertiesType) && info.PropertiesType.GetConstructor(Type.EmptyTypes) != null
                ? (RepositoryItem)Activator.CreateInstance(info.PropertiesType) : core;
        }

        public virtual string EditorTypeName => GetType().Name;

        protected virtual RepositoryItem CreateRepositoryItemCore() => new RepositoryItem();
        public RepositoryItem Properties => properties;

        public virtual object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                var args = new ChangingEventArgs(editValue, value);
                EditValueChanging?.Invoke(this, args);
                Properties.RaiseEditValueChanging(this, args);
                if (args.Cancel) return;
                editValue = value;
                if (!takingValue) UpdateInner();
                OnEditValueChanged();
                UpdateButtons();
            }
        }

        protected virtual void OnEditValueChanged() { if (lockEditValueChanged > 0) return; EditValueChanged?.Invoke(this, EventArgs.Empty); Properties.RaiseEditValueChanged(this); }

        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;

        public bool ReadOnly { get => Properties.ReadOnly; set => Properties.ReadOnly = value; }
        public BorderStyles BorderStyle { get; set; }
        public object MenuManager { get; set; }
        public void BeginUpdate() => Properties.BeginUpdate();
        public void EndUpdate() => Properties.EndUpdate();
        public event ConvertEditValueEventHandler FormatEditValue { add => Properties.FormatEditValue += value; remove => Properties.FormatEditValue -= value; }
        int lockEditValueChanged;
        protected void LockEditValueChanged() => lockEditValueChanged++;
        protected void UnLockEditValueChanged() => lockEditValueChanged--;
        public string ErrorText { get; set; }
        public DevExpress.Utils.ImageOptions ErrorImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo GetViewInfo() => EditViewInfo;
        DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo;
        protected virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo EditViewInfo => viewInfo ?? (viewInfo = Properties.CreateViewInfo());
        protected DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo => EditViewInfo;
        public event EventHandler PropertiesChanged { add => Properties.PropertiesChanged += value; remove => Properties.PropertiesChanged -= value; }
        public event CustomDisplayTextEventHandler CustomDisplayText { add => Properties.CustomDisplayText += value; remove => Properties.CustomDisplayText -= value; }
    }

    public class TextEdit : BaseEdit
    {
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        /// <summary>
        /// Unlike DevExpress, these are plain numbers: setting them or calling SelectAll never
        /// moves the selection in the shown text box.
        /// </summary>
        public void SelectAll() { SelectionStart = 0; SelectionLength = Text.Length; }
        public event EventHandler<TextEditCustomHighlightTextEventArgs> CustomHighlightText;
        protected virtual object ExtractParsedValue(ConvertEditValueEventArgs e) => e.Value;
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemTextEdit();

        /// <summary>
        /// The value's ToString, not the formatted display text that DevExpress's TextEdit.Text
        /// returns.
        /// </summary>
        public override string Text { get => EditValue?.ToString() ?? ""; set => EditValue = value; }
        protected override void OnEditValueChanged() { base.OnEditValueChanged(); OnTextChanged(EventArgs.Empty); }

        /// <summary>The type a typed text becomes where the editor has no value yet (a string here; numbers, dates...).</summary>
        internal virtual Type ValueType => typeof(string);

        /// <summary>A text box; each typed change that parses becomes EditValue (so a value is kept when a tool strip
        /// button is clicked next, which takes no focus); leaving it shows the value's text again.</summary>
        internal override Control CreateInnerControl()
        {
            var box = new TextBox();
            box.TextChanged += (s, e) => { if (TryParse(box.Text, out var value)) TakeValue(value); };
            box.Leave += (s, e) => UpdateInner();
            return box;
        }

        internal override void ShowValue(Control inner)
        {
            var box = (TextBox)inner;
            box.ReadOnly = Properties.ReadOnly;
            box.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            box.PasswordChar = Properties.PasswordChar;
            // A MaxLength of 0 becomes the text box's 32767 limit here, whereas DevExpress treats
            // 0 as no limit.
            var text = Properties.GetDisplayText(EditValue);
            if (box.Text != text) box.Text = text;
        }

        /// <summary>The value of a typed text: ParseEditValue's, else the text converted to the type of the value
        /// (invalid text gives none: the value is kept).</summary>
        bool TryParse(string text, out object value)
        {
            value = null;
            try
            {
                var args = new ConvertEditValueEventArgs(text);
                Properties.RaiseParseEditValue(this, args);
                if (!args.Handled)
                {
                    var type = EditValue?.GetType() ?? ValueType;
                    args.Value = type == typeof(string) ? text : string.IsNullOrWhiteSpace(text) ? null
                        : TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.CurrentCulture, text);
                }
                value = ExtractParsedValue(args);
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class ButtonEdit : TextEdit
    {
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemButtonEdit();
        public event ButtonPressedEventHandler ButtonClick { add => Properties.ButtonClick += value; remove => Properties.ButtonClick -= value; }
        public event ButtonPressedEventHandler ButtonPressed { add => Properties.ButtonPressed += value; remove => Properties.ButtonPressed -= value; }

        /// <summary>Clicks the editor's button.</summary>
        public void PerformClick(EditorButton button) => Properties.RaiseButtonClick(this, button);

        readonly List<(EditorButton Button, Button Control)> shownButtons = new List<(EditorButton, Button)>();

        /// <summary>A small button right of the value for each visible editor button; a click raises ButtonClick.</summary>
        internal override void UpdateButtons()
        {
            var visible = Properties.Buttons.Where(b => b.Visible).ToList();
            if (!visible.SequenceEqual(shownButtons.Select(b => b.Button)))
            {
                foreach (var shown in shownButtons) { Controls.Remove(shown.Control); shown.Control.Dispose(); }
                shownButtons.Clear();
                foreach (var button in visible)
                {
                    var control = new Button { Dock = DockStyle.Right, TabStop = false, Text = ButtonText(button) };
                    control.Width = button.Width > 0 ? button.Width : Math.Max(24, TextRenderer.MeasureText(control.Text, control.Font).Width + 10);
                    control.Click += (s, e) => PerformClick(button);
                    Controls.Add(control);
                    shownButtons.Add((button, control));
                }
            }
            foreach (var shown in shownButtons) shown.Control.Enabled = shown.Button.Enabled;
        }

        static string ButtonText(EditorButton button) => !string.IsNullOrEmpty(button.Caption) ? button.Caption : button.Kind switch
        {
            ButtonPredefines.Close => "x",
            ButtonPredefines.Delete => "x",
            ButtonPredefines.Plus => "+",
            ButtonPredefines.Combo => "v",
            _ => "..."
        };
    }

    public class PopupBaseEdit : ButtonEdit
    {
        public virtual void ShowPopup()
        {
            var args = new CancelEventArgs();
            OnQueryPopUp(args);
            // No popup window opens here: only QueryPopUp and then, unless cancelled, Popup are
            // raised. DevExpress shows the editor's drop-down.
            if (!args.Cancel) Popup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnQueryPopUp(CancelEventArgs e) => QueryPopUp?.Invoke(this, e);
        public event EventHandler Popup;
        public event CancelEventHandler QueryPopUp;
        public event EventHandler SelectedValueChanged { add => EditValueChanged += value; remove => EditValueChanged -= value; }

        /// <summary>Whether the editor chooses its value from a list (a drop-down list) rather than a text box.</summary>
        internal virtual bool IsList => false;

        /// <summary>Whether the list offers an empty entry even when there is a value.</summary>
        internal virtual bool AllowsNull => false;

        /// <summary>The values the list offers (opening: when the user drops the list down).</summary>
        internal virtual IEnumerable<object> ListValues(bool opening) => Enumerable.Empty<object>();

        /// <summary>The text the list shows for a value.</summary>
        internal virtual string ListText(object value) => Properties.GetDisplayText(value);

        /// <summary>A list entry: a value and its text.</summary>
        sealed class ListEntry
        {
            public object Value;
            public string Text;
            public override string ToString() => Text;
        }

        /// <summary>List editors: a drop-down list of their values; the chosen entry's value becomes EditValue.</summary>
        internal override Control CreateInnerControl()
        {
            if (!IsList) return base.CreateInnerControl();
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            box.SelectedIndexChanged += (s, e) => { if (box.SelectedItem is ListEntry entry) TakeValue(entry.Value); };
            box.DropDown += (s, e) => ShowList(box, true);
            return box;
        }

        internal override void ShowValue(Control inner)
        {
            if (inner is ComboBox box) ShowList(box, false); else base.ShowValue(inner);
        }

        // the entries (an empty one where the value may be null, the value itself even when the list lacks it), the value selected
        void ShowList(ComboBox box, bool opening)
        {
            box.Enabled = !Properties.ReadOnly;
            var values = new List<object>();
            if (AllowsNull || EditValue == null) values.Add(null);
            foreach (var value in ListValues(opening)) if (value != null && !values.Contains(value)) values.Add(value);
            if (EditValue != null && !values.Contains(EditValue)) values.Add(EditValue);
            box.BeginUpdate();
            box.Items.Clear();
            foreach (var value in values) box.Items.Add(new ListEntry { Value = value, Text = value == null ? "" : ListText(value) });
            box.SelectedIndex = values.IndexOf(EditValue);
            box.EndUpdate();
        }
    }

    public class MemoEdit : TextEdit
    {
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemMemoEdit();
        protected override System.Drawing.Size DefaultSize => new System.Drawing.Size(150, 72);

        /// <summary>A multiline text box.</summary>
        internal override Control CreateInnerControl()
        {
            var box = (TextBox)base.CreateInnerControl();
            box.Multiline = true;
            box.AcceptsReturn = true;
            box.ScrollBars = ScrollBars.Vertical;
            return box;
        }
    }

    public class SpinEdit : ButtonEdit
    {
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemSpinEdit();
        public decimal Value { get => Convert.ToDecimal(EditValue ?? 0m); set => EditValue = value; }
        internal override Type ValueType => typeof(decimal);
    }

    public class DateEdit : PopupBaseEdit
    {
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemDateEdit();
        internal override Type ValueType => typeof(DateTime);
    }

    public class ComboBoxEdit : PopupBaseEdit
    {
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemComboBox();
        public object SelectedItem { get => EditValue; set => EditValue = value; }
        internal override bool IsList => true;
        internal override IEnumerable<object> ListValues(bool opening) => Properties.Items;
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemImageComboBox();
        internal override IEnumerable<object> ListValues(bool opening) => Properties.Items.Select(i => i.Value);
        internal override string ListText(object value) => Properties.Items.GetItem(value)?.Description ?? base.ListText(value);
    }

    public class PopupContainerEdit : PopupBaseEdit { }

    public class CheckedComboBoxEdit : PopupContainerEdit
    {
        public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemCheckedComboBoxEdit();
        internal override bool IsList => true;
        internal override IEnumerable<object> ListValues(bool opening) => Properties.Items.Select(i => i.Value);
        /// <summary>
        /// A single choice from a list here. DevExpress's CheckedComboBoxEdit lets several items be
        /// checked and combines their values into the edit value.
        /// </summary>
        internal override string ListText(object value) => Properties.Items.FirstOrDefault(i => Equals(i.Value, value))?.Description ?? base.ListText(value);
    }

    public class LookUpEditBase : PopupBaseEdit
    {
        public DevExpress.XtraEditors.Popup.PopupBaseForm PopupForm { get; protected set; }
        protected virtual DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm() => PopupForm = new DevExpress.XtraEditors.Popup.PopupLookUpEditForm();
        protected virtual System.Drawing.Size CalcPopupFormSize() => PopupForm?.Size ?? new System.Drawing.Size(Width, 200);

        internal override bool IsList => true;
        internal override bool AllowsNull => true;

        /// <summary>The data source's rows (their ValueMember where one is named).</summary>
        internal override IEnumerable<object> ListValues(bool opening) => Rows().Select(ValueOf);

        /// <summary>The DisplayMember of the value's row, else the value's text.</summary>
        internal override string ListText(object value)
        {
            var properties = (RepositoryItemLookUpEditBase)Properties;
            var row = Rows().FirstOrDefault(r => Equals(ValueOf(r), value));
            return row != null && !string.IsNullOrEmpty(properties.DisplayMember)
                ? Convert.ToString(TypeDescriptor.GetProperties(row)[properties.DisplayMember]?.GetValue(row)) : base.ListText(value);
        }

        IEnumerable<object> Rows() => (((RepositoryItemLookUpEditBase)Properties).DataSource as System.Collections.IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        object ValueOf(object row)
        {
            var member = ((RepositoryItemLookUpEditBase)Properties).ValueMember;
            return string.IsNullOrEmpty(member) ? row : TypeDescriptor.GetProperties(row)[member]?.GetValue(row);
        }
    }

    public class LookUpEdit : LookUpEditBase
    {
        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemLookUpEdit();
    }

    public class GridLookUpEditBase : LookUpEditBase { }

    public class SearchLookUpEdit : GridLookUpEditBase
    {
        public new RepositoryItemSearchLookUpEdit Properties => (RepositoryItemSearchLookUpEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemSearchLookUpEdit();
        public void Clear() => EditValue = null;
    }

    public class HyperLinkEdit : ButtonEdit
    {
        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemHyperLinkEdit();
        public event OpenLinkEventHandler OpenLink { add => Properties.OpenLink += value; remove => Properties.OpenLink -= value; }
        protected virtual void CheckMouseCursorShape(System.Drawing.Point pt) { }
    }

    public class CheckEdit : BaseEdit
    {
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemCheckEdit();
        public bool Checked { get => EditValue is bool b && b; set => EditValue = value; }
        public event EventHandler CheckedChanged { add => EditValueChanged += value; remove => EditValueChanged -= value; }

        /// <summary>A check box; ticking it sets EditValue to true or false.</summary>
        internal override Control CreateInnerControl()
        {
            var box = new CheckBox();
            box.CheckedChanged += (s, e) => TakeValue(box.Checked);
            // Two states only: AllowGrayed is ignored. In DevExpress it adds the indeterminate
            // state.
            return box;
        }

        internal override void ShowValue(Control inner)
        {
            var box = (CheckBox)inner;
            box.Enabled = !Properties.ReadOnly;
            box.Text = Properties.Caption ?? "";
            box.Checked = Checked;
        }
    }

    public class PictureEdit : BaseEdit, IPictureMenu
    {
        /// <summary>
        /// No inner control is created, so no picture is drawn and no menu is shown. DevExpress's
        /// PictureEdit displays the image and offers its menu.
        /// </summary>
        protected DevExpress.Utils.ContextButtonsHandler ContextButtonsHandler { get; } = new DevExpress.Utils.ContextButtonsHandler();
        DevExpress.XtraEditors.Controls.PictureEditCommandProvider commandProvider;
        protected DevExpress.XtraEditors.Controls.PictureEditCommandProvider CommandProvider => commandProvider ?? (commandProvider = CreateCommandProvider());
        public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemPictureEdit();
        public System.Drawing.Image Image { get => EditValue as System.Drawing.Image; set => EditValue = value; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get => EditValue as DevExpress.Utils.Svg.SvgImage; set => EditValue = value; }
        public System.Drawing.Size SvgImageSize { get; set; }
        public Form FindTopLevelForm() => FindForm();
        protected virtual void OnDialogClosedCore() { }
        protected virtual DevExpress.XtraEditors.Controls.PictureMenu Menu => null;
        protected virtual DevExpress.XtraEditors.Controls.PictureEditCommandProvider CreateCommandProvider() => new DevExpress.XtraEditors.Controls.PictureEditCommandProvider(this);
        protected virtual void OnEditValueChanging(ChangingEventArgs e) { }
    }

    public class ColorEdit : PopupBaseEdit
    {
        public new RepositoryItemColorEdit Properties => (RepositoryItemColorEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemColorEdit();
        public System.Drawing.Color Color { get => EditValue is System.Drawing.Color c ? c : System.Drawing.Color.Empty; set => EditValue = value; }
    }

    public class ColorPickEdit : ColorEdit { }

    public class ProgressBarControl : BaseEdit
    {
        /// <summary>
        /// Nothing is drawn for the bar's position, unlike DevExpress's ProgressBarControl.
        /// </summary>
        public new RepositoryItemProgressBar Properties => (RepositoryItemProgressBar)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemProgressBar();
    }

    /// <summary>A combo box whose text is typed (a text box here).</summary>
    public class MRUEdit : ComboBoxEdit
    {
        internal override bool IsList => false;
    }

    public class SearchControl : MRUEdit
    {
        public object Client { get => Properties.Client; set => Properties.Client = value; }
        public event EventHandler<QueryIsSearchColumnEventArgs> QueryIsSearchColumn;
    }

    public class BaseButton : BaseStyleControl
    {
        public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
        public PaintStyles PaintStyle { get; set; }
        public bool AllowFocus { get; set; } = true;
        public DevExpress.Utils.DefaultBoolean ShowFocusRectangle { get; set; }
    }

    public class SimpleButtonImageOptions : DevExpress.Utils.ImageOptions
    {
        public ImageLocation Location { get; set; }
        public ImageAlignToText ImageToTextAlignment { get; set; }
        public int ImageToTextIndent { get; set; }
    }

    public class SimpleButton : BaseButton { }

    public class DropDownButton : SimpleButton
    {
        public object DropDownControl { get; set; }
        public DropDownArrowStyle DropDownArrowStyle { get; set; }
    }

    public class CheckButton : SimpleButton
    {
        bool isChecked;
        public bool Checked { get => isChecked; set { if (isChecked == value) return; isChecked = value; CheckedChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler CheckedChanged;
    }

    public class LabelControl : BaseStyleControl
    {
        public bool AllowHtmlString { get; set; }
        public LabelAutoSizeMode AutoSizeMode { get; set; }
        public object HtmlImages { get; set; }
        public LineLocation LineLocation { get; set; }
        public bool LineVisible { get; set; }
        public string PlainText => System.Text.RegularExpressions.Regex.Replace(Text ?? "", "<[^>]*>", "");
        public event EventHandler<DevExpress.Utils.HyperlinkClickEventArgs> HyperlinkClick;
    }

    public enum LineLocation { Default, Bottom }

    public class HyperlinkLabelControl : LabelControl { }

    public class PanelControl : Panel, ISupportInitialize
    {
        public new BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : PanelControl { }

    public class SidePanel : Panel { }

    public class XtraForm : Form
    {
        public bool IsActive => ActiveForm == this;
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public DevExpress.Utils.ImageOptions IconOptions { get; } = new DevExpress.Utils.ImageOptions();
        protected virtual FormShowMode ShowMode => FormShowMode.Default;
    }

    public class XtraUserControl : UserControl
    {
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }

    public class XtraScrollableControl : ScrollableControl { }

    public class FilterControlEventArgs : EventArgs
    {
        public FilterControlEventArgs(FilterControl filterControl) { FilterControl = filterControl; }
        public FilterControl FilterControl { get; }
        public FilterControl FilterEditor => FilterControl;
    }

    public delegate void FilterControlEventHandler(object sender, FilterControlEventArgs e);

    public class FilterControl : Control
    {
        public event EventHandler<DevExpress.XtraEditors.Filtering.CustomValueEditorArgs> CustomValueEditor;
        public event EventHandler<DevExpress.XtraEditors.Filtering.PopupMenuShowingEventArgs> PopupMenuShowing;
    }

    /// <summary>The criteria editor: a visual tree or the criteria as text.</summary>
    public class FilterEditorControl : FilterControl
    {
        public FilterEditorViewMode ViewMode { get; set; }
    }

    public enum FilterEditorViewMode { Visual, Text }

    public class HtmlContentControl : Control
    {
        public event EventHandler<DevExpress.Utils.Html.DxHtmlElementMouseEventArgs> ElementMouseDown;
    }

    public class XtraTabbedMdiManager : Component { }
}

namespace DevExpress.XtraEditors
{
    /// <summary>One element (text or image) of a tile, placed in a cell of the tile's table.</summary>
    public class TileItemElement
    {
        public string Text { get; set; }
        public bool TextVisible { get; set; } = true;
        public bool ImageVisible { get; set; } = true;
        public DevExpress.Utils.DefaultBoolean AnimateTransition { get; set; }
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MaxLineCount { get; set; }
        public TileItemContentAlignment TextAlignment { get; set; }
        public TileItemContentAlignment ImageAlignment { get; set; }
        public TileItemElementImageBorderMode ImageBorder { get; set; }
        public TileControlImageToTextAlignment ImageToTextAlignment { get; set; }
        public DevExpress.Utils.ImageOptions ImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public TileItemAppearances Appearance { get; } = new TileItemAppearances();

        protected virtual TileItemElement CreateTileItemElement() => new TileItemElement();

        public virtual void Assign(TileItemElement src) => AssignWithoutDefault(src, true, true);

        public virtual void AssignWithoutDefault(TileItemElement src, bool assignText, bool assignImage)
        {
            if (assignText) { Text = src.Text; TextVisible = src.TextVisible; TextAlignment = src.TextAlignment; MaxLineCount = src.MaxLineCount; }
            if (assignImage) { ImageVisible = src.ImageVisible; ImageAlignment = src.ImageAlignment; ImageBorder = src.ImageBorder; ImageToTextAlignment = src.ImageToTextAlignment; ImageOptions.Assign(src.ImageOptions); }
            ColumnIndex = src.ColumnIndex; RowIndex = src.RowIndex; Width = src.Width; Height = src.Height; AnimateTransition = src.AnimateTransition;
        }

        /// <summary>A copy of this element, of the same class.</summary>
        public TileItemElement Clone() { var copy = CreateTileItemElement(); copy.Assign(this); return copy; }
    }

    public class TileItemAppearances
    {
        public DevExpress.Utils.AppearanceObject Normal { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class TileItemElementCollection : System.Collections.ObjectModel.Collection<TileItemElement>
    {
        public TileItemElementCollection() { }
        public TileItemElementCollection(object owner) { Owner = owner; }
        public object Owner { get; }
    }

    public enum TileItemElementImageBorderMode { None, Stretch }
    public enum TileControlImageToTextAlignment { None, Left }
    public enum TileItemContentAlignment { Default, MiddleLeft }
}
