// Stands in for DevExpress.ExpressApp.Win.Templates.LogonPopupForm, written from this project's callers: the popup
// window template the logon view is shown in (027's logon controller sets its caption, HTML caption and font size;
// WinApplication.Start shows it with Log On and Cancel and puts a failed logon's message in it).
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win.Templates
{
    public class LogonPopupForm : PopupForm
    {
        string htmlText;
        readonly Label errorLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 36, ForeColor = System.Drawing.Color.Firebrick, Visible = false };
        readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft, Height = 40 };

        public LogonPopupForm()
        {
            LogonButton = new Button { Text = "Log On", AutoSize = true };
            CancelLogonButton = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(CancelLogonButton);
            buttons.Controls.Add(LogonButton);
            Controls.Add(errorLabel);
            Controls.Add(buttons);
            AcceptButton = LogonButton;
            CancelButton = CancelLogonButton;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(400, 200);
        }

        /// <summary>Runs the logon; the application handles its Click.</summary>
        public Button LogonButton { get; }

        /// <summary>Closes the form without logging on.</summary>
        public Button CancelLogonButton { get; }

        /// <summary>The message of the failed logon shown above the logon parameters; null or empty hides it.</summary>
        public string ErrorMessage
        {
            get => errorLabel.Text;
            set { errorLabel.Text = value; errorLabel.Visible = !string.IsNullOrEmpty(value); }
        }

        /// <summary>The caption with HTML tags; the plain title bar shows it without the tags.</summary>
        public string HtmlText
        {
            get => htmlText;
            set { htmlText = value; Text = System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, "<[^>]*>", string.Empty); }
        }

        /// <summary>The form's font changes (a size delta, say), applied when the form loads.</summary>
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();

        /// <summary>Shows the view's object: a text box per visible, writable string member of its object, masked where
        /// the model marks it as a password (the stand-in's editor controls take no typing); a view of no object shows its control.</summary>
        public override void SetView(View view)
        {
            var obj = (view as ObjectView)?.CurrentObject;
            if (obj == null || !(ViewSiteControl is Control site)) { base.SetView(view); return; }
            site.Controls.Clear();
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            foreach (var property in obj.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetSetMethod() != null && p.CanRead))
            {
                var attributes = property.GetCustomAttributes(true);
                if (attributes.OfType<System.ComponentModel.BrowsableAttribute>().Any(a => !a.Browsable)
                    || attributes.OfType<DevExpress.Persistent.Base.VisibleInDetailViewAttribute>().Any(a => !a.Value)) continue;
                var isPassword = attributes.OfType<DevExpress.ExpressApp.Model.ModelDefaultAttribute>().Any(a => a.PropertyName == "IsPassword" && string.Equals(a.PropertyValue, "True", System.StringComparison.OrdinalIgnoreCase));
                var box = new TextBox { Name = property.Name, Dock = DockStyle.Fill, Text = (string)property.GetValue(obj), UseSystemPasswordChar = isPassword };
                box.TextChanged += (sender, e) => property.SetValue(obj, box.Text);
                table.Controls.Add(new Label { Text = System.Text.RegularExpressions.Regex.Replace(property.Name, "(?<=[a-z])(?=[A-Z])", " ") + ":", AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(box);
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // The rows keep their height; what is left of the form stays below them.
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowCount = table.RowStyles.Count;
            site.Controls.Add(table);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            if (Appearance.FontSizeDelta != 0 || Appearance.FontStyleDelta != System.Drawing.FontStyle.Regular)
                Font = new System.Drawing.Font(Font.FontFamily, Font.Size + Appearance.FontSizeDelta, Font.Style | Appearance.FontStyleDelta);
            base.OnLoad(e);
        }
    }
}
