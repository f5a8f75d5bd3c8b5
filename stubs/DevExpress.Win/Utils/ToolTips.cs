// Stands in for the tool-tip and appearance types of DevExpress.Utils (the WinForms part), written from this project's
// callers: plain holders of what they set; tool tips are shown by no engine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace DevExpress.Utils
{
    /// <summary>A tool tip of a title, contents and footer items.</summary>
    public class SuperToolTip
    {
        public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
        public DefaultBoolean AllowHtmlText { get; set; }
        public int MaxWidth { get; set; }

        /// <summary>Replaces the items by the title, contents and footer of <paramref name="args"/>.</summary>
        public void Setup(SuperToolTipSetupArgs args)
        {
            Items.Clear();
            AllowHtmlText = args.AllowHtmlText;
            if (!string.IsNullOrEmpty(args.Title.Text)) Items.Add(args.Title);
            Items.Add(args.Contents);
            if (!string.IsNullOrEmpty(args.Footer.Text)) Items.Add(args.Footer);
        }

        public override string ToString() => string.Join(Environment.NewLine, Items.OfType<ToolTipItem>().Select(i => i.Text).Where(t => !string.IsNullOrEmpty(t)));
    }

    public class BaseToolTipItem { }

    public class ToolTipItem : BaseToolTipItem
    {
        public string Text { get; set; }
        public Image Image { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public ToolTipImageAlignment ImageAlign { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem { }

    public class SuperToolTipSetupArgs
    {
        public ToolTipTitleItem Title { get; } = new ToolTipTitleItem();
        public ToolTipItem Contents { get; } = new ToolTipItem();
        public ToolTipTitleItem Footer { get; } = new ToolTipTitleItem();
        public DefaultBoolean AllowHtmlText { get; set; }
        public bool ShowFooterSeparator { get; set; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title, ToolTipIconType iconType) : this(obj, text) { Title = title; IconType = iconType; }
        public string Title { get; set; }
        public object Object { get; set; }
        public string Text { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public bool HideHintOnMouseMove { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipAnchor ToolTipAnchor { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    /// <summary>Shows tool tips for controls: asks GetActiveObjectInfo what to show and shows its text.</summary>
    public class ToolTipController : Component
    {
        public static ToolTipController DefaultController { get; } = new ToolTipController();
        readonly System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

        public bool Active { get => toolTip.Active; set => toolTip.Active = value; }
        /// <summary>
        /// This and CloseOnClick, Rounded, RoundRadius, ShowBeak and ToolTipType are only stored in
        /// this stub, because ShowHint reads none of them. DevExpress uses them to style and close
        /// its hints.
        /// </summary>
        public bool AllowHtmlText { get; set; }
        public int AutoPopDelay { get => toolTip.AutoPopDelay; set => toolTip.AutoPopDelay = value; }
        public int InitialDelay { get => toolTip.InitialDelay; set => toolTip.InitialDelay = value; }
        public int ReshowDelay { get => toolTip.ReshowDelay; set => toolTip.ReshowDelay = value; }
        public DefaultBoolean CloseOnClick { get; set; }
        public bool Rounded { get; set; }
        public int RoundRadius { get; set; }
        public bool ShowBeak { get; set; }
        public ToolTipType ToolTipType { get; set; }

        /// <summary>Shows the hint at a screen point, over the active form.</summary>
        public void ShowHint(ToolTipControllerShowEventArgs args, Point screenPoint)
        {
            // Unlike DevExpress, which draws its own hint window with a title, images and HTML,
            // this stub shows plain text in a WinForms ToolTip on the active form. A super tip's
            // item texts are joined by new lines, and nothing is shown when no form is active or
            // the text is empty.
            BeforeShow?.Invoke(this, args);
            var form = System.Windows.Forms.Form.ActiveForm;
            var text = args.SuperTip?.ToString() ?? args.ToolTip;
            if (form != null && !string.IsNullOrEmpty(text)) toolTip.Show(text, form, form.PointToClient(screenPoint), AutoPopDelay);
        }

        public void HideHint() { var form = System.Windows.Forms.Form.ActiveForm; if (form != null) toolTip.Hide(form); }

        protected override void Dispose(bool disposing) { if (disposing) toolTip.Dispose(); base.Dispose(disposing); }

        /// <summary>
        /// Nothing in this stub raises GetActiveObjectInfo. DevExpress raises it when the mouse
        /// rests over a control the controller serves, so here a hint appears only when ShowHint is
        /// called.
        /// </summary>
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public event ToolTipControllerBeforeShowEventHandler BeforeShow;
        /// <summary>
        /// Never raised in this stub, which renders no HTML and so shows no links.
        /// </summary>
        public event HyperlinkClickEventHandler HyperlinkClick;
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(System.Windows.Forms.Control selectedControl, Point controlMousePosition)
        {
            SelectedControl = selectedControl; ControlMousePosition = controlMousePosition;
        }
        public ToolTipControlInfo Info { get; set; }
        public System.Windows.Forms.Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);
    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public string ToolTip { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
    }

    public class ThumbnailImageEventArgs : EventArgs
    {
        public ThumbnailImageEventArgs(int dataSourceIndex, Size desiredThumbnailSize) { DataSourceIndex = dataSourceIndex; DesiredThumbnailSize = desiredThumbnailSize; }
        public int DataSourceIndex { get; }
        public Size DesiredThumbnailSize { get; }
        public Image ThumbnailImage { get; set; }
    }

    public class DXMouseEventArgs : System.Windows.Forms.MouseEventArgs
    {
        public DXMouseEventArgs(System.Windows.Forms.MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
        public bool Handled { get; set; }

        public static DXMouseEventArgs GetMouseArgs(System.Windows.Forms.MouseEventArgs e) =>
            e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }

    public struct PointFloat
    {
        public PointFloat(float x, float y) { X = x; Y = y; }
        public PointFloat(PointF point) : this(point.X, point.Y) { }
        public float X { get; set; }
        public float Y { get; set; }
        public static implicit operator PointF(PointFloat point) => new PointF(point.X, point.Y);
    }

    /// <summary>Fonts and colours of a visual element; a value set is marked used in <see cref="Options"/>.</summary>
    public class AppearanceObject
    {
        /// <summary>The system's default font, as a DX font.</summary>
        public static DevExpress.Drawing.DXFont DefaultFont => new DevExpress.Drawing.DXFont(SystemFonts.DefaultFont.Name, SystemFonts.DefaultFont.SizeInPoints, (DevExpress.Drawing.DXFontStyle)SystemFonts.DefaultFont.Style, DevExpress.Drawing.DXGraphicsUnit.Point);
        Font font;
        public Font Font { get => font ?? DefaultFont; set { font = value; Options.UseFont = value != null; } }
        public int FontSizeDelta { get; set; }
        public FontStyle FontStyleDelta { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public void Reset() { font = null; FontSizeDelta = 0; FontStyleDelta = FontStyle.Regular; BackColor = ForeColor = BorderColor = Color.Empty; }
    }

    /// <summary>The context buttons of an editor; with no buttons drawn, no mouse event is theirs.</summary>
    public class ContextButtonsHandler
    {
        public bool OnMouseUp(System.Windows.Forms.MouseEventArgs e) => false;
    }

    public class AppearanceObjectCollection
    {
        public AppearanceObject Text { get; } = new AppearanceObject();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }
    }

    public class ImageCollection : Component
    {
        public Size ImageSize { get; set; } = new Size(16, 16);
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();
        public void AddImage(Image image) => Images.Add(image);
    }

    /// <summary>The images of an image collection, by index or by name.</summary>
    public class ImageCollectionImages : System.Collections.ObjectModel.Collection<Image>
    {
        readonly Dictionary<string, Image> byName = new Dictionary<string, Image>();

        /// <summary>Adds the image and returns its index.</summary>
        public new int Add(Image image) { base.Add(image); return Count - 1; }

        /// <summary>Adds the image under a name and returns its index.</summary>
        public int Add(Image image, string name) { byName[name] = image; return Add(image); }

        /// <summary>The image added under the name; null when there is none.</summary>
        public Image this[string name] => name != null && byName.TryGetValue(name, out var image) ? image : null;
    }

    /// <summary>SVG images by name, in the order added.</summary>
    public class SvgImageCollection : Component
    {
        readonly List<KeyValuePair<string, DevExpress.Utils.Svg.SvgImage>> images = new List<KeyValuePair<string, DevExpress.Utils.Svg.SvgImage>>();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public int Count => images.Count;
        public void Add(string name, DevExpress.Utils.Svg.SvgImage image) => images.Add(new KeyValuePair<string, DevExpress.Utils.Svg.SvgImage>(name, image));
        /// <summary>Adds an image without a name.</summary>
        public void Add(DevExpress.Utils.Svg.SvgImage image) => Add(null, image);
        public DevExpress.Utils.Svg.SvgImage this[int index] => images[index].Value;
    }

    public enum EditorShowMode { Default, MouseDown }
    public enum Trimming { Default, EllipsisCharacter }
    public enum GroupStyle { Default, Title, Light }
    public enum ImageContentAnimationType { None, Slide }
    public enum ToolTipIconType { None, Application, Error }
    public enum ToolTipType { Default, SuperTip }
    public enum ToolTipAnchor { Default, Cursor }
    public enum ToolTipImageAlignment { Default, Left, Right }
}

namespace DevExpress.Utils
{
    /// <summary>The image of a button, menu item or form: a bitmap or an SVG image and the size to draw it at.</summary>
    public class ImageOptions
    {
        public bool ShowIcon { get; set; } = true;
        public void Assign(ImageOptions source) { Image = source.Image; SvgImage = source.SvgImage; SvgImageSize = source.SvgImageSize; ShowIcon = source.ShowIcon; }
        public System.Drawing.Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public System.Drawing.Size SvgImageSize { get; set; }
        public bool HasImage => Image != null;
        public bool HasSvgImage => SvgImage != null;
        public System.Drawing.StringAlignment Alignment { get; set; }
    }

    public enum FormatType { None, Custom }

    /// <summary>How a value is shown as text: a .NET format string applied as the format type says.</summary>
    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null) return "";
            if (string.IsNullOrEmpty(FormatString) || FormatType == FormatType.None) return value.ToString();
            try { return string.Format("{0:" + FormatString + "}", value); } catch (FormatException) { return value.ToString(); }
        }
    }
}

namespace DevExpress.Utils.Html
{
    public class DxHtmlElementMouseEventArgs : EventArgs
    {
        public DxHtmlElementMouseEventArgs(System.Windows.Forms.MouseEventArgs mouseArgs, DxHtmlHitInfo hitInfo) { MouseArgs = mouseArgs; HitInfo = hitInfo; }
        public System.Windows.Forms.MouseEventArgs MouseArgs { get; }
        public DxHtmlHitInfo HitInfo { get; }
        public bool CancelBubble { get; set; }
        public bool SuppressOwnerEvent { get; set; }
    }

    public class DxHtmlHitInfo
    {
        public string Href { get; set; }
        public bool InLink => !string.IsNullOrEmpty(Href);
    }
}
