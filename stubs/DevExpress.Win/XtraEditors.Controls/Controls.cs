// Stands in for DevExpress.XtraEditors.Controls (editor buttons, list items, event arguments and option enums of the
// editors), written from this project's callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, SuperToolTip superTip) : this(kind) { Caption = caption; SuperTip = superTip; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = -1;
        public DevExpress.XtraEditors.ImageLocation ImageLocation { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public EditorButtonImageOptions ImageOptions { get; } = new EditorButtonImageOptions();
    }

    public class EditorButtonImageOptions : ImageOptions { }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
    }

    public enum ButtonPredefines { Ellipsis, Close, OK, Plus, Delete, Search, Clear, Glyph, Combo, DropDown }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    public class BeforeShowMenuEventArgs : EventArgs { }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    public class ImageComboBoxItemCollection : Collection<ImageComboBoxItem>
    {
        public void AddRange(ImageComboBoxItem[] items) { foreach (var i in items) Add(i); }
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
        public System.Windows.Forms.CheckState CheckState { get; set; }
    }

    public class CheckedListBoxItemCollection : Collection<CheckedListBoxItem> { }

    public enum BorderStyles { Default, NoBorder, Simple }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PaintStyles { Default, Light }
    public enum CameraMenuItemVisibility { Auto, Always, Never }
    public enum ProgressViewStyle { Solid, Broken }
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }
    public enum CheckBoxStyle { Default, Standard }
    public enum EditValueChangedFiringMode { Default, Buffered }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>What the picture editor's context menu works on.</summary>
    public interface IPictureMenu { }

    public class PictureMenu : DevExpress.Utils.Menu.DXPopupMenu
    {
        public PictureMenu(System.Windows.Forms.Control owner, DevExpress.Utils.DPI.ScaleHelper scaleHelper) : base(owner, scaleHelper) { }
    }

    /// <summary>The clipboard commands of the picture editor: paste puts the image into the editor.</summary>
    public class PictureEditCommandProvider
    {
        readonly IPictureMenu owner;
        public PictureEditCommandProvider(IPictureMenu owner) { this.owner = owner; }

        protected virtual void PasteImage(Image im) => SetValue(im);
        protected virtual void PasteImage(Image im, string openFile) => SetValue(im);
        protected virtual void PasteSvgImage(DevExpress.Utils.Svg.SvgImage image) => SetValue(image);
        protected virtual void PasteSvgImage(DevExpress.Utils.Svg.SvgImage image, string openFile) => SetValue(image);

        void SetValue(object value) { if (owner is BaseEdit edit) edit.EditValue = value; }

        protected Image ClipboardImage => System.Windows.Forms.Clipboard.ContainsImage() ? System.Windows.Forms.Clipboard.GetImage() : null;

        protected DevExpress.Utils.Svg.SvgImage ClipboardSvgImage
        {
            get
            {
                var text = System.Windows.Forms.Clipboard.ContainsText() ? System.Windows.Forms.Clipboard.GetText() : null;
                if (string.IsNullOrEmpty(text) || text.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) < 0) return null;
                using (var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(text))) return DevExpress.Utils.Svg.SvgImage.FromStream(stream);
            }
        }
    }
}
