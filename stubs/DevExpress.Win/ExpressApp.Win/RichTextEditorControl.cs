// Stands in for the XAF WinForms rich text editor control (RichTextEditorControl), written from this project's callers:
// 027's rich edit property editor binds its RtfText, follows RtfTextChanged and makes it read-only when editing is off.
using System;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;

namespace DevExpress.ExpressApp.Win.Editors
{
    public class RichTextEditorControl : UserControl
    {
        private readonly RichEditControl editor = new RichEditControl { Dock = DockStyle.Fill };

        public RichTextEditorControl()
        {
            Controls.Add(editor);
            editor.TextChanged += (sender, e) => RtfTextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The document as RTF.</summary>
        public string RtfText
        {
            get => editor.Rtf;
            set
            {
                if (string.IsNullOrEmpty(value))
                    editor.Clear();
                else
                    editor.Rtf = value;
            }
        }

        public event EventHandler RtfTextChanged;

        public void UpdateReadOnly(bool allowEdit) => editor.ReadOnly = !allowEdit;
    }
}
