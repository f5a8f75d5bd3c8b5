using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Extensions.Configuration;
using VELTETOR.Enterprise.ErrorReporter;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.ExceptionHandling
{
    /// <summary>
    /// Represent configuration for DevExpress Exception Reporter.
    /// </summary>
    public class ExceptionReporterConfiguration : IDisposable, IExceptionReporterConfiguration
    {
        #region Private members.
        /// <summary>
        /// Members for holding path of files that will be attached to email.
        /// </summary>
        private List<string> filesToAttach;
        #endregion

        #region Constructors, Destructors and Finalizes.
        /// <summary>
        /// Constructor for create new instance of class.
        /// </summary>
        public ExceptionReporterConfiguration()
        {
        }

        /// <summary>
        /// Method for load configuration.
        /// </summary>
        public void LoadConfiguration()
        {
            var exceptionReporter = AppConfigManager.GetConfigurationSection("ExceptionReporter");

            // A value set on the property before loading is passed as the fallback. The built-in
            // literal is used only when the property is still null.
            this.ContactName = exceptionReporter.GetString("Contact.Name", this.ContactName ?? "Contoso Ltd.");
            this.ContactEmail = exceptionReporter.GetString("Contact.Email", this.ContactEmail ?? "support@contoso.example");
            // The booleans get fixed fallbacks, so any value assigned before loading is always
            // overwritten.
            this.IsEditContactEmailEnabled = exceptionReporter.GetBoolean("Contact.IsEditContactEmailEnabled", true);
            // There is no built-in fallback, so this stays null when nothing is configured.
            this.SupportCustomMessage = exceptionReporter.GetString("Feedback.SupportCustomMessage", null); 
            this.ContactWeb = exceptionReporter.GetString("Contact.Web", this.ContactWeb ?? "http://www.contoso.example");
            this.ContactPhone = exceptionReporter.GetString("Contact.Phone", this.ContactPhone ?? "+420 000 000 000");

            // With no usable ProductName, the prefix stays empty and the titles are just the
            // localized texts.
            var productName = AppConfigManager.GetAppSettings(true).GetString("ProductName", null);
            var prefix = "";
            if (!string.IsNullOrWhiteSpace(productName))
            {
                prefix = $"{productName}: ";
            }

            // Titles use IsNullOrWhiteSpace, so a blank preset title is replaced. The explanations
            // and report texts below use ??=, so they keep an empty string that was set before
            // loading.
            this.ErrorTitle = string.IsNullOrWhiteSpace(this.ErrorTitle) ? $"{prefix}{LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorReport}" : this.ErrorTitle;
            this.FeedbackTitle = string.IsNullOrWhiteSpace(this.FeedbackTitle) ? $"{prefix}{LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedBackReport}" : this.FeedbackTitle;
            this.WarningTitle = string.IsNullOrWhiteSpace(this.WarningTitle) ? $"{prefix}{LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_Warning}" : this.WarningTitle;
            this.ErrorExplanation ??= LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorExplanation;
            this.FeedbackExplanation ??= LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedbackExplanation;
            this.WarningExplanation ??= LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_WarningExplanation;
            this.IsInfoReportingEnabled = exceptionReporter.GetBoolean("Info.IsReportingEnabled", false);
            this.FeedBackReportText ??= LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultFeedbackReportText;
            this.ErrorReportText ??= LocalizationResource.VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultErrorReportRext;
            // FromHtml accepts colour names such as "whiteSmoke" or "#RRGGBB" values. A string it
            // cannot parse makes it throw.
            this.BackgroundColor = ColorTranslator.FromHtml(exceptionReporter.GetString("UserInterface.BackgroundColor", "whiteSmoke"));
            this.IsTakeScreenshotEnabled = exceptionReporter.GetBoolean("UserInterface.IsTakeScreenshotEnabled", true);

            // The paths are appended, not replaced. Calling LoadConfiguration again adds every
            // sink path a second time.
            if (ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths != null && ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths.Count > 0)
            {
                foreach (var sinkPath in ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths)
                {
                    this.FilesToAttach.Add(sinkPath);
                }
            }

            this.To.AddRange(exceptionReporter.GetString("Email.To", "support@contoso.example").Split(separator: ';'));

            // Must stay after the titles are resolved: an unset subject copies the final title,
            // including the product prefix. With ProductName "Orders", ErrorSubject becomes
            // "Orders: " followed by the localized error report title.
            this.ErrorSubject ??= ErrorTitle;
            this.InfoSubject ??= FeedbackTitle;
        }
        #endregion

        #region IExceptionReporterConfiguration
        /// <summary>
        /// Property for setting organization name.
        /// </summary>
        public string ContactName { get; set; }

        /// <summary>
        /// Property for setting organization email address.
        /// </summary>
        public string ContactEmail { get; set; }

        /// <summary>
        /// Property for setting organization website address.
        /// </summary>
        public string ContactWeb { get; set; }

        /// <summary>
        /// Property for setting organization phone number.
        /// </summary>
        public string ContactPhone { get; set; }

        /// <summary>
        /// Property for setting Error subject for email about error.
        /// </summary>
        public string ErrorSubject { get; set; }

        /// <summary>
        /// Property for setting Info subject for email about info.
        /// </summary>
        public string InfoSubject { get; set; }

        /// <summary>
        /// Property for setting Title for error report.
        /// </summary>
        public string ErrorTitle { get; set; }

        /// <summary>
        /// Property for setting Title for feedback report.
        /// </summary>
        public string FeedbackTitle { get; set; }

        /// <summary>
        /// Property for setting Title for warning report.
        /// </summary>
        public string WarningTitle { get; set; }

        /// <summary>
        /// Property for setting Explanation for error report.
        /// </summary>
        public string ErrorExplanation { get; set; }

        /// <summary>
        /// Property for setting Explanation for feedback report.
        /// </summary>
        public string FeedbackExplanation { get; set; }

        /// <summary>
        /// Property for setting Explanation for warning report.
        /// </summary>
        public string WarningExplanation { get; set; }

        /// <summary>
        /// Property for enable reporting and providing feedback to the developer about application.
        /// </summary>
        public bool IsInfoReportingEnabled { get; set; }

        /// <summary>
        /// Property for setting background color for body in email.
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Property for setting text of feedback report.
        /// </summary>
        public string FeedBackReportText { get; set; }

        /// <summary>
        /// Property for setting text of error report.
        /// </summary>
        public string ErrorReportText { get; set; }

        /// <summary>
        /// Property for enable/disable take screenshot when occur exception and send it to the mail.
        /// </summary>
        public bool IsTakeScreenshotEnabled { get; set; }

        /// <summary>
        /// Property for setting enabled or disable edit email in GENERAL page.
        /// </summary>
        public bool IsEditContactEmailEnabled { get; set; }

        /// <summary>
        /// Property for setting custom text for supports e-mail message.
        /// </summary>
        public string SupportCustomMessage { get; set; }

        /// <summary>
        /// Property for get files that you want to attach into the mail.
        /// </summary>
        public List<string> FilesToAttach
        {
            // The list is created on first access, so this never returns null, not even after
            // Dispose has cleared the field.
            get
            {
                if (this.filesToAttach == null)
                {
                    this.filesToAttach = new List<string>();
                }

                return this.filesToAttach;
            }
        }

        /// <summary>
        /// Property for setting recipient to you mail address.
        /// </summary>
        public List<string> To { get; set; } = new List<string>();
        #endregion

        #region IDisposable Members.
        /// <summary>
        /// Finalizer for remove resource from memory.
        /// </summary>
        ~ExceptionReporterConfiguration()
        {
            this.Dispose();
        }

        /// <summary>
        /// Method for removing resource from memory.
        /// </summary>
        public void Dispose()
        {
            // The flag is not checked in Dispose(bool), so both lists are released on this path
            // and on the finalizer path alike.
            Dispose(true);
            // After an explicit Dispose the finalizer no longer runs, so the lists are not
            // released twice.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method for clear all resources.
        /// </summary>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            // The null checks make a second Dispose call do nothing.
            if (this.To != null)
            {
                this.To.Clear();
                // From here on To is null. LoadConfiguration and any caller that reads To must not
                // run after disposal, while FilesToAttach still hands out a new empty list.
                this.To = null;
            }

            if (this.filesToAttach != null)
            {
                this.filesToAttach.Clear();
                this.filesToAttach = null;
            }
        }
        #endregion
    }
}
