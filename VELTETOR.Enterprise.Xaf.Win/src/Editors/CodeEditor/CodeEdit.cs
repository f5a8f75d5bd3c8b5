/*
 * Memo editor that colors its text through the CustomHighlightText event. On each highlight
 * request it runs the current syntax's token parser and passes the tokens and the Styles table to
 * the highlighter. SetCodeSyntax swaps the parser and the highlighter together and records the
 * syntax. The constructor starts in plain text, whose parser yields no tokens. Under
 * CustomPermissions, the context menu gains a submenu that is built once and inserts
 * notification-link markup at the caret; under other syntaxes that submenu is removed again.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;

using DevExpress.CodeParser;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;
using System;

public class CodeEdit : MemoEdit
{
    /// <summary>
    /// Set only by SetCodeSyntax; the menu handler reads it to decide whether the notification
    /// submenu belongs in the menu.
    /// </summary>
    public CodeEditorSyntax CodeStyntax
    {
        get;
        private set;
    }

    /// <summary>
    /// Built once in the constructor and passed to the highlighter on every highlight event.
    /// </summary>
    public IReadOnlyDictionary<TokenCategory, CodeStyle> Styles { get; }

    private ITokenParser TokenParser
    {
        get; set;
    }
    private ITokenHighlighter TokenHighlighter { get; set; }

    #region Constructor

    public CodeEdit()
        : base()
    {
        this.Styles = CodeStyle.CreateDefaultStyle();
 
        // With wrapping off and both scroll bars on, each source line keeps its own row and long
        // lines scroll horizontally.
        this.Properties.WordWrap = false;
        this.Properties.UseAdvancedMode = DevExpress.Utils.DefaultBoolean.False;

        this.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.Properties.BeforeShowMenu += this.Properties_BeforeShowMenu;

        this.CustomHighlightText += CodeEdit_CustomHighlightText;
        // Assigns a parser and a highlighter before any highlight event can run.
        this.SetCodeSyntax(CodeEditorSyntax.PlainText);
    }

    #endregion

    #region Private

    internal void InitializeEditorByOptions(CodeEditorOptionsAttribute options)
    {
        this.SetCodeSyntax(options.SyntaxType);
    }

    /// <summary>
    /// CreateTokenParser runs first, so if it throws for an unsupported syntax, nothing is changed
    /// and the editor keeps its previous parser, highlighter and syntax.
    /// </summary>
    public void SetCodeSyntax(CodeEditorSyntax syntaxType)
    {
        this.TokenParser = TokenHandlerFactory.CreateTokenParser(syntaxType);
        this.TokenHighlighter = TokenHandlerFactory.CreateTokenHighlighter(syntaxType);
        this.CodeStyntax = syntaxType;
    }

    private void CodeEdit_CustomHighlightText(Object? sender, TextEditCustomHighlightTextEventArgs e)
    {
        // Any exception from parsing or highlighting is swallowed, so the text is left uncolored
        // instead of the error leaving the event handler.
        try
        {
            // Empty or whitespace-only text has nothing to color, so the parser is not called.
            if (!string.IsNullOrWhiteSpace(e.Text))
            {
                var tokens = this.TokenParser.GetTokens(e.Text);
                this.TokenHighlighter.HighlightTokens(tokens, this.Styles, e);
            }
        }
        catch
        { }
    }
    private void Properties_BeforeShowMenu(Object sender, BeforeShowMenuEventArgs e)
    {
        if (this.CodeStyntax == CodeEditorSyntax.CustomPermissions)
        {
            if (NotificationLinkSubItem == null)
            {
                CreateNotificationSystemContextButtons();
            }
            // Prevents the same submenu instance from being added a second time when the menu
            // already holds it.
            if (!((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.Any(x => x == NotificationLinkSubItem))
            {
                ((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.Insert(0, NotificationLinkSubItem);
            }
        }
        else
        {
            // After a switch away from CustomPermissions, this removes a submenu that was created
            // earlier, if the menu still contains it.
            if (NotificationLinkSubItem != null)
            {
                var item = ((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.FirstOrDefault(x => x == NotificationLinkSubItem);
                if (item != null)
                {
                    ((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.Remove(item);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Unhooks the two handlers that the constructor attached.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            this.CustomHighlightText -= CodeEdit_CustomHighlightText;
            if (this.Properties is not null)
            {
                this.Properties.BeforeShowMenu -= this.Properties_BeforeShowMenu;
            }
        }
        base.Dispose(disposing);
    }

    #region Notification System Helpers and Hints
    /// <summary>
    /// Null until the menu is first shown under CustomPermissions; after that, the same instance is
    /// reused.
    /// </summary>
    private DXSubMenuItem? NotificationLinkSubItem
    {
        get;
        set;
    }

    private void CreateNotificationSystemContextButtons()
    {
        if (NotificationLinkSubItem == null)
        {
            NotificationLinkSubItem = new DXSubMenuItem() { Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_CreateLink };

            var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Editor_CodeNotificationLink");
            NotificationLinkSubItem.ImageOptions.AssignSmallImage(imageInfo);

            DXMenuItem clickItem = new() { Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToDetailView };

            var imageInfo1 = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Editor_CodeNotificationLinkDetailView");
            clickItem.ImageOptions.AssignSmallImage(imageInfo1);

            clickItem.Click += (sender, e) =>
            {
                // A caret at position 0 or below inserts at the start of the text.
                Int32 selectionStart = 0;
                if (this.SelectionStart > 0)
                {
                    selectionStart = this.SelectionStart;
                }

                var placeholder = "<NotificationLink Action=\"OpenDetail\" ViewId=\"_DetailView\" Id=\"{{TargetObject.Guid}}\">Display_Text</NotificationLink>";
                // Replacing the whole Text moves the caret, so it is restored after focusing.
                string editText = this.Text.Insert(selectionStart, placeholder);
                this.Text = editText;

                this.Focus();
                this.SelectionLength = 0;
                // 46 is the length of the placeholder up to and including ViewId=", so the caret
                // lands just before _DetailView.
                this.SelectionStart = selectionStart + 46;
            };

            DXMenuItem openItem = new() { Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToListView };

            var imageInfo2 = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Editor_CodeNotificationLinkListView");
            openItem.ImageOptions.AssignSmallImage(imageInfo2);
            openItem.Click += (sender, e) =>
            {
                Int32 selectionStart = 0;
                if (this.SelectionStart > 0)
                {
                    selectionStart = this.SelectionStart;
                }

                var placeholder = $"<NotificationLink Action=\"OpenList\" ViewId=\"_ListView\" Filter=\"\">Display_Text</NotificationLink>";
                string editText = this.Text.Insert(selectionStart, placeholder);
                this.Text = editText;

                this.Focus();
                this.SelectionLength = 0;
                // 44 is the length of the placeholder up to and including ViewId=", so the caret
                // lands just before _ListView.
                this.SelectionStart = selectionStart + 44;
            };

            this.NotificationLinkSubItem.Items.Add(clickItem);
            this.NotificationLinkSubItem.Items.Add(openItem);
        }
    }
    #endregion
}
