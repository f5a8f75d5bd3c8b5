// Stands in for DevExpress.XtraEditors.Controls (editor buttons, list items, event arguments and option enums of the
// editors), written from this project's callers.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, SuperToolTip superTip = null) : this(kind) { Caption = caption; SuperTip = superTip; }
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

    public enum ButtonPredefines { Ellipsis, Close, Plus, Delete, Glyph, Combo }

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

    public class BeforeShowMenuEventArgs : EventArgs
    {
        public BeforeShowMenuEventArgs(DevExpress.Utils.Menu.DXPopupMenu menu) { Menu = menu; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
    }

    public class ImageComboBoxItem : ComboBoxItem
    {
        public ImageComboBoxItem() : base(null) { }
        public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
        public ImageComboBoxItem(string description, object value, int imageIndex) : base(value) { Description = description; ImageIndex = imageIndex; }
        public string Description { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    public class ImageComboBoxItemCollection : Collection<ImageComboBoxItem>
    {
        public ImageComboBoxItem GetItem(object value) => this.FirstOrDefault(i => Equals(i.Value, value));
        /// <summary>Adds an item with the text, value and image index.</summary>
        public ImageComboBoxItem Add(string description, object value, int imageIndex)
        {
            var item = new ImageComboBoxItem(description, value, imageIndex);
            Add(item);
            return item;
        }
        public void AddRange(ImageComboBoxItem[] items) { foreach (var i in items) Add(i); }
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }
        public System.Windows.Forms.CheckState CheckState { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class CheckedListBoxItemCollection : Collection<CheckedListBoxItem>
    {
        /// <summary>Adds an item with the value, text, check state and whether the user may change it.</summary>
        public CheckedListBoxItem Add(object value, string description, System.Windows.Forms.CheckState checkState, bool enabled)
        {
            var item = new CheckedListBoxItem(value, description) { CheckState = checkState, Enabled = enabled };
            Add(item);
            return item;
        }
    }

    public class ComboBoxItem
    {
        public ComboBoxItem(object value) { Value = value; }
        public object Value { get; set; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    /// <summary>The editors' built-in texts, by id.</summary>
    public class Localizer
    {
        public static Localizer Active { get; set; } = new Localizer();
        public virtual string GetLocalizedString(StringId id) => id switch
        {
            StringId.PictureEditOpenFileFilter => "Image files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.svg|All files|*.*",
            StringId.PictureEditSaveFileFilter => "PNG|*.png|SVG|*.svg|All files|*.*",
            StringId.PictureEditOpenFileError => "The file is not an image.",
            StringId.PictureEditOpenFileErrorCaption => "Open error",
            _ => id.ToString()
        };
    }

    public enum StringId { PictureEditOpenFileFilter, PictureEditSaveFileFilter, PictureEditOpenFileError, PictureEditOpenFileErrorCaption }

    public enum BorderStyles { Default, NoBorder }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PaintStyles { Default, Light }
    public enum CameraMenuItemVisibility { Auto }
    public enum ProgressViewStyle { Solid }
    public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze }
    public enum CheckBoxStyle { Default, Standard }
    public enum PictureStoreMode { Default, ByteArray }
    public enum EditValueChangedFiringMode { Default }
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

        public string ImageLocation { get; set; }
        public void Copy()
        {
            var value = (owner as BaseEdit)?.EditValue;
            if (value is Image image) System.Windows.Forms.Clipboard.SetImage(image);
            else if (value is DevExpress.Utils.Svg.SvgImage svg)
            {
                using (var stream = new System.IO.MemoryStream()) { svg.Save(stream); System.Windows.Forms.Clipboard.SetText(System.Text.Encoding.UTF8.GetString(stream.ToArray())); }
            }
        }
        public void Paste()
        {
            if (ClipboardSvgImage is DevExpress.Utils.Svg.SvgImage svg) PasteSvgImage(svg);
            else if (ClipboardImage is Image image) PasteImage(image);
        }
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
