/*
 * Shows an error, warning or feedback dialog built from one IErrorReporterBaseInfo, and turns it
 * into an email draft that the user finishes in their own mail program. The constructor copies the
 * info into the controls. SetupForm then picks the layout by ErrorReporterType, reading a
 * configuration that is loaded lazily on first access. A send click runs SendReport, which clears
 * earlier state, builds a zip of diagnostics and attached files, wraps it in a mail message, saves
 * that as an .eml file under a temp folder, adds draft headers and opens the file through the
 * shell. The archive, its stream and the message are shared instance state, released by
 * ReleaseMemory when the form closes or a new send starts, and again by Dispose.
 */
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;
using DevExpress.Compression;
using DevExpress.XtraEditors;
using System.Diagnostics;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils;
using System.IO;
using System.Linq;
using System;
using Microsoft.Win32;
using System.Text;
using System.Collections.Generic;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using DevExpress.Utils;
using VELTETOR.Enterprise.Core.ErrorReporter;
using DevExpress.XtraLayout.Utils;
using VELTETOR.Enterprise.ErrorReporter;
using DevExpress.XtraRichEdit.API.Native;

namespace VELTETOR.Enterprise.Xaf.Win.ExceptionHandling
{

    /// <summary>
    /// Holds three kinds of state: the info object passed to the constructor, a configuration built
    /// on first use, and the archive, stream and message rebuilt on every send.
    /// </summary>
    public class ExceptionReporter : XtraForm
    {
        /// <summary>
        /// Caption of the error box that both send handlers show when SendReport throws.
        /// </summary>
        const string SENDING_EMAIL_FAILURE_CAPTION = "Error";
        /// <summary>
        /// Read from the localization resources on every access rather than cached in a field.
        /// </summary>
        static string SENDING_EMAIL_FAILURE
        {
            get { return LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailFailure; }
        }
        /// <summary>
        /// Localized success text, read from the resources on every access in the same way as the
        /// failure text.
        /// </summary>
        static string SENDING_EMAIL_SUCCESS
        {
            get { return LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailSuccess; }
        }
        /// <summary>
        /// Null until the Configuration getter first runs. Only that getter assigns it, so the two
        /// hooks and LoadConfiguration run at most once per form instance.
        /// </summary>
        ExceptionReporterConfiguration configuration;
        /// <summary>
        /// The configuration is created and loaded lazily on first use. The caller's
        /// BeforeLoadConfiguration hook can adjust it before LoadConfiguration runs, and
        /// AfterLoadConfiguration can override what was loaded.
        /// </summary>
        internal IExceptionReporterConfiguration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    configuration = new ExceptionReporterConfiguration();

                    // Both null-conditional operators let a missing info object or a missing hook
                    // skip this step without error. The hooks can see the info object because the
                    // constructor assigns it before SetupForm first reads Configuration.
                    this.ErrorReporterBaseInfo?.BeforeLoadConfiguration?.Invoke(configuration);

                    configuration.LoadConfiguration();

                    this.ErrorReporterBaseInfo?.AfterLoadConfiguration?.Invoke(configuration);
                }

