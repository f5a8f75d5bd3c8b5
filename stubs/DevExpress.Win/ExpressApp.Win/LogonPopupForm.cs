// Stands in for DevExpress.ExpressApp.Win.Templates.LogonPopupForm, written from this project's callers: the popup
// window template the logon view is shown in (027's logon controller sets its caption, HTML caption and font size).
namespace DevExpress.ExpressApp.Win.Templates
{
    public class LogonPopupForm : PopupForm
    {
        string htmlText;

        /// <summary>The caption with HTML tags; the plain title bar shows it without the tags.</summary>
        public string HtmlText
        {
            get => htmlText;
            set { htmlText = value; Text = System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, "<[^>]*>", string.Empty); }
        }

        /// <summary>The form's font changes (a size delta, say), applied when the form loads.</summary>
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();

        protected override void OnLoad(System.EventArgs e)
        {
            if (Appearance.FontSizeDelta != 0 || Appearance.FontStyleDelta != System.Drawing.FontStyle.Regular)
                Font = new System.Drawing.Font(Font.FontFamily, Font.Size + Appearance.FontSizeDelta, Font.Style | Appearance.FontStyleDelta);
            base.OnLoad(e);
        }
    }
}
