// Stands in for the message box, dialog and input box helpers and the global settings of DevExpress.XtraEditors,
// written from this project's callers: they hand on to the WinForms MessageBox and Form.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        /// <summary>
        /// The look-and-feel argument is ignored in this stub and the plain WinForms message box is
        /// shown, unlike DevExpress, which paints the message box with the skin of the given
        /// look-and-feel.
        /// </summary>
        public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
    }

    public class XtraDialogArgs
    {
        public XtraDialogArgs(IWin32Window owner, Control content, string caption, DialogResult[] buttons, int defaultButtonIndex)
        {
            Owner = owner; Content = content; Caption = caption; Buttons = buttons; DefaultButtonIndex = defaultButtonIndex;
        }
        public IWin32Window Owner { get; }
        public Control Content { get; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; }
        public int DefaultButtonIndex { get; set; }
        /// <summary>Raised with the dialog's form before it shows.</summary>
        public event EventHandler<XtraMessageShowingArgs> Showing;
        internal void OnShowing(XtraForm form) => Showing?.Invoke(this, new XtraMessageShowingArgs(form));
    }

    public class XtraMessageShowingArgs : System.EventArgs
    {
        public XtraMessageShowingArgs(XtraForm messageBoxForm) { MessageBoxForm = messageBoxForm; }
        /// <summary>The form about to show; its size limits, say, can still be changed.</summary>
        public XtraForm MessageBoxForm { get; }
    }

    /// <summary>Shows a control in a modal dialog with the asked buttons.</summary>
    public static class XtraDialog
    {
        public static DialogResult Show(XtraDialogArgs args) => ShowCore(args, args.Owner, args.Content, args.Caption, args.Buttons ?? new[] { DialogResult.OK, DialogResult.Cancel });
        public static DialogResult Show(Control content, string caption) => ShowCore(null, null, content, caption, new[] { DialogResult.OK, DialogResult.Cancel });

        /// <summary>
        /// DefaultButtonIndex is never read in this stub: OK becomes the accept button and Cancel
        /// the cancel button whatever index is given. DevExpress makes the button at
        /// DefaultButtonIndex the default one.
        /// </summary>
        static DialogResult ShowCore(XtraDialogArgs args, IWin32Window owner, Control content, string caption, DialogResult[] buttons)
        {
            using (var form = new XtraForm { Text = caption, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.Sizable })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                foreach (var result in buttons)
                {
                    // The caption is the enum name, such as "OK" or "Cancel", and is not localized
                    // in this stub. DevExpress takes button captions from its localizer.
                    var button = new Button { Text = result.ToString(), DialogResult = result };
                    panel.Controls.Add(button);
                    if (result == DialogResult.OK) form.AcceptButton = button;
                    if (result == DialogResult.Cancel) form.CancelButton = button;
                }
                content.Dock = DockStyle.Fill;
                form.Controls.Add(content);
                form.Controls.Add(panel);
                form.ClientSize = new Size(System.Math.Max(300, content.Width), content.Height + 40);
                args?.OnShowing(form);
                var result2 = owner != null ? form.ShowDialog(owner) : form.ShowDialog();
                form.Controls.Remove(content);
                return result2;
            }
        }
    }

    public class XtraInputBoxArgs
    {
        public XtraInputBoxArgs() { }
        /// <summary>
        /// The look-and-feel, allowHtmlText and beepSound arguments are dropped in this stub,
        /// unlike DevExpress, which keeps them on the args object and uses them when the box is
        /// shown.
        /// </summary>
        public XtraInputBoxArgs(UserLookAndFeel lookAndFeel, IWin32Window owner, string prompt, string caption, object defaultResponse,
            DialogResult[] buttons, int defaultButtonIndex, DefaultBoolean allowHtmlText, MessageBeepSound beepSound)
        {
            Owner = owner; Prompt = prompt; Caption = caption; DefaultResponse = defaultResponse; Buttons = buttons; DefaultButtonIndex = defaultButtonIndex;
        }
        /// <summary>The dialog's buttons; none given means OK and Cancel.</summary>
        public DialogResult[] Buttons { get; set; }
        public IWin32Window Owner { get; set; }
        public string Prompt { get; set; }
        public string Caption { get; set; }
        public object DefaultResponse { get; set; }
        public BaseEdit Editor { get; set; }
        public int DefaultButtonIndex { get; set; }
    }

    public enum MessageBeepSound { Default }

    /// <summary>Asks the user for one value in a modal dialog; returns null when cancelled.</summary>
    public static class XtraInputBox
    {
        public static string Show(string prompt, string title, string defaultResponse) =>
            Show(new XtraInputBoxArgs { Prompt = prompt, Caption = title, DefaultResponse = defaultResponse }) as string;

        /// <summary>As above, with the buttons of <paramref name="buttons"/>; OK or Yes accepts the answer.</summary>
        public static string Show(string prompt, string title, string defaultResponse, MessageBoxButtons buttons) =>
            Show(new XtraInputBoxArgs { Prompt = prompt, Caption = title, DefaultResponse = defaultResponse, Buttons = buttons switch
            {
                MessageBoxButtons.OK => new[] { DialogResult.OK },
                MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
                MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                _ => new[] { DialogResult.OK, DialogResult.Cancel }
            } }) as string;

        public static object Show(XtraInputBoxArgs args)
        {
            var editor = args.Editor ?? new TextEdit();
            editor.EditValue = args.DefaultResponse;
            var panel = new Panel { Height = 60 };
            panel.Controls.Add(new Label { Text = args.Prompt, Dock = DockStyle.Top });
            editor.Dock = DockStyle.Top;
            panel.Controls.Add(editor);
            editor.BringToFront();
            var result = XtraDialog.Show(new XtraDialogArgs(args.Owner, panel, args.Caption, args.Buttons, args.DefaultButtonIndex));
            return result == DialogResult.OK || result == DialogResult.Yes ? (editor is SpinEdit spin ? spin.Value : editor.EditValue) : null;
        }
    }

    public class XtraOpenFileDialog : System.ComponentModel.Component
    {
        readonly OpenFileDialog dialog = new OpenFileDialog();
        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string[] FileNames => dialog.FileNames;
        public string Title { get => dialog.Title; set => dialog.Title = value; }
        public string InitialDirectory { get => dialog.InitialDirectory; set => dialog.InitialDirectory = value; }
        public bool Multiselect { get => dialog.Multiselect; set => dialog.Multiselect = value; }
        public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
        public bool RestoreDirectory { get => dialog.RestoreDirectory; set => dialog.RestoreDirectory = value; }
        public DialogResult ShowDialog() => dialog.ShowDialog();
        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    public class XtraSaveFileDialog : System.ComponentModel.Component
    {
        readonly SaveFileDialog dialog = new SaveFileDialog();
        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string Title { get => dialog.Title; set => dialog.Title = value; }
        public string DefaultExt { get => dialog.DefaultExt; set => dialog.DefaultExt = value; }
        public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
        public DialogResult ShowDialog() => dialog.ShowDialog();
        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }


    public static class WindowsFormsSettings
    {
        public static DefaultBoolean UseDXDialogs { get; set; }
        public static DefaultBoolean AllowDefaultSvgImages { get; set; }
        public static DefaultBoolean AutoCorrectForeColor { get; set; }
        public static DefaultBoolean AllowPixelScrolling { get; set; }
        public static ScrollUIMode ScrollUIMode { get; set; }
        public static Font DefaultFont { get; set; } = SystemFonts.DefaultFont;
        public static Font DefaultPrintFont { get; set; } = SystemFonts.DefaultFont;
        public static Font DefaultMenuFont { get; set; } = SystemFonts.MenuFont;
        public static DevExpress.XtraBars.Ribbon.DefaultRibbonControlStyle DefaultRibbonStyle { get; set; }
        public static DevExpress.XtraBars.Ribbon.RibbonItemPanelStyle RibbonItemPanelStyle { get; set; }
        public static SettingsCompatibilityMode DefaultSettingsCompatibilityMode { get; set; }
        /// <summary>
        /// This method does nothing in this stub, unlike DevExpress, which makes the process
        /// DPI-aware before any form is created.
        /// </summary>
        public static void SetDPIAware() { }
        /// <summary>
        /// This method does nothing in this stub, unlike DevExpress, which turns on per-monitor DPI
        /// awareness for the process.
        /// </summary>
        public static void SetPerMonitorDpiAware() { }
    }

    [System.Flags]
    public enum ShowNullValuePromptOptions { Default = 0, EmptyValue = 1, EditValueChanged = 8, FocusOut = 16 }
    public enum ScrollUIMode { Default, Desktop }
    public enum SettingsCompatibilityMode { Latest }
    public enum FormShowMode { Default, AfterInitialization }
    public enum DropDownArrowStyle { Default, Hide, SplitButton }
    public enum LabelAutoSizeMode { Default, Vertical }
    public enum ImageLocation { Default, BeforeText, MiddleCenter }
    public enum ImageAlignToText { None, RightCenter }
}