                // Later calls skip the whole block and return this cached instance, so changes
                // made by the hooks persist for the life of the form.
                return configuration;
            }
        }

        /// <summary>
        /// Assigned once, in the constructor, after the null check, so every instance method can
        /// read it without testing for null.
        /// </summary>
        readonly IErrorReporterBaseInfo errorReporterBaseInfo;

        /// <summary>
        /// Read by the Configuration hooks and by every setup and send method to reach the reported
        /// data.
        /// </summary>
        public IErrorReporterBaseInfo ErrorReporterBaseInfo
        {
            get
            {
                return errorReporterBaseInfo;
            }
        }

        /// <summary>
        /// The order matters. SetupErrorBaseInfo fills the controls first. SetupForm then replaces
        /// userFriendlyText with Message, or with the configured explanation, so the exception
        /// message shown earlier never stays. The background colour is applied last.
        /// </summary>
        public ExceptionReporter(IErrorReporterBaseInfo errorReporterBaseInfo)
        {
            // The null check comes before InitializeComponent, so no controls are built for a null
            // argument.
            ElrivioArgumentException.ThrowIfNull(errorReporterBaseInfo, nameof(errorReporterBaseInfo));
            InitializeComponent();
            // This moment of construction goes into the zip attachment name, so every send from
            // the same dialog uses the time the dialog was built, not the time of the send.
            CreatedOn = System.DateTime.Now;
            // Must come before SetupErrorBaseInfo and SetupForm, which read it. SetupForm also
            // triggers the first Configuration access, and the configuration hooks are looked up
            // through this field.
            this.errorReporterBaseInfo = errorReporterBaseInfo;
            // Wired here rather than in InitializeComponent. The handler compares against
            // DetailGroup and ReportGroup, which exist only once InitializeComponent has run.
            this.layoutControl1.GroupExpandChanged += LayoutControl1_GroupExpandChanged;
            SetupErrorBaseInfo();
            SetupForm();
            // Reads Configuration and the font of userFriendlyText, so it has to follow
            // InitializeComponent. The text it builds goes to the support tab and does not touch
            // the header label.
            CreateSupportInfo();
            SetupFormOptions();
            // Hides the icon in the title bar for every dialog type.
            this.ShowIcon = false;
            DoubleBuffered = true;
        }
        /// <summary>
        /// Keeps at least one of the two groups expanded. When the user collapses one and the other
        /// is already collapsed, the other one is expanded again.
        /// </summary>
        void LayoutControl1_GroupExpandChanged(object sender, DevExpress.XtraLayout.Utils.LayoutGroupEventArgs e)
        {
            // Starts as true and becomes false as soon as either group is expanded. For example,
            // if the user collapses DetailGroup while ReportGroup is already collapsed, it stays
            // true and ReportGroup is reopened.
            bool allIsCollapsed = true;
            if (DetailGroup.Expanded)
            {
                allIsCollapsed = false;
            }
            else if (ReportGroup.Expanded)
            {
                allIsCollapsed = false;
            }
            // Only a collapse is acted on. Expanding a group never changes the state of the other
            // one.
            if (e.Group.Expanded == false)
            {
                if (allIsCollapsed)
                {
                    // The group that was not clicked is the one reopened, so the user's collapse
                    // still takes effect.
                    if (e.Group == DetailGroup)
                    {
                        ReportGroup.Expanded = true;
                    }
                    else
                    {
                        DetailGroup.Expanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads Configuration, so it may be the first access that loads it if no earlier step
        /// touched it.
        /// </summary>
        void SetupFormOptions()
        {
            this.BackColor = Configuration.BackgroundColor;
        }

        void SetupErrorBaseInfo()
        {

            // Message is shown first. When an exception exists it is replaced by the exception's
            // message two lines below, and SetupForm later replaces both.
            userFriendlyText.Text = this.ErrorReporterBaseInfo.Message;
            if (this.ErrorReporterBaseInfo.Exception != null)
            {
                userFriendlyText.Text = this.ErrorReporterBaseInfo.Exception.Message;
                // The detail memo is filled only when there is an exception. Otherwise it stays
                // empty and ErrorInfo.txt in the zip is empty too.
                memoEdit_ErrorDetailInfo.Text = FormatException(this.ErrorReporterBaseInfo.Exception);
            }
            // The supplied Description prefills the user's report box. The Feedback layout clears
            // it again.
            memoEdit_Report.Text = this.ErrorReporterBaseInfo.Description;
            // CreateZipArchive later reads the screenshot from this control, not from the info
            // object.
            pictureEdit_ScreenShot.Image = this.ErrorReporterBaseInfo.ScreenShot;
            memoEdit_ApplicationInfo.Text = this.ErrorReporterBaseInfo.ApplicationInfo;
            memoEdit_SecurityInfo.Text = this.ErrorReporterBaseInfo.SecurityInfo;


            // The diagnostic memos are read-only in the designer, so these values reach the zip
            // unchanged. The zip reads them from the info object, not from the memos.
            memoEdit_Main_ViewInfo.Text = this.ErrorReporterBaseInfo.ViewInfo;
            memoEdit_Main_ActionInfo.Text = this.ErrorReporterBaseInfo.ActionInfo;
            memoEdit_Main_RulesInfo.Text = this.ErrorReporterBaseInfo.RulesInfo;

            memoEdit_Child_ViewInfo.Text = this.ErrorReporterBaseInfo.ViewChildInfo;
            memoEdit_Child_ActionInfo.Text = this.ErrorReporterBaseInfo.ActionChildInfo;
            memoEdit_Child_RulesInfo.Text = this.ErrorReporterBaseInfo.RulesChildInfo;
            memoEdit_LogInfo.Text = this.ErrorReporterBaseInfo.LogInfo;
        }

        void SetupForm()
        {
            // Only Enabled depends on the registry check. Visible is decided per type below, so in
            // the Exception layout the Send button can be shown but disabled. The SendReportInfo
            // button is not tied to this check.
            simpleButton_SendReport.Enabled = CheckEmailClient();
            // A type not matched by any of the three cases keeps the designer defaults, where all
            // five buttons and all three icons are hidden.
            switch (this.ErrorReporterBaseInfo.ErrorReporterType)
            {
                case ErrorReporterType.Exception:
                    {
                        // Each case sets its own title from the localization resources and shows
                        // one of the three icons, which the designer starts hidden.
                        labelControl_Title.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_ErrorText;
                        pictureError.Visible = true;
                        this.Text = Configuration.ErrorTitle;
                        userFriendlyText.Text = this.ErrorReporterBaseInfo.Message;
                        if (string.IsNullOrEmpty(userFriendlyText.Text))
                        {
                            userFriendlyText.Text = Configuration.ErrorExplanation;
                        }
                        // memoEdit_Report has NullValuePromptShowForEmptyValue set in the
                        // designer, so this prompt appears whenever the box is empty.
                        memoEdit_Report.Properties.NullValuePrompt = Configuration.ErrorReportText;

                        // The Exception layout shows Send, Cancel and Exit. Close
                        // (simpleButton_Ok) stays hidden, so the dialog is left through Cancel or
                        // Exit.
                        simpleButton_SendReport.Visible = true;
                        simpleButton_Cancel.Visible = true;
                        simpleButton_Exit.Visible = true;

                        // Outside a debugger, the Exception layout opens with the report group and
                        // hides the details. With a debugger attached, the details are shown
                        // instead.
                        DetailGroup.Expanded = true;
                        ReportGroup.Expanded = false;
                        if (Debugger.IsAttached)
                        {
                            DetailGroup.Expanded = true;
                            ReportGroup.Expanded = false;
                        }
                        else
                        {
                            DetailGroup.Expanded = false;
                            ReportGroup.Expanded = true;
                        }
                        break;
                    }
                case ErrorReporterType.Warning:
                    {
                        // The Warning layout shrinks the form to a message-only dialog. Both
                        // groups are hidden and the lower table row is set to zero height.
                        this.Size = new Size(475, 200);

                        // When info reporting is enabled, the send-info button is moved up to y =
                        // 7 with its x unchanged. The Close button then keeps its designer
                        // position.
                        if (Configuration.IsInfoReportingEnabled)
                        {
                            // The y value of 7 matches the position the Close button gets in the
                            // other branch, so in the short Warning form both sit near the top of
                            // the button panel.
                            simpleButton_SendReportInfo.Location = new Point(simpleButton_SendReportInfo.Location.X, 7);
                            simpleButton_SendReportInfo.Visible = true;
                        }
                        else
                        {
                            simpleButton_SendReportInfo.Visible = false;
                            // Centres the OK button around x = 250. For example, a width of 154
                            // gives a left edge of 250 - 77 = 173.
                            simpleButton_Ok.Location = new Point((250 - (simpleButton_Ok.Width / 2)), 7);
                        }

                        // With both groups set to Never, the layout control has nothing to show in
                        // the middle row.
                        DetailGroup.Visibility = LayoutVisibility.Never;
                        ReportGroup.Visibility = LayoutVisibility.Never;
                        labelControl_Title.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_WarningText;
                        // The title is shifted 10 pixels to the left from its designer position.
                        // Invalidate forces it to repaint at the new place.
                        Point p = labelControl_Title.Location;
                        p.X -= 10;
                        labelControl_Title.Location = p;
                        labelControl_Title.Invalidate();
                        this.Text = Configuration.WarningTitle;
                        pictureWarning.Visible = true;
                        simpleButton_Ok.Visible = true;
                        userFriendlyText.Text = this.ErrorReporterBaseInfo.Message;
                        if (string.IsNullOrEmpty(userFriendlyText.Text))
                        {
                            userFriendlyText.Text = Configuration.WarningExplanation;
                        }
                        // Row 1 holds the groups and gets zero height. Row 0 holds the header and
                        // changes from its designer's fixed 140 pixels to 100 percent, so it fills
                        // whatever the 68-pixel button row leaves of the shrunken form.
                        tableLayoutPanel1.RowStyles[1].SizeType = System.Windows.Forms.SizeType.Absolute;
                        tableLayoutPanel1.RowStyles[1].Height = 0f;
                        tableLayoutPanel1.RowStyles[0].SizeType = System.Windows.Forms.SizeType.Percent;
                        tableLayoutPanel1.RowStyles[0].Height = 100f;
                        break;
                    }
                case ErrorReporterType.Feedback:
                    {
                        labelControl_Title.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_FeedBackText;

                        // Only ReportGroup remains, and with its expand button hidden the user
                        // cannot collapse it.
                        DetailGroup.Visibility = LayoutVisibility.Never;
                        ReportGroup.Expanded = true;
                        ReportGroup.ExpandButtonVisible = false;
                        pictureInfo.Visible = true;
                        // The info icon is raised 10 pixels and set to 48 pixels high, which is
                        // the size of its image.
                        pictureInfo.Location = new Point(pictureInfo.Location.X, pictureInfo.Location.Y - 10);
                        pictureInfo.Height = 48;

                        this.Text = Configuration.FeedbackTitle;
                        userFriendlyText.Text = this.ErrorReporterBaseInfo.Message;
                        if (string.IsNullOrEmpty(userFriendlyText.Text))
                        {
                            userFriendlyText.Text = Configuration.FeedbackExplanation;
                        }

                        // Feedback uses its own prompt text, set before the report box is cleared
                        // below so the prompt is what the user sees.
                        memoEdit_Report.Properties.NullValuePrompt = Configuration.FeedBackReportText;
                        // Feedback starts with an empty report text, so the configured prompt is
                        // shown instead of any supplied Description.
                        memoEdit_Report.Text = null;

                        // Feedback shows Close and the send-info button. The main Send button
                        // stays hidden in this layout.
                        simpleButton_Ok.Visible = true;
                        simpleButton_SendReportInfo.Visible = true;
                        break;
                    }
            }
            // The diagnostics page is found by its Name string, so renaming that page in the
            // designer would make this line match nothing. It is hidden for every type unless
            // ShowAdditionalInfo is true.
            xtraTabControl_Main.TabPages.Where(x => x.Name == "xtraTabPage_DiagnosticsInfo").ForEach(x => { x.PageVisible = this.ErrorReporterBaseInfo.ShowAdditionalInfo; });
        }

        /// <summary>
        /// Builds the support tab as HTML from the contact settings. When SupportCustomMessage is
        /// set, it is used as the whole HTML instead. The font of the whole document is then
        /// matched to userFriendlyText.
        /// </summary>
        void CreateSupportInfo()
        {
            // Either the built contact block or the custom message ends up in this builder. Both
            // are treated as HTML.
            StringBuilder message = new StringBuilder();
            if (string.IsNullOrWhiteSpace(Configuration.SupportCustomMessage))
            {
                // Each contact line is a localized label, a space, then the configured value. The
                // lines are joined with <br/>, and the phone line has no break after it.
                message.Append(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoCompany);
                message.AppendFormat(" {0}", Configuration.ContactName);
                message.Append("<br/>");
                message.Append(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoEmail);
                // The email address appears twice: once as the mailto target and once as the link
                // text.
                message.AppendFormat(" <a href='mailto:{0}'>{0}</a>", Configuration.ContactEmail);
                message.Append("<br/>");
                message.Append(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoWeb);
                // The web address is used as both the link target and the visible text.
                message.AppendFormat(" <a href='{0}'>{0}</a>", Configuration.ContactWeb);
                message.Append("<br/>");
                message.Append(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoPhone);
                message.AppendFormat(" {0}", Configuration.ContactPhone);
            }
            else
            {
                // The custom message replaces the whole block verbatim, so it must already be
                // valid HTML.
                message.Append(Configuration.SupportCustomMessage);
            }
            // Setting HtmlText replaces the whole document, which is why the font is applied
            // afterwards, to the full range.
            this.richEditControl_Support.HtmlText = message.ToString();
            // BeginUpdateCharacters and EndUpdateCharacters have to be paired. The new font name
            // and size are applied to the document range when the end call runs.
            var characterProperties = richEditControl_Support.Document.BeginUpdateCharacters(richEditControl_Support.Document.Range);
            characterProperties.FontName = userFriendlyText.Font.Name;
            characterProperties.FontSize = userFriendlyText.Font.Size;
            richEditControl_Support.Document.EndUpdateCharacters(characterProperties);
        }

        /// <summary>
        /// Builds the type, message and stack trace of the exception, recursing once for each level
        /// of InnerException. A chain of n exceptions produces n nested sections.
        /// </summary>
        string FormatException(Exception exception)
        {
            // The result goes only to the read-only detail memo. The zip and the email use
            // Exception.ToString instead.
            StringBuilder builder = new StringBuilder();
            // The type and message resources receive the value first and the newline second. The
            // stack trace resource receives the newline first and the trace second, so each
            // resource's placeholders must follow that order.
            builder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionType, exception.GetType(), Environment.NewLine);
            builder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionMessage, exception.Message, Environment.NewLine);
            builder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionStackTrace, Environment.NewLine, exception.StackTrace);
            // The inner section is built in full by the recursive call before it is inserted here.
            // The recursion ends at the first exception whose InnerException is null.
            if (exception.InnerException != null)
            {
                builder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionInnerException, Environment.NewLine, FormatException(exception.InnerException));
            }
            return builder.ToString();
        }

        /// <summary>
        /// This hides Form.ShowDialog. It selects the second tab when a debugger is attached, and
        /// the first tab otherwise.
        /// </summary>
        public void ShowDialog()
        {
            // Because this method hides rather than overrides, a caller holding the form as Form
            // or XtraForm calls base.ShowDialog directly and skips this tab choice. In the
            // designer's page order, index 0 is the error detail page and index 1 the screenshot
            // page. The DialogResult of the base call is discarded.
            this.xtraTabControl_Main.SelectedTabPageIndex = 0;
            if (Debugger.IsAttached)
            {
                this.xtraTabControl_Main.SelectedTabPageIndex = 1;
            }
            base.ShowDialog();
        }

        /// <summary>
        /// Stays open after CreateMail because the zip attachment was created from it. It is
        /// disposed only by ReleaseMemory or Dispose.
        /// </summary>
        MemoryStream MailZipAttachmentMemoryStream { get; set; }
        /// <summary>
        /// Rebuilt on every send by CreateZipArchive. CreateMail saves it into the stream above.
        /// </summary>
        ZipArchive ErrorZipArchive { get; set; }
        /// <summary>
        /// Created by CreateMail and read by SaveEmailToEML and SendReport. It is only dropped,
        /// never disposed.
        /// </summary>
        MailMessage ErrorMailMessage { get; set; }
        /// <summary>
        /// Set once in the constructor and used only in the attachment name.
        /// </summary>
        DateTime CreatedOn { get; set; }

        /// <summary>
        /// GetTempFileName and ReleaseMemory both build the path from this name under the system
        /// temp folder, so they always point to the same place.
        /// </summary>
        private const string ERROR_REPORTER_TMP_FOLDER_NAME = "ErrorReporterTMP";
        /// <summary>
        /// Disposes the attachment stream and archive and deletes the whole ErrorReporterTMP temp
        /// folder, including .eml files from earlier sends. All exceptions are swallowed, so a
        /// locked file never blocks closing the form or sending again.
        /// </summary>
        void ReleaseMemory()
        {
            try
            {
                // The null-conditional call covers the first send and a close without any send,
                // when no stream exists yet.
                this.MailZipAttachmentMemoryStream?.Dispose();
                this.MailZipAttachmentMemoryStream = null;

                // The temp folder is removed before the archive is disposed. Because each step
                // sits in the same try block, a failed delete skips disposing the archive.
                string exchangeFolder = Path.GetTempPath();
                // The folder holds every GUID subfolder created by earlier sends from any dialog,
                // because all of them share this one name.
                exchangeFolder = Path.Combine(exchangeFolder, ERROR_REPORTER_TMP_FOLDER_NAME);
                if (Directory.Exists(exchangeFolder))
                {
                    // The recursive delete removes subfolders and the .eml files in them. A file
                    // still open elsewhere makes it throw, and the catch below ends the method.
                    Directory.Delete(exchangeFolder, true);
                }

                // The message is only dropped, so a later CreateMail starts from a new instance.
                this.ErrorMailMessage = null;
                this.ErrorZipArchive?.Dispose();
                this.ErrorZipArchive = null;
            }
            catch { }
        }
        void CreateZipArchive()
        {
            // The archive from any earlier send was released by ReleaseMemory, which SendReport
            // calls first.
            this.ErrorZipArchive = new ZipArchive();

            // Every text entry is always written, as an empty file when its source is null or
            // whitespace. The archive therefore always holds the same set of names.
            this.ErrorZipArchive.AddText("ErrorInfo.txt", (this.ErrorReporterBaseInfo.Exception != null ? this.ErrorReporterBaseInfo.Exception.ToString() : string.Empty));
            this.ErrorZipArchive.AddText("ApplicationInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.ApplicationInfo) ? string.Empty : this.ErrorReporterBaseInfo.ApplicationInfo);
            this.ErrorZipArchive.AddText("LogInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.LogInfo) ? string.Empty : this.ErrorReporterBaseInfo.LogInfo);
            // Description comes from the report box, so it contains what the user typed, not the
            // Description originally supplied.
            this.ErrorZipArchive.AddText("Description.txt", string.IsNullOrWhiteSpace(memoEdit_Report.Text) ? string.Empty : memoEdit_Report.Text);
            this.ErrorZipArchive.AddText("SecurityInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.SecurityInfo) ? string.Empty : this.ErrorReporterBaseInfo.SecurityInfo);
            this.ErrorZipArchive.AddText("ActionInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.ActionInfo) ? string.Empty : this.ErrorReporterBaseInfo.ActionInfo);
            this.ErrorZipArchive.AddText("RulesInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.RulesInfo) ? string.Empty : this.ErrorReporterBaseInfo.RulesInfo);
            this.ErrorZipArchive.AddText("ViewInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.ViewInfo) ? string.Empty : this.ErrorReporterBaseInfo.ViewInfo);
            this.ErrorZipArchive.AddText("ActionChildInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.ActionChildInfo) ? string.Empty : this.ErrorReporterBaseInfo.ActionChildInfo);
            this.ErrorZipArchive.AddText("RulesChildInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.RulesChildInfo) ? string.Empty : this.ErrorReporterBaseInfo.RulesChildInfo);
            this.ErrorZipArchive.AddText("ViewChildInfo.txt", string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.ViewChildInfo) ? string.Empty : this.ErrorReporterBaseInfo.ViewChildInfo);

            // The screenshot is added only when screenshots are enabled and an image was supplied.
            // It is re-encoded as JPEG through a temporary stream.
            if (Configuration.IsTakeScreenshotEnabled && pictureEdit_ScreenShot.Image != null)
            {
                // The using block disposes the temporary stream once ToArray has copied its bytes
                // into the archive.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Saving as JPEG re-encodes the image whatever format it was supplied in.
                    pictureEdit_ScreenShot.Image.Save(memoryStream, ImageFormat.Jpeg);
                    this.ErrorZipArchive.AddByteArray("Screenshot.Jpeg", memoryStream.ToArray());
                }
            }

            // Each FilesToAttach entry is either an existing file path or a search pattern.
            // Patterns are matched only in the top level of the local app data folder. Blank
            // entries are skipped.
            foreach (var item in Configuration.FilesToAttach)
            {
                // Each entry builds its own list, so one entry's matches never leak into the next.
                if (!string.IsNullOrWhiteSpace(item))
                {
                    List<string> fileList = new List<string>();
                    // An entry that names an existing file wins. Only an entry that is not an
                    // existing file is treated as a pattern.
                    if (File.Exists(item))
                    {
                        fileList.Add(item);
                    }
                    else if (Directory.Exists(AppConfigManager.GetLocalAppDataPath()))
                    {
                        // The app data path is looked up again here, after the Exists check. An
                        // entry such as *.log, for example, collects every .log file directly in
                        // that folder.
                        var searchedFiles = Directory.GetFiles(AppConfigManager.GetLocalAppDataPath(),
                            item, SearchOption.TopDirectoryOnly);
                        // An empty result array skips the inner loop, and the list stays empty.
                        if (searchedFiles.Length > 0)
                        {
                            foreach (var searchedFileName in searchedFiles)
                            {
                                // Each match is checked again before it is added to the list.
                                if (File.Exists(searchedFileName))
                                {
                                    fileList.Add(searchedFileName);
                                }
                            }
                        }
                    }

                    // An entry that neither names a file nor matches anything leaves the list
                    // empty and adds nothing to the archive.
                    if (fileList.Count() > 0)
                    {
                        // Files are read one at a time, and each stream is closed before the next
                        // file opens.
                        foreach (var execeptionFileName in fileList)
                        {
                            // FileShare.ReadWrite allows reading files that another process still
                            // holds open for writing, such as a live log.
                            using (var fileStream = new FileStream(execeptionFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                // ReadToEnd loads the whole file into memory before it is stored,
                                // so a large log becomes one large entry.
                                using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                                {
                                    // The content is read as UTF-8 and stored as bytes in the
                                    // system default encoding. Entries are named by file name
                                    // only, so files with the same name from different folders get
                                    // the same entry name.
                                    this.ErrorZipArchive.AddByteArray(
                                        string.Format("{0}", Path.GetFileName(execeptionFileName)),
                                        Encoding.Default.GetBytes(streamReader.ReadToEnd()));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a "logs" folder next to the given path, creating it if needed. For example,
        /// C:\A\B gives C:\A\logs. A null or empty path throws ArgumentException.
        /// </summary>
        internal string GetLocalLogAppDataPath(string localUserAppDataPath)
        {
            // Whitespace-only paths pass this check, because only null and empty are rejected.
            if (string.IsNullOrEmpty(localUserAppDataPath))
            {
                throw new ArgumentException("User AppData Path is empty", nameof(localUserAppDataPath));
            }

            // GetParent drops the last segment of the path, and "logs" is then added in its place.
            string path = Path.Combine(Directory.GetParent(localUserAppDataPath).FullName, "logs");
            if (Directory.Exists(path))
            {
                return path;
            }
            // CreateDirectory also creates any missing parent folders. The Exists check only
            // returns early when the folder is already there.
            Directory.CreateDirectory(path);
            return path;
        }

        void SaveEmailToEML(string emlFile)
        {
            // Requires CreateMail to have run first, because ErrorMailMessage is null before that
            // and after ReleaseMemory.
            this.ErrorMailMessage.Save(emlFile);
        }

        void CreateMail()
        {
            // Both objects are new on every call. ReleaseMemory, run first by SendReport, has
            // already disposed the previous stream.
            this.ErrorMailMessage = new MailMessage();
            this.MailZipAttachmentMemoryStream = new MemoryStream();

            // The archive is written into a stream that stays open for the attachment. Rewinding
            // it to the start is needed so the attachment reads the whole zip, not zero bytes from
            // the end.
            ErrorZipArchive.Save(this.MailZipAttachmentMemoryStream);
            this.MailZipAttachmentMemoryStream.Seek(0, SeekOrigin.Begin);
            //add the file chosen by the user first
            if (!string.IsNullOrWhiteSpace(textEdit_Attachment.Text) && File.Exists(textEdit_Attachment.Text))
            {
                var attachment = MailAttachment.FromFile(textEdit_Attachment.Text);
                ErrorMailMessage.Attachments.Add(attachment);
            }

            //add created report zip attachment
            MailAttachment errorReporterAttachment = MailAttachment.FromStream(
                string.Format("{0:yyyyMMddHHmmss}_{1}.{2}_ErrorDiagnosticInfo.zip", this.CreatedOn, Application.ProductName, GetVersion()),
                this.MailZipAttachmentMemoryStream);

            // The zip follows the user's own file in the list. Its name has the form
            // yyyyMMddHHmmss_Product.Version_ErrorDiagnosticInfo.zip, built from CreatedOn, the
            // product name and the version of the info object.
            ErrorMailMessage.Attachments.Add(errorReporterAttachment);

            // Every configured recipient is added. Only the first one is shown in the confirmation
            // box.
            foreach (var item in Configuration.To)
            {
                // Each address gets a null display name. With an empty To list no recipient is
                // added, and SendReport then puts null into the confirmation text.
                ErrorMailMessage.To.Add(new MailAddress(item, null));
            }

            // For Warning, neither branch runs and the subject is left unset. The blank check
            // below then turns it into an empty string.
            if (this.ErrorReporterBaseInfo.ErrorReporterType == ErrorReporterType.Exception)
            {
                // When Application.ProductName is blank, the subject becomes empty even if one is
                // configured. TrimToNull can yield null, and the null check below turns that back
                // into an empty string.
                ErrorMailMessage.Subject = string.IsNullOrWhiteSpace(Application.ProductName) ? string.Empty :
                StringUtils.TrimToNull($"{Configuration.ErrorSubject}");
            }
            else if (this.ErrorReporterBaseInfo.ErrorReporterType == ErrorReporterType.Feedback)
            {
                ErrorMailMessage.Subject = string.IsNullOrWhiteSpace(Application.ProductName) ? string.Empty :
                StringUtils.TrimToNull($"{Configuration.InfoSubject}");
            }
            //subject is kept below 78 characters
            if (string.IsNullOrWhiteSpace(ErrorMailMessage.Subject)) ErrorMailMessage.Subject = string.Empty;
            // The subject is kept short by giving the report text whatever room is left under 77
            // characters. For example, a 40-character configured subject leaves 37 characters for
            // the text. If 10 or fewer characters are left, no text is appended.
            int freeChars = 77 - ErrorMailMessage.Subject.Length;
            // For example, a 67-character subject leaves 77 - 67 = 10, which fails this check, so
            // the subject is kept as it is.
            if (freeChars > 10)
            {
                // The user's description is used first. The exception message is used only when
                // the description reduces to blank. Both are collapsed to a single line and
                // truncated with no ellipsis.
                var subjectMessagePart = StringUtils.Truncate(
                    StringUtils.ConvertToOneLineWithoutExtraWhiteSpace(memoEdit_Report.Text), freeChars, "");
                // This line and the next form a single if statement with no braces. The exception
                // message is tried only when the description produced nothing.
                if (string.IsNullOrWhiteSpace(subjectMessagePart))
                    subjectMessagePart = this.ErrorReporterBaseInfo.Exception == null ? null : StringUtils.Truncate(
                        StringUtils.ConvertToOneLineWithoutExtraWhiteSpace(this.ErrorReporterBaseInfo.Exception.Message), freeChars, "");
                if (!string.IsNullOrWhiteSpace(subjectMessagePart))
                {
                    // The separator depends on the configured subject. With no subject, only the
                    // text is used. Otherwise ". " is inserted, or just " " when the subject
                    // already ends with a period.
                    string format = "{0}{1}";
                    if (ErrorMailMessage.Subject.Length > 0)
                    {
                        if (!ErrorMailMessage.Subject.EndsWith('.'))
                            format = "{0}. {1}";
                        else
                            format = "{0} {1}";
                    }

                    // For example, the subject Error with the text Save failed gives "Error. Save
                    // failed". The subject "Error." gives the same result through the space-only
                    // format.
                    ErrorMailMessage.Subject = string.Format(format, ErrorMailMessage.Subject, subjectMessagePart);
                }
            }

            // The body opens with a blank line, then the user's description, then a dashed
            // separator line.
            StringBuilder body = new StringBuilder();
            body.AppendLine();
            body.AppendLine(string.IsNullOrWhiteSpace(memoEdit_Report.Text) ?
                string.Empty : memoEdit_Report.Text);

            body.AppendLine();
            body.AppendLine("-------------------------------------------------------------------------");

            // The System Message section is added only when Message is not blank. An empty Message
            // adds nothing, not even a separator.
            if (!string.IsNullOrWhiteSpace(this.ErrorReporterBaseInfo.Message))
            {
                body.AppendLine();
                body.AppendLine("System Message:");
                body.AppendLine(this.ErrorReporterBaseInfo.Message);
                body.AppendLine();
                body.AppendLine("-------------------------------------------------------------------------");
            }

            if (this.ErrorReporterBaseInfo.Exception != null)
            {
                body.AppendLine();
                body.AppendLine("Exception:");
                // Only the first inner level gets its own section below. Deeper levels appear only
                // inside this ToString output.
                body.AppendLine(this.ErrorReporterBaseInfo.Exception.ToString());
                body.AppendLine();
                if (this.ErrorReporterBaseInfo.Exception.InnerException != null)
                {
                    body.AppendLine("Inner Exception:");
                    body.AppendLine(this.ErrorReporterBaseInfo.Exception.InnerException.ToString());
                    body.AppendLine();
                }
                body.AppendLine("-------------------------------------------------------------------------");
            }
            body.AppendLine();

            // UserName is inserted as it is, so a null user name leaves "Current User: " followed
            // by nothing.
            body.AppendLine(string.Format("Current User: {0}", this.ErrorReporterBaseInfo.UserName));
            // This is the time of the send, in the current culture's general format, unlike
            // CreatedOn in the attachment name.
            body.AppendLine(string.Format("Date: {0}", System.DateTime.Now.ToString("G")));
            body.AppendLine(string.Format("Version: {0}", GetVersion()));

            body.AppendLine();
            ErrorMailMessage.Body = body.ToString();
            // Plain text keeps the body's line breaks and separator lines as they were written.
            ErrorMailMessage.BodyFormat = VELTETOR.Enterprise.BusinessModelling.MailBodyFormat.TextPlain;
        }

        /// <summary>
        /// Send is enabled only when the default value of HKLM\SOFTWARE\Clients\Mail names a
        /// client. A missing key, or any other exception, gives false.
        /// </summary>
        bool CheckEmailClient()
        {
            try
            {
                // The using blocks dispose both the root key and the subkey when the method
                // returns.
                using (RegistryKey key = Registry.LocalMachine)
                {
                    // OpenSubKey returns null for a missing key. The GetValue call below then
                    // throws, and the catch returns false.
                    using (RegistryKey subKey = key.OpenSubKey(@"SOFTWARE\Clients\Mail"))
                    {
                        // An empty name reads the key's default value. A non-string default makes
                        // the cast throw, which also ends in false.
                        string keyValue = (string)subKey.GetValue(@"");
                        if (keyValue == null)
                        {
                            return false;
                        }
                        else
                        {
                            // The third argument is the value returned when the name is missing,
                            // so the result is never null while the key exists.
                            var mailClientPath = Registry.GetValue($"HKEY_LOCAL_MACHINE\\SOFTWARE\\Clients\\Mail\\{keyValue}\\shell\\open\\command", @"", "none");
                            // Registry.GetValue returns null only when the command key itself does
                            // not exist. A missing value under an existing key returns "none"
                            // instead.
                            if (mailClientPath != null)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch { }
            // Reached only after an exception was caught, since every path through the try block
            // returns.
            return false;
        }

        /// <summary>
        /// Wired to FormClosing in the designer, so every normal close deletes the temp folder and
        /// frees the zip stream and archive.
        /// </summary>
        void ExceptionReporter_FormClosing(object sender, FormClosingEventArgs e)
        {
            ReleaseMemory();
        }

        void simpleButton_Ok_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which runs ReleaseMemory.
            this.Close();
        }

        void simpleButton_Cancel_Click_1(object sender, EventArgs e)
        {
            // Cancel closes the form in the same way as Close.
            this.Close();
        }

        void button_AddAttachment_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog. Cancelling it leaves any earlier path in the
            // box unchanged.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The path is not checked here. CreateMail checks that the file exists and
                    // skips it without a message when it does not.
                    textEdit_Attachment.Text = openFileDialog.FileName;
                }
            }
        }

        void simpleButton_Exit_Click_1(object sender, EventArgs e)
        {
            // No keeps the dialog open. Yes ends the process without raising FormClosing, so
            // ReleaseMemory does not run on that path.
            if (XtraMessageBox.Show(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxText,
                LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxCaption,
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Ends the whole process at once with exit code 0, after the user confirms.
                Environment.Exit(0);
            }
        }

        void simpleButton_SendReport_Click(object sender, EventArgs e)
        {
            try
            {
                SendReport();
            }
            catch
            {
                XtraMessageBox.Show(SENDING_EMAIL_FAILURE, SENDING_EMAIL_FAILURE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This handler is wired to the feedback/info Send button. It sends exactly like the main
        /// Send button.
        /// </summary>
        void simpleButton_Back_Click(object sender, EventArgs e)
        {
            try
            {
                SendReport();
            }
            catch
            {
                XtraMessageBox.Show(SENDING_EMAIL_FAILURE, SENDING_EMAIL_FAILURE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void ExceptionReporter_Shown(object sender, EventArgs e)
        {
            // Shown is raised only the first time the form is displayed, so the localized captions
            // replace the designer texts once, after the constructor has finished.
            LocalizeComponents();
            // For exceptions under a debugger, the Shown handler overrides the tab choice made in
            // ShowDialog. It selects the error detail tab and maximizes the window.
            if (errorReporterBaseInfo.ErrorReporterType == (ErrorReporterType.Exception) && Debugger.IsAttached)
            {
                xtraTabControl_Main.SelectedTabPage = xtraTabPage_ErrorDetailInfo;
                WindowState = FormWindowState.Maximized;
            }
        }

        void LocalizeComponents()
        {
            // Each caption comes from the localization resources and overwrites the designer
            // default of the same control.
            xtraTabPage_ErrorDetailInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupErrorDetailTab;
            xtraTabPage_ScreenShot.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupScreenshotTab;
            xtraTabPage_ApplicationInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupApplicationInfoTab;
            xtraTabPage_SecurityInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupSecurityInfoTab;
            xtraTabPage_DiagnosticsInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticInfoTab;
            xtraTabPage_Diagnostics_Main.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainTab;
            xtraTabPage_Main_ViewInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainViewInfoTab;
            xtraTabPage_Main_RulesInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainRulesInfoTab;
            xtraTabPage_Main_ActionInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainActionInfoTab;
            xtraTabPage_Diagnostics_Child.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildTab;
            xtraTabPage_Child_ViewInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildViewInfoTab;
            xtraTabPage_Child_RulesInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildRulesInfoTab;
            xtraTabPage_Child_ActionInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildActionInfoTab;
            xtraTabPage_LogInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupLogInfoTab;

            // xtraTabPage1 is the report page holding the description and attachment box, and
            // xtraTabPage2 below is the support page.
            xtraTabPage1.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationTab;
            // These two values are literal text rather than resource lookups, so they are the same
            // in every language.
            layoutControl2.Text = "layoutControl2";
            button_AddAttachment.Text = "...";
            layoutControlItem5.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationAttachmentField;
            layoutControlItem5.CustomizationFormText = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationAttachmentField;
            xtraTabPage2.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupSupportTab;

            ReportGroup.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroup;
            DetailGroup.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_DetailGroup;

            simpleButton_Exit.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonExit;
            simpleButton_Ok.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonOk;
            simpleButton_SendReport.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReport;
            simpleButton_SendReportInfo.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReportInfo;
            simpleButton_Cancel.Text = LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonCancel;
        }

        void SendReport()
        {
            try
            {
                // Anything left from an earlier send is cleared first, so every click builds a
                // fresh archive, stream and message. Any exception in these steps is logged and
                // not rethrown. So the click handlers' failure box never sees it.
                ReleaseMemory();
                // The archive has to be built before CreateMail, because CreateMail saves it into
                // the attachment stream.
                CreateZipArchive();
                CreateMail();
                // Each send writes to a new GUID subfolder under the shared temp folder. The file
                // must already exist on disk when the shell opens it with its associated program.
                string emlFile = GetTempFileName();
                // The message is saved first, and the saved file is then rewritten in place.
                // Neither step returns a result.
                SaveEmailToEML(emlFile);
                CorrectEmlFileToSendableInExternalMailClient(emlFile);
                // Only the first recipient appears in the confirmation text. With no recipients
                // the text receives null.
                string mailAddress = this.ErrorMailMessage.To.Count > 0 ? this.ErrorMailMessage.To.ElementAt(0).Address : null;
                XtraMessageBox.Show(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogText, mailAddress),
                    LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The confirmation box is modal, so the file opens only after the user dismisses
                // it.
                ProcessUtils.StartWithShell(emlFile);
            }
            catch (Exception ex)
            {
                // An IOException is put down to the user's chosen attachment whenever that field
                // is filled in. This applies even if the error came from another file, such as one
                // matched from FilesToAttach.
                if (ex is IOException && !string.IsNullOrWhiteSpace(textEdit_Attachment.Text))
                {
                    XtraMessageBox.Show("File " + textEdit_Attachment.Text + " is already used by another process. Please close this file and try again.", "File is opened", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // Every exception is logged here, including the IOException already reported to
                // the user in the box above.
                DevExpress.Persistent.Base.Tracing.Tracer.LogError(ex);
            }
        }
        string GetTempFileName()
        {
            // Two separate GUIDs are used: one names the subfolder and the other names the file
            // inside it.
            string folder = Path.Combine(Path.GetTempPath(), ERROR_REPORTER_TMP_FOLDER_NAME, Guid.NewGuid().ToString());
            // CreateDirectory also creates the shared ErrorReporterTMP folder if an earlier
            // ReleaseMemory deleted it.
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            return Path.Combine(folder, $"{Guid.NewGuid().ToString()}{".eml"}");
        }
        /// <summary>
        /// Makes the saved .eml file open in the user's mail program as an unsent draft rather than
        /// as a received message. The file is rewritten in place; a blank or missing path is
        /// ignored.
        /// </summary>
        void CorrectEmlFileToSendableInExternalMailClient(string tmpEmlFile)
        {
            /*https://developer.mozilla.org/en-US/docs/Archive/Thunderbird/Working_with_.eml_files*/
            if (!string.IsNullOrWhiteSpace(tmpEmlFile) && File.Exists(tmpEmlFile))
            {
                // The whole file is read as one string in the system default encoding, and it is
                // written back in that same encoding below.
                var lines = File.ReadAllText(tmpEmlFile, Encoding.Default);
                // The draft headers are prepended, so X-Mozilla-Draft-Info ends up as the first
                // line and X-Unsent: 1 as the second. X-Unsent: 1 tells the mail program to open
                // the file as a new, editable message.
                lines = "X-Unsent: 1" + Environment.NewLine + lines;
                lines = "X-Mozilla-Draft-Info: \"internal/draft; vcard=0; receipt=0; DSN=0; uuencode=0\"" + Environment.NewLine + lines;
                // Split('\n') keeps each line's trailing '\r'. Removing "\n" + line therefore
                // deletes the whole header and leaves the following line break in place. Only the
                // first Sender: line and the first From: line are removed. That lets the mail
                // program fill in the sender from the user's own account.
                var senderLine = lines.Split('\n').FirstOrDefault(i => i.StartsWith("Sender:"));
                // Replace removes every occurrence of that exact text, including its leading line
                // break.
                if (senderLine != null) lines = lines.Replace("\n" + senderLine, "");
                var fromLine = lines.Split('\n').FirstOrDefault(i => i.StartsWith("From:"));
                if (fromLine != null) lines = lines.Replace("\n" + fromLine, "");
                // The file is overwritten in place, so the path passed to the shell afterwards is
                // unchanged.
                File.WriteAllText(tmpEmlFile, lines, Encoding.Default);
            }
        }
        string GetVersion()
        {
            // Used in both the attachment name and the body footer.
            return this.ErrorReporterBaseInfo.Version.ToString();
        }

        /// <summary>
        /// Releases the attachment stream and archive even when called from a finalizer. The
        /// designer components are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are touched only on the disposing path. The fields below are
            // handled on both paths.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Nulling each field after disposal means a later ReleaseMemory call finds null and
            // skips it.
            if (MailZipAttachmentMemoryStream != null)
            {
                MailZipAttachmentMemoryStream.Dispose();
                MailZipAttachmentMemoryStream = null;
            }
            if (ErrorZipArchive != null)
            {
                ErrorZipArchive.Dispose();
                ErrorZipArchive = null;
            }
            if (ErrorMailMessage != null)
            {
                // The message is only dropped, as in ReleaseMemory.
                ErrorMailMessage = null;
            }
            // The base call runs last and disposes the form's controls when disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with all five buttons and all three icons hidden, and SetupForm
        /// later shows the ones each type needs. The table's row styles are indexed by SetupForm:
        /// row 0 is the 140-pixel header, row 1 the percent-sized groups, and the next the 68-pixel
        /// button row. The root layout group places ReportGroup above DetailGroup. Each BeginInit
        /// and SuspendLayout at the start is matched by an EndInit or ResumeLayout at the end.
        /// </summary>
        void InitializeComponent()
        {
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelControl6 = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.xtraTabControl_Main = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage_ErrorDetailInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_ErrorDetailInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_ScreenShot = new DevExpress.XtraTab.XtraTabPage();
            this.pictureEdit_ScreenShot = new DevExpress.XtraEditors.PictureEdit();
            this.xtraTabPage_ApplicationInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_ApplicationInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_SecurityInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_SecurityInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_DiagnosticsInfo = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabControl_Diagnostics = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage_Diagnostics_Main = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabControl_Diagnostics_Main = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage_Main_ViewInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Main_ViewInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_Main_RulesInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Main_RulesInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_Main_ActionInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Main_ActionInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_Diagnostics_Child = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabControl_Diagnostics_Child = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage_Child_ViewInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Child_ViewInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_Child_RulesInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Child_RulesInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_Child_ActionInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_Child_ActionInfo = new DevExpress.XtraEditors.MemoEdit();
            this.xtraTabPage_LogInfo = new DevExpress.XtraTab.XtraTabPage();
            this.memoEdit_LogInfo = new DevExpress.XtraEditors.MemoEdit();
            this.reportInfo = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.memoEdit_Report = new DevExpress.XtraEditors.MemoEdit();
            this.button_AddAttachment = new DevExpress.XtraEditors.SimpleButton();
            this.textEdit_Attachment = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.richEditControl_Support = new DevExpress.XtraRichEdit.RichEditControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.ReportGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.DetailGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.panelControl4 = new DevExpress.XtraEditors.PanelControl();
            this.simpleButton_Exit = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_Ok = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_SendReport = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_SendReportInfo = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_Cancel = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.pictureError = new DevExpress.XtraEditors.PictureEdit();
            this.pictureInfo = new DevExpress.XtraEditors.PictureEdit();
            this.pictureWarning = new DevExpress.XtraEditors.PictureEdit();
            this.labelControl_Title = new DevExpress.XtraEditors.LabelControl();
            this.userFriendlyText = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl6)).BeginInit();
            this.panelControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Main)).BeginInit();
            this.xtraTabControl_Main.SuspendLayout();
            this.xtraTabPage_ErrorDetailInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_ErrorDetailInfo.Properties)).BeginInit();
            this.xtraTabPage_ScreenShot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit_ScreenShot.Properties)).BeginInit();
            this.xtraTabPage_ApplicationInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_ApplicationInfo.Properties)).BeginInit();
            this.xtraTabPage_SecurityInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_SecurityInfo.Properties)).BeginInit();
            this.xtraTabPage_DiagnosticsInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics)).BeginInit();
            this.xtraTabControl_Diagnostics.SuspendLayout();
            this.xtraTabPage_Diagnostics_Main.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics_Main)).BeginInit();
            this.xtraTabControl_Diagnostics_Main.SuspendLayout();
            this.xtraTabPage_Main_ViewInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_ViewInfo.Properties)).BeginInit();
            this.xtraTabPage_Main_RulesInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_RulesInfo.Properties)).BeginInit();
            this.xtraTabPage_Main_ActionInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_ActionInfo.Properties)).BeginInit();
            this.xtraTabPage_Diagnostics_Child.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics_Child)).BeginInit();
            this.xtraTabControl_Diagnostics_Child.SuspendLayout();
            this.xtraTabPage_Child_ViewInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_ViewInfo.Properties)).BeginInit();
            this.xtraTabPage_Child_RulesInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_RulesInfo.Properties)).BeginInit();
            this.xtraTabPage_Child_ActionInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_ActionInfo.Properties)).BeginInit();
            this.xtraTabPage_LogInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_LogInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportInfo)).BeginInit();
            this.reportInfo.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Report.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_Attachment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DetailGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl4)).BeginInit();
            this.panelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureError.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarning.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Location = new Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new Size(802, 248);
            this.layoutControlItem2.TextSize = new Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panelControl6, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelControl4, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelControl2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanel1.Size = new Size(986, 769);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panelControl6
            // 
            this.panelControl6.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl6.Controls.Add(this.layoutControl1);
            this.panelControl6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl6.Location = new Point(0, 140);
            this.panelControl6.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl6.Name = "panelControl6";
            this.panelControl6.Padding = new System.Windows.Forms.Padding(12, 12, 12, 0);
            this.panelControl6.Size = new Size(986, 561);
            this.panelControl6.TabIndex = 38;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.xtraTabControl_Main);
            this.layoutControl1.Controls.Add(this.reportInfo);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new Point(12, 12);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(6, 12, 6, 6);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new Size(962, 549);
            this.layoutControl1.TabIndex = 25;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // xtraTabControl_Main
            // 
            this.xtraTabControl_Main.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xtraTabControl_Main.Location = new Point(12, 205);
            this.xtraTabControl_Main.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.xtraTabControl_Main.Name = "xtraTabControl_Main";
            this.xtraTabControl_Main.SelectedTabPage = this.xtraTabPage_ErrorDetailInfo;
            this.xtraTabControl_Main.Size = new Size(938, 332);
            this.xtraTabControl_Main.TabIndex = 40;
            this.xtraTabControl_Main.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage_ErrorDetailInfo,
            this.xtraTabPage_ScreenShot,
            this.xtraTabPage_ApplicationInfo,
            this.xtraTabPage_SecurityInfo,
            this.xtraTabPage_DiagnosticsInfo,
            this.xtraTabPage_LogInfo});
            // 
            // xtraTabPage_ErrorDetailInfo
            // 
            this.xtraTabPage_ErrorDetailInfo.Controls.Add(this.memoEdit_ErrorDetailInfo);
            this.xtraTabPage_ErrorDetailInfo.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.xtraTabPage_ErrorDetailInfo.Name = "xtraTabPage_ErrorDetailInfo";
            this.xtraTabPage_ErrorDetailInfo.Size = new Size(931, 298);
            this.xtraTabPage_ErrorDetailInfo.Text = "Error detail";
            // 
            // memoEdit_ErrorDetailInfo
            // 
            this.memoEdit_ErrorDetailInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_ErrorDetailInfo.Location = new Point(0, 0);
            this.memoEdit_ErrorDetailInfo.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.memoEdit_ErrorDetailInfo.Name = "memoEdit_ErrorDetailInfo";
            this.memoEdit_ErrorDetailInfo.Properties.ReadOnly = true;
            this.memoEdit_ErrorDetailInfo.Size = new Size(931, 298);
            this.memoEdit_ErrorDetailInfo.TabIndex = 2;
            // 
            // xtraTabPage_ScreenShot
            // 
            this.xtraTabPage_ScreenShot.Controls.Add(this.pictureEdit_ScreenShot);
            this.xtraTabPage_ScreenShot.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.xtraTabPage_ScreenShot.Name = "xtraTabPage_ScreenShot";
            this.xtraTabPage_ScreenShot.Size = new Size(931, 298);
            this.xtraTabPage_ScreenShot.Text = "Screenshot";
            // 
            // pictureEdit_ScreenShot
            // 
            this.pictureEdit_ScreenShot.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureEdit_ScreenShot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureEdit_ScreenShot.Location = new Point(0, 0);
            this.pictureEdit_ScreenShot.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pictureEdit_ScreenShot.Name = "pictureEdit_ScreenShot";
            this.pictureEdit_ScreenShot.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureEdit_ScreenShot.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Stretch;
            this.pictureEdit_ScreenShot.Size = new Size(931, 298);
            this.pictureEdit_ScreenShot.TabIndex = 4;
            // 
            // xtraTabPage_ApplicationInfo
            // 
            this.xtraTabPage_ApplicationInfo.Controls.Add(this.memoEdit_ApplicationInfo);
            this.xtraTabPage_ApplicationInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_ApplicationInfo.Name = "xtraTabPage_ApplicationInfo";
            this.xtraTabPage_ApplicationInfo.Size = new Size(931, 298);
            this.xtraTabPage_ApplicationInfo.Text = "Application info";
            // 
            // memoEdit_ApplicationInfo
            // 
            this.memoEdit_ApplicationInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_ApplicationInfo.Location = new Point(0, 0);
            this.memoEdit_ApplicationInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_ApplicationInfo.Name = "memoEdit_ApplicationInfo";
            this.memoEdit_ApplicationInfo.Properties.ReadOnly = true;
            this.memoEdit_ApplicationInfo.Size = new Size(931, 298);
            this.memoEdit_ApplicationInfo.TabIndex = 3;
            // 
            // xtraTabPage_SecurityInfo
            // 
            this.xtraTabPage_SecurityInfo.Controls.Add(this.memoEdit_SecurityInfo);
            this.xtraTabPage_SecurityInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_SecurityInfo.Name = "xtraTabPage_SecurityInfo";
            this.xtraTabPage_SecurityInfo.Size = new Size(931, 298);
            this.xtraTabPage_SecurityInfo.Text = "Security settings";
            // 
            // memoEdit_SecurityInfo
            // 
            this.memoEdit_SecurityInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_SecurityInfo.Location = new Point(0, 0);
            this.memoEdit_SecurityInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_SecurityInfo.Name = "memoEdit_SecurityInfo";
            this.memoEdit_SecurityInfo.Properties.ReadOnly = true;
            this.memoEdit_SecurityInfo.Size = new Size(931, 298);
            this.memoEdit_SecurityInfo.TabIndex = 3;
            // 
            // xtraTabPage_DiagnosticsInfo
            // 
            this.xtraTabPage_DiagnosticsInfo.Controls.Add(this.xtraTabControl_Diagnostics);
            this.xtraTabPage_DiagnosticsInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_DiagnosticsInfo.Name = "xtraTabPage_DiagnosticsInfo";
            this.xtraTabPage_DiagnosticsInfo.Size = new Size(931, 298);
            this.xtraTabPage_DiagnosticsInfo.Text = "Diagnostic info";
            // 
            // xtraTabControl_Diagnostics
            // 
            this.xtraTabControl_Diagnostics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl_Diagnostics.Location = new Point(0, 0);
            this.xtraTabControl_Diagnostics.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabControl_Diagnostics.Name = "xtraTabControl_Diagnostics";
            this.xtraTabControl_Diagnostics.SelectedTabPage = this.xtraTabPage_Diagnostics_Main;
            this.xtraTabControl_Diagnostics.Size = new Size(931, 298);
            this.xtraTabControl_Diagnostics.TabIndex = 0;
            this.xtraTabControl_Diagnostics.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage_Diagnostics_Main,
            this.xtraTabPage_Diagnostics_Child});
            // 
            // xtraTabPage_Diagnostics_Main
            // 
            this.xtraTabPage_Diagnostics_Main.Controls.Add(this.xtraTabControl_Diagnostics_Main);
            this.xtraTabPage_Diagnostics_Main.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Diagnostics_Main.Name = "xtraTabPage_Diagnostics_Main";
            this.xtraTabPage_Diagnostics_Main.Size = new Size(924, 264);
            this.xtraTabPage_Diagnostics_Main.Text = "Main";
            // 
            // xtraTabControl_Diagnostics_Main
            // 
            this.xtraTabControl_Diagnostics_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl_Diagnostics_Main.Location = new Point(0, 0);
            this.xtraTabControl_Diagnostics_Main.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabControl_Diagnostics_Main.Name = "xtraTabControl_Diagnostics_Main";
            this.xtraTabControl_Diagnostics_Main.SelectedTabPage = this.xtraTabPage_Main_ViewInfo;
            this.xtraTabControl_Diagnostics_Main.Size = new Size(924, 264);
            this.xtraTabControl_Diagnostics_Main.TabIndex = 0;
            this.xtraTabControl_Diagnostics_Main.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage_Main_ViewInfo,
            this.xtraTabPage_Main_RulesInfo,
            this.xtraTabPage_Main_ActionInfo});
            // 
            // xtraTabPage_Main_ViewInfo
            // 
            this.xtraTabPage_Main_ViewInfo.Controls.Add(this.memoEdit_Main_ViewInfo);
            this.xtraTabPage_Main_ViewInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Main_ViewInfo.Name = "xtraTabPage_Main_ViewInfo";
            this.xtraTabPage_Main_ViewInfo.Size = new Size(917, 230);
            this.xtraTabPage_Main_ViewInfo.Text = "View Info";
            // 
            // memoEdit_Main_ViewInfo
            // 
            this.memoEdit_Main_ViewInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Main_ViewInfo.Location = new Point(0, 0);
            this.memoEdit_Main_ViewInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Main_ViewInfo.Name = "memoEdit_Main_ViewInfo";
            this.memoEdit_Main_ViewInfo.Properties.ReadOnly = true;
            this.memoEdit_Main_ViewInfo.Size = new Size(917, 230);
            this.memoEdit_Main_ViewInfo.TabIndex = 3;
            // 
            // xtraTabPage_Main_RulesInfo
            // 
            this.xtraTabPage_Main_RulesInfo.Controls.Add(this.memoEdit_Main_RulesInfo);
            this.xtraTabPage_Main_RulesInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Main_RulesInfo.Name = "xtraTabPage_Main_RulesInfo";
            this.xtraTabPage_Main_RulesInfo.Size = new Size(918, 229);
            this.xtraTabPage_Main_RulesInfo.Text = "Rules Info";
            // 
            // memoEdit_Main_RulesInfo
            // 
            this.memoEdit_Main_RulesInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Main_RulesInfo.Location = new Point(0, 0);
            this.memoEdit_Main_RulesInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Main_RulesInfo.Name = "memoEdit_Main_RulesInfo";
            this.memoEdit_Main_RulesInfo.Properties.ReadOnly = true;
            this.memoEdit_Main_RulesInfo.Size = new Size(918, 229);
            this.memoEdit_Main_RulesInfo.TabIndex = 4;
            // 
            // xtraTabPage_Main_ActionInfo
            // 
            this.xtraTabPage_Main_ActionInfo.Controls.Add(this.memoEdit_Main_ActionInfo);
            this.xtraTabPage_Main_ActionInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Main_ActionInfo.Name = "xtraTabPage_Main_ActionInfo";
            this.xtraTabPage_Main_ActionInfo.Size = new Size(918, 229);
            this.xtraTabPage_Main_ActionInfo.Text = "Action Info";
            // 
            // memoEdit_Main_ActionInfo
            // 
            this.memoEdit_Main_ActionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Main_ActionInfo.Location = new Point(0, 0);
            this.memoEdit_Main_ActionInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Main_ActionInfo.Name = "memoEdit_Main_ActionInfo";
            this.memoEdit_Main_ActionInfo.Properties.ReadOnly = true;
            this.memoEdit_Main_ActionInfo.Size = new Size(918, 229);
            this.memoEdit_Main_ActionInfo.TabIndex = 4;
            // 
            // xtraTabPage_Diagnostics_Child
            // 
            this.xtraTabPage_Diagnostics_Child.Controls.Add(this.xtraTabControl_Diagnostics_Child);
            this.xtraTabPage_Diagnostics_Child.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Diagnostics_Child.Name = "xtraTabPage_Diagnostics_Child";
            this.xtraTabPage_Diagnostics_Child.Size = new Size(924, 264);
            this.xtraTabPage_Diagnostics_Child.Text = "Child";
            // 
            // xtraTabControl_Diagnostics_Child
            // 
            this.xtraTabControl_Diagnostics_Child.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl_Diagnostics_Child.Location = new Point(0, 0);
            this.xtraTabControl_Diagnostics_Child.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabControl_Diagnostics_Child.Name = "xtraTabControl_Diagnostics_Child";
            this.xtraTabControl_Diagnostics_Child.SelectedTabPage = this.xtraTabPage_Child_ViewInfo;
            this.xtraTabControl_Diagnostics_Child.Size = new Size(924, 264);
            this.xtraTabControl_Diagnostics_Child.TabIndex = 1;
            this.xtraTabControl_Diagnostics_Child.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage_Child_ViewInfo,
            this.xtraTabPage_Child_RulesInfo,
            this.xtraTabPage_Child_ActionInfo});
            // 
            // xtraTabPage_Child_ViewInfo
            // 
            this.xtraTabPage_Child_ViewInfo.Controls.Add(this.memoEdit_Child_ViewInfo);
            this.xtraTabPage_Child_ViewInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Child_ViewInfo.Name = "xtraTabPage_Child_ViewInfo";
            this.xtraTabPage_Child_ViewInfo.Size = new Size(917, 230);
            this.xtraTabPage_Child_ViewInfo.Text = "View Info";
            // 
            // memoEdit_Child_ViewInfo
            // 
            this.memoEdit_Child_ViewInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Child_ViewInfo.Location = new Point(0, 0);
            this.memoEdit_Child_ViewInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Child_ViewInfo.Name = "memoEdit_Child_ViewInfo";
            this.memoEdit_Child_ViewInfo.Properties.ReadOnly = true;
            this.memoEdit_Child_ViewInfo.Size = new Size(917, 230);
            this.memoEdit_Child_ViewInfo.TabIndex = 4;
            // 
            // xtraTabPage_Child_RulesInfo
            // 
            this.xtraTabPage_Child_RulesInfo.Controls.Add(this.memoEdit_Child_RulesInfo);
            this.xtraTabPage_Child_RulesInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Child_RulesInfo.Name = "xtraTabPage_Child_RulesInfo";
            this.xtraTabPage_Child_RulesInfo.Size = new Size(917, 230);
            this.xtraTabPage_Child_RulesInfo.Text = "Rules Info";
            // 
            // memoEdit_Child_RulesInfo
            // 
            this.memoEdit_Child_RulesInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Child_RulesInfo.Location = new Point(0, 0);
            this.memoEdit_Child_RulesInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Child_RulesInfo.Name = "memoEdit_Child_RulesInfo";
            this.memoEdit_Child_RulesInfo.Properties.ReadOnly = true;
            this.memoEdit_Child_RulesInfo.Size = new Size(917, 230);
            this.memoEdit_Child_RulesInfo.TabIndex = 5;
            // 
            // xtraTabPage_Child_ActionInfo
            // 
            this.xtraTabPage_Child_ActionInfo.Controls.Add(this.memoEdit_Child_ActionInfo);
            this.xtraTabPage_Child_ActionInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_Child_ActionInfo.Name = "xtraTabPage_Child_ActionInfo";
            this.xtraTabPage_Child_ActionInfo.Size = new Size(917, 230);
            this.xtraTabPage_Child_ActionInfo.Text = "Action Info";
            // 
            // memoEdit_Child_ActionInfo
            // 
            this.memoEdit_Child_ActionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_Child_ActionInfo.Location = new Point(0, 0);
            this.memoEdit_Child_ActionInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Child_ActionInfo.Name = "memoEdit_Child_ActionInfo";
            this.memoEdit_Child_ActionInfo.Properties.ReadOnly = true;
            this.memoEdit_Child_ActionInfo.Size = new Size(917, 230);
            this.memoEdit_Child_ActionInfo.TabIndex = 5;
            // 
            // xtraTabPage_LogInfo
            // 
            this.xtraTabPage_LogInfo.Controls.Add(this.memoEdit_LogInfo);
            this.xtraTabPage_LogInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.xtraTabPage_LogInfo.Name = "xtraTabPage_LogInfo";
            this.xtraTabPage_LogInfo.Size = new Size(931, 298);
            this.xtraTabPage_LogInfo.Text = "Log info";
            // 
            // memoEdit_LogInfo
            // 
            this.memoEdit_LogInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit_LogInfo.Location = new Point(0, 0);
            this.memoEdit_LogInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_LogInfo.Name = "memoEdit_LogInfo";
            this.memoEdit_LogInfo.Properties.ReadOnly = true;
            this.memoEdit_LogInfo.Size = new Size(931, 298);
            this.memoEdit_LogInfo.TabIndex = 3;
            // 
            // reportInfo
            // 
            this.reportInfo.Location = new Point(12, 35);
            this.reportInfo.Margin = new System.Windows.Forms.Padding(0);
            this.reportInfo.Name = "reportInfo";
            this.reportInfo.Padding = new System.Windows.Forms.Padding(5);
            this.reportInfo.SelectedTabPage = this.xtraTabPage1;
            this.reportInfo.Size = new Size(938, 123);
            this.reportInfo.TabIndex = 39;
            this.reportInfo.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.panelControl1);
            this.xtraTabPage1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new Size(931, 89);
            this.xtraTabPage1.Text = "Report information";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.layoutControl2);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new Point(0, 0);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(5);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(931, 89);
            this.panelControl1.TabIndex = 0;
            // 
            // layoutControl2
            // 
            this.layoutControl2.Controls.Add(this.memoEdit_Report);
            this.layoutControl2.Controls.Add(this.button_AddAttachment);
            this.layoutControl2.Controls.Add(this.textEdit_Attachment);
            this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl2.Location = new Point(2, 2);
            this.layoutControl2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.Root = this.layoutControlGroup2;
            this.layoutControl2.Size = new Size(927, 85);
            this.layoutControl2.TabIndex = 0;
            this.layoutControl2.Text = "layoutControl2";
            // 
            // memoEdit_Report
            // 
            this.memoEdit_Report.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEdit_Report.Location = new Point(8, 8);
            this.memoEdit_Report.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.memoEdit_Report.Name = "memoEdit_Report";
            this.memoEdit_Report.Properties.NullValuePromptShowForEmptyValue = true;
            this.memoEdit_Report.Size = new Size(890, 22);
            this.memoEdit_Report.StyleController = this.layoutControl2;
            this.memoEdit_Report.TabIndex = 15;
            // 
            // button_AddAttachment
            // 
            this.button_AddAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button_AddAttachment.Location = new Point(856, 64);
            this.button_AddAttachment.Margin = new System.Windows.Forms.Padding(3);
            this.button_AddAttachment.Name = "button_AddAttachment";
            this.button_AddAttachment.Size = new Size(42, 22);
            this.button_AddAttachment.TabIndex = 14;
            this.button_AddAttachment.Text = "...";
            this.button_AddAttachment.Click += new System.EventHandler(this.button_AddAttachment_Click);
            // 
            // textEdit_Attachment
            // 
            this.textEdit_Attachment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEdit_Attachment.Location = new Point(90, 64);
            this.textEdit_Attachment.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textEdit_Attachment.Name = "textEdit_Attachment";
            this.textEdit_Attachment.Size = new Size(760, 22);
            this.textEdit_Attachment.StyleController = this.layoutControl2;
            this.textEdit_Attachment.TabIndex = 11;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.layoutControlItem3,
            this.layoutControlItem4});
            this.layoutControlGroup2.Location = new Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.OptionsItemText.TextToControlDistance = 4;
            this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlGroup2.Size = new Size(906, 94);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.textEdit_Attachment;
            this.layoutControlItem5.CustomizationFormText = "Attachment";
            this.layoutControlItem5.Location = new Point(0, 56);
            this.layoutControlItem5.MaxSize = new Size(0, 28);
            this.layoutControlItem5.MinSize = new Size(139, 28);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new Size(848, 28);
            this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem5.Text = "Attachment";
            this.layoutControlItem5.TextSize = new Size(78, 16);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.button_AddAttachment;
            this.layoutControlItem3.Location = new Point(848, 56);
            this.layoutControlItem3.MaxSize = new Size(48, 28);
            this.layoutControlItem3.MinSize = new Size(48, 28);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new Size(48, 28);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.memoEdit_Report;
            this.layoutControlItem4.Location = new Point(0, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new Size(896, 28);
            this.layoutControlItem4.TextSize = new Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.panelControl3);
            this.xtraTabPage2.Margin = new System.Windows.Forms.Padding(0);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new Size(931, 89);
            this.xtraTabPage2.Text = "Support";
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.richEditControl_Support);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl3.Location = new Point(0, 0);
            this.panelControl3.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new Size(931, 89);
            this.panelControl3.TabIndex = 1;
            // 
            // richEditControl_Support
            // 
            this.richEditControl_Support.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            this.richEditControl_Support.Appearance.Text.Options.UseFont = true;
            this.richEditControl_Support.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richEditControl_Support.Location = new Point(2, 2);
            this.richEditControl_Support.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.richEditControl_Support.Modified = true;
            this.richEditControl_Support.Name = "richEditControl_Support";
            this.richEditControl_Support.Options.DocumentCapabilities.Bookmarks = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            this.richEditControl_Support.Options.DocumentCapabilities.Comments = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            this.richEditControl_Support.Options.DocumentCapabilities.EndNotes = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            this.richEditControl_Support.ReadOnly = true;
            this.richEditControl_Support.Size = new Size(927, 85);
            this.richEditControl_Support.TabIndex = 0;
            this.richEditControl_Support.Views.SimpleView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(247)))));
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.ReportGroup,
            this.DetailGroup});
            this.layoutControlGroup1.Location = new Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.OptionsItemText.TextToControlDistance = 4;
            this.layoutControlGroup1.Size = new Size(962, 549);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // ReportGroup
            // 
            this.ReportGroup.ExpandButtonVisible = true;
            this.ReportGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
            this.ReportGroup.Location = new Point(0, 0);
            this.ReportGroup.Name = "ReportGroup";
            this.ReportGroup.OptionsItemText.TextToControlDistance = 4;
            this.ReportGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.ReportGroup.Size = new Size(962, 170);
            this.ReportGroup.Text = "Report";
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.reportInfo;
            this.layoutControlItem1.Location = new Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new Size(944, 129);
            this.layoutControlItem1.TextSize = new Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // DetailGroup
            // 
            this.DetailGroup.ExpandButtonVisible = true;
            this.DetailGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem7});
            this.DetailGroup.Location = new Point(0, 170);
            this.DetailGroup.Name = "DetailGroup";
            this.DetailGroup.OptionsItemText.TextToControlDistance = 4;
            this.DetailGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.DetailGroup.Size = new Size(962, 379);
            this.DetailGroup.Text = "Error Details";
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.xtraTabControl_Main;
            this.layoutControlItem7.Location = new Point(0, 0);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new Size(944, 338);
            this.layoutControlItem7.TextSize = new Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // panelControl4
            // 
            this.panelControl4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl4.Controls.Add(this.simpleButton_Exit);
            this.panelControl4.Controls.Add(this.simpleButton_Ok);
            this.panelControl4.Controls.Add(this.simpleButton_SendReport);
            this.panelControl4.Controls.Add(this.simpleButton_SendReportInfo);
            this.panelControl4.Controls.Add(this.simpleButton_Cancel);
            this.panelControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl4.Location = new Point(0, 701);
            this.panelControl4.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl4.Name = "panelControl4";
            this.panelControl4.Size = new Size(986, 68);
            this.panelControl4.TabIndex = 35;
            // 
            // simpleButton_Exit
            // 
            this.simpleButton_Exit.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.simpleButton_Exit.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.simpleButton_Exit.Appearance.Options.UseFont = true;
            this.simpleButton_Exit.Location = new Point(238, 15);
            this.simpleButton_Exit.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.simpleButton_Exit.Name = "simpleButton_Exit";
            this.simpleButton_Exit.Size = new Size(154, 34);
            this.simpleButton_Exit.TabIndex = 30;
            this.simpleButton_Exit.Text = "Close application";
            this.simpleButton_Exit.Visible = false;
            this.simpleButton_Exit.Click += new System.EventHandler(this.simpleButton_Exit_Click_1);
            // 
            // simpleButton_Ok
            // 
            this.simpleButton_Ok.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.simpleButton_Ok.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.simpleButton_Ok.Appearance.Options.UseFont = true;
            this.simpleButton_Ok.Location = new Point(514, 15);
            this.simpleButton_Ok.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.simpleButton_Ok.Name = "simpleButton_Ok";
            this.simpleButton_Ok.Size = new Size(154, 34);
            this.simpleButton_Ok.TabIndex = 29;
            this.simpleButton_Ok.Text = "Close";
            this.simpleButton_Ok.Visible = false;
            this.simpleButton_Ok.Click += new System.EventHandler(this.simpleButton_Ok_Click);
            // 
            // simpleButton_SendReport
            // 
            this.simpleButton_SendReport.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.simpleButton_SendReport.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.simpleButton_SendReport.Appearance.Options.UseFont = true;
            this.simpleButton_SendReport.Location = new Point(423, 15);
            this.simpleButton_SendReport.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.simpleButton_SendReport.Name = "simpleButton_SendReport";
            this.simpleButton_SendReport.Size = new Size(154, 34);
            this.simpleButton_SendReport.TabIndex = 27;
            this.simpleButton_SendReport.Text = "Send report";
            this.simpleButton_SendReport.Visible = false;
            this.simpleButton_SendReport.Click += new System.EventHandler(this.simpleButton_SendReport_Click);
            // 
            // simpleButton_SendReportInfo
            // 
            this.simpleButton_SendReportInfo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.simpleButton_SendReportInfo.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.simpleButton_SendReportInfo.Appearance.Options.UseFont = true;
            this.simpleButton_SendReportInfo.Location = new Point(335, 15);
            this.simpleButton_SendReportInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.simpleButton_SendReportInfo.Name = "simpleButton_SendReportInfo";
            this.simpleButton_SendReportInfo.Size = new Size(154, 34);
            this.simpleButton_SendReportInfo.TabIndex = 26;
            this.simpleButton_SendReportInfo.Text = "Send report";
            this.simpleButton_SendReportInfo.Visible = false;
            this.simpleButton_SendReportInfo.Click += new System.EventHandler(this.simpleButton_Back_Click);
            // 
            // simpleButton_Cancel
            // 
            this.simpleButton_Cancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.simpleButton_Cancel.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.simpleButton_Cancel.Appearance.Options.UseFont = true;
            this.simpleButton_Cancel.Location = new Point(602, 15);
            this.simpleButton_Cancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.simpleButton_Cancel.Name = "simpleButton_Cancel";
            this.simpleButton_Cancel.Size = new Size(154, 34);
            this.simpleButton_Cancel.TabIndex = 28;
            this.simpleButton_Cancel.Text = "Cancel";
            this.simpleButton_Cancel.Visible = false;
            this.simpleButton_Cancel.Click += new System.EventHandler(this.simpleButton_Cancel_Click_1);
            // 
            // panelControl2
            // 
            this.panelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl2.Controls.Add(this.pictureError);
            this.panelControl2.Controls.Add(this.pictureInfo);
            this.panelControl2.Controls.Add(this.pictureWarning);
            this.panelControl2.Controls.Add(this.labelControl_Title);
            this.panelControl2.Controls.Add(this.userFriendlyText);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl2.Location = new Point(0, 0);
            this.panelControl2.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new Size(986, 140);
            this.panelControl2.TabIndex = 30;
            // 
            // pictureError
            // 
            this.pictureError.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureError.EditValue = global::VELTETOR.Enterprise.Xaf.Win.Properties.Resources.ErrorReporter_Error_48x48;
            this.pictureError.Location = new Point(34, 46);
            this.pictureError.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureError.Name = "pictureError";
            this.pictureError.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureError.Properties.Appearance.Options.UseBackColor = true;
            this.pictureError.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureError.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureError.Size = new Size(64, 50);
            this.pictureError.TabIndex = 0;
            this.pictureError.Visible = false;
            // 
            // pictureInfo
            // 
            this.pictureInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureInfo.EditValue = global::VELTETOR.Enterprise.Xaf.Win.Properties.Resources.ErrorReporter_Info_48x48;
            this.pictureInfo.Location = new Point(34, 47);
            this.pictureInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureInfo.Name = "pictureInfo";
            this.pictureInfo.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureInfo.Properties.Appearance.Options.UseBackColor = true;
            this.pictureInfo.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureInfo.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureInfo.Size = new Size(64, 50);
            this.pictureInfo.TabIndex = 1;
            this.pictureInfo.Visible = false;
            // 
            // pictureWarning
            // 
            this.pictureWarning.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureWarning.EditValue = global::VELTETOR.Enterprise.Xaf.Win.Properties.Resources.ErrorReporter_Warning_48x48;
            this.pictureWarning.Location = new Point(34, 55);
            this.pictureWarning.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pictureWarning.Name = "pictureWarning";
            this.pictureWarning.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureWarning.Properties.Appearance.Options.UseBackColor = true;
            this.pictureWarning.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureWarning.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureWarning.Size = new Size(64, 50);
            this.pictureWarning.TabIndex = 2;
            this.pictureWarning.Visible = false;
            // 
            // labelControl_Title
            // 
            this.labelControl_Title.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl_Title.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelControl_Title.Appearance.Options.UseFont = true;
            this.labelControl_Title.Appearance.Options.UseTextOptions = true;
            this.labelControl_Title.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl_Title.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl_Title.Location = new Point(155, 14);
            this.labelControl_Title.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelControl_Title.Name = "labelControl_Title";
            this.labelControl_Title.Size = new Size(661, 24);
            this.labelControl_Title.TabIndex = 23;
            this.labelControl_Title.Text = "Informace";
            // 
            // userFriendlyText
            // 
            this.userFriendlyText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.userFriendlyText.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.userFriendlyText.Appearance.Options.UseFont = true;
            this.userFriendlyText.Appearance.Options.UseTextOptions = true;
            this.userFriendlyText.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.userFriendlyText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.userFriendlyText.Location = new Point(155, 49);
            this.userFriendlyText.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.userFriendlyText.Name = "userFriendlyText";
            this.userFriendlyText.Size = new Size(803, 18);
            this.userFriendlyText.TabIndex = 24;
            this.userFriendlyText.Text = "User friendly text";
            // 
            // ExceptionReporter
            // 
            this.AutoScaleDimensions = new SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(986, 769);
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 250);
            this.Name = "ExceptionReporter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Chybové hlášení - Contoso Software";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExceptionReporter_FormClosing);
            this.Shown += new EventHandler(this.ExceptionReporter_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl6)).EndInit();
            this.panelControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Main)).EndInit();
            this.xtraTabControl_Main.ResumeLayout(false);
            this.xtraTabPage_ErrorDetailInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_ErrorDetailInfo.Properties)).EndInit();
            this.xtraTabPage_ScreenShot.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit_ScreenShot.Properties)).EndInit();
            this.xtraTabPage_ApplicationInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_ApplicationInfo.Properties)).EndInit();
            this.xtraTabPage_SecurityInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_SecurityInfo.Properties)).EndInit();
            this.xtraTabPage_DiagnosticsInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics)).EndInit();
            this.xtraTabControl_Diagnostics.ResumeLayout(false);
            this.xtraTabPage_Diagnostics_Main.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics_Main)).EndInit();
            this.xtraTabControl_Diagnostics_Main.ResumeLayout(false);
            this.xtraTabPage_Main_ViewInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_ViewInfo.Properties)).EndInit();
            this.xtraTabPage_Main_RulesInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_RulesInfo.Properties)).EndInit();
            this.xtraTabPage_Main_ActionInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Main_ActionInfo.Properties)).EndInit();
            this.xtraTabPage_Diagnostics_Child.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl_Diagnostics_Child)).EndInit();
            this.xtraTabControl_Diagnostics_Child.ResumeLayout(false);
            this.xtraTabPage_Child_ViewInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_ViewInfo.Properties)).EndInit();
            this.xtraTabPage_Child_RulesInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_RulesInfo.Properties)).EndInit();
            this.xtraTabPage_Child_ActionInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Child_ActionInfo.Properties)).EndInit();
            this.xtraTabPage_LogInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_LogInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportInfo)).EndInit();
            this.reportInfo.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
            this.layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit_Report.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_Attachment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DetailGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl4)).EndInit();
            this.panelControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureError.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarning.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Container the designer pattern disposes in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Hosts the report and detail groups. Its GroupExpandChanged event is handled by the
        /// constructor's subscription.
        /// </summary>
        DevExpress.XtraLayout.LayoutControl layoutControl1;
        DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        /// <summary>
        /// SetupForm changes its row styles 0 and 1 by index for the Warning layout.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.PanelControl panelControl4;
        /// <summary>
        /// Its Click is wired to simpleButton_Back_Click, which sends like the main Send button.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButton_SendReportInfo;
        private DevExpress.XtraEditors.SimpleButton simpleButton_Cancel;
        private DevExpress.XtraEditors.SimpleButton simpleButton_SendReport;
        private DevExpress.XtraEditors.PictureEdit pictureError;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl_Title;
        /// <summary>
        /// Its font sets the font of the support tab text, and every layout writes its text.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl userFriendlyText;
        private DevExpress.XtraEditors.SimpleButton simpleButton_Ok;
        private DevExpress.XtraEditors.PictureEdit pictureWarning;
        private DevExpress.XtraEditors.PictureEdit pictureInfo;
        private DevExpress.XtraEditors.PanelControl panelControl6;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton simpleButton_Exit;
        /// <summary>
        /// Tab control inside ReportGroup with the report page first and the support page second.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl reportInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControl2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        /// <summary>
        /// Expanded for Exception outside a debugger and for Feedback. Hidden entirely for Warning.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup ReportGroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        /// <summary>
        /// Holds the path of the user's own attachment. SendReport also uses it in the message
        /// shown for an IOException.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit textEdit_Attachment;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraEditors.SimpleButton button_AddAttachment;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        /// <summary>
        /// The user's description. It is read for Description.txt, for the mail subject and for the
        /// body.
        /// </summary>
        private DevExpress.XtraEditors.MemoEdit memoEdit_Report;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        /// <summary>
        /// Page order here sets the indexes that ShowDialog selects.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl xtraTabControl_Main;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_ErrorDetailInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_ErrorDetailInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_ScreenShot;
        /// <summary>
        /// Source of the screenshot written into the zip when screenshots are enabled.
        /// </summary>
        private DevExpress.XtraEditors.PictureEdit pictureEdit_ScreenShot;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_ApplicationInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_ApplicationInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_SecurityInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_SecurityInfo;
        /// <summary>
        /// Shown or hidden by SetupForm through its Name string.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_DiagnosticsInfo;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl_Diagnostics;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Diagnostics_Main;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl_Diagnostics_Main;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Main_ViewInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Main_ViewInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Main_RulesInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Main_RulesInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Main_ActionInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Main_ActionInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Diagnostics_Child;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl_Diagnostics_Child;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Child_ViewInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Child_ViewInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Child_RulesInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Child_RulesInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_Child_ActionInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_Child_ActionInfo;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage_LogInfo;
        private DevExpress.XtraEditors.MemoEdit memoEdit_LogInfo;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        /// <summary>
        /// Collapsed for Exception outside a debugger, and hidden entirely for Warning and
        /// Feedback.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup DetailGroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        /// <summary>
        /// Read-only view of the support HTML built by CreateSupportInfo.
        /// </summary>
        private DevExpress.XtraRichEdit.RichEditControl richEditControl_Support;
    }
}
