// Stands in for DevExpress.XtraRichEdit (the rich text editor control), written from this project's callers over the
// WinForms RichTextBox: HTML text is shown as its plain text.
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit
{
    public class RichEditControl : RichTextBox
    {
        string htmlText;
        /// <summary>
        /// The getter gives back the string last set, not the current content as HTML, so text
        /// typed into the box afterwards is not in it, and setting drops the tags, so formatting is
        /// lost; in DevExpress, HtmlText exports the document as it stands.
        /// </summary>
        public string HtmlText { get => htmlText ?? Text; set { htmlText = value; Text = WebUtilityDecode(Regex.Replace(value ?? "", "<br\\s*/?>", "\n", RegexOptions.IgnoreCase)); DocumentLoaded?.Invoke(this, EventArgs.Empty); } }
        static string WebUtilityDecode(string html) => System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        public RichEditViewType ActiveViewType { get; set; }
        public DevExpress.Utils.AppearanceObjectCollection Appearance { get; } = new DevExpress.Utils.AppearanceObjectCollection();
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        public RichEditViews Views { get; } = new RichEditViews();
        public DevExpress.XtraRichEdit.API.Native.Document Document => document ?? (document = new DevExpress.XtraRichEdit.API.Native.Document(this));
        DevExpress.XtraRichEdit.API.Native.Document document;
        public event EventHandler DocumentLoaded;
    }

    public class RichEditControlOptions
    {
        public DocumentCapabilitiesOptions DocumentCapabilities { get; } = new DocumentCapabilitiesOptions();
    }

    public class DocumentCapabilitiesOptions
    {
        public DocumentCapability Bookmarks { get; set; }
        public DocumentCapability Comments { get; set; }
        public DocumentCapability EndNotes { get; set; }
    }

    public class RichEditViews
    {
        public RichEditView SimpleView { get; } = new RichEditView();
    }

    public class RichEditView
    {
        public System.Drawing.Color BackColor { get; set; }
    }

    public enum DocumentCapability { Default, Hidden }
    public enum RichEditViewType { PrintLayout, Simple }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    /// <summary>The document of a rich edit control; character formatting is applied to the whole control.</summary>
    public class Document
    {
        readonly RichEditControl owner;
        internal Document(RichEditControl owner) { this.owner = owner; }
        public DocumentRange Range { get; } = new DocumentRange();
        public CharacterProperties BeginUpdateCharacters(DocumentRange range) => new CharacterProperties();

        public void EndUpdateCharacters(CharacterProperties properties)
        {
            if (properties.FontName != null || properties.FontSize.HasValue)
                owner.Font = new System.Drawing.Font(properties.FontName ?? owner.Font.Name, properties.FontSize ?? owner.Font.Size);
        }
    }

    public class DocumentRange { }

    public class CharacterProperties
    {
        public string FontName { get; set; }
        public float? FontSize { get; set; }
    }
}
