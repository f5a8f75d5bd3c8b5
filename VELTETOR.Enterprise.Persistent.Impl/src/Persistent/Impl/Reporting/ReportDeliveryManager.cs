/*
 * Turns ReportDelivery records into outgoing emails or files. GenerateEmails calls
 * CreateEmailMessageContentFromReportDelivery, which renders the mail body template with the
 * delivery as its data and exports the delivery's report as an attachment. It then builds one
 * message per recipient, each with its own archived document copy. ExportToFile renders the same
 * report in each export format the delivery names and writes it under a directory and file name
 * resolved from date masks. Both paths skip a report that has a data source but no data, unless
 * empty deliveries are enabled.
 */
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Reporting;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    /// <summary>
    /// Manager for creating and executing ReportDelivery jobs, and generating report emails.
    /// </summary>
    public class ReportDeliveryManager : ReportManager
    {
        public ReportDeliveryManager(IUnitOfWorkFactory unitOfWorkFactory) : base(unitOfWorkFactory)
        {
        }

        /// <summary>
        /// Generates email messages for the current reportDelivery.
        /// </summary>
        public IList<ReportDeliveryEmailMessage> GenerateEmails(ReportDelivery reportDelivery, params KeyValuePair<string, object>[] parameters)
        {
            ElrivioArgumentException.ThrowIfNull(reportDelivery, nameof(reportDelivery));
            // A delivery with no recipients is rejected before any report is rendered.
            if (reportDelivery.Recipients.Count == 0)
            {
                throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportDeliveryManager_CreateEmail_NoAdresee, reportDelivery.MailSubject));
            }

            List<ReportDeliveryEmailMessage> emailMessages = new List<ReportDeliveryEmailMessage>();
            ReportEmailContent reportMessageGeneratorResult = CreateEmailMessageContentFromReportDelivery(reportDelivery, parameters);

            // A null result means no attachment was produced, for example an empty report with
            // empty deliveries disabled; an empty message list is then returned.
            if (reportMessageGeneratorResult != null)
            {
                foreach (var c in reportDelivery.Recipients)
                {
                    // A recipient with a blank address ends the whole call with an exception, so
                    // no list is returned.
                    if (string.IsNullOrWhiteSpace(c.Email))
                    {
                        throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportDeliveryManager_AddEmailAddressToEmailMessage_NoEmail, reportDelivery.Name));
                    }

                    // Messages are created in the delivery's session and marked Waiting. Nothing
                    // in this method commits them.
                    ReportDeliveryEmailMessage msg = new ReportDeliveryEmailMessage(reportDelivery.Session);

                    msg.Subject = reportDelivery.MailSubject;
                    msg.ReportDelivery = reportDelivery;
                    msg.BodyFormat = reportDelivery.PreferedMailBodyFormat;
                    msg.Body = reportMessageGeneratorResult.Body;
                    msg.MailMessageState = MailMessageState.Waiting;
                    msg.To = c.Email;

                    // Save the document as attachment too: It keeps a copy of what was sent out in the archive
                    using (MemoryStream fileStream = new MemoryStream(reportMessageGeneratorResult.Attachment.GetBytes()))
                    {
                        // Each recipient gets its own document built from the attachment bytes, so
                        // three recipients produce three private archived documents.
                        // CustomizeEmailMessage runs after the document is linked.
                        var document = DocumentManager.CreateFromStream(reportDelivery.ElrivioSession, fileStream, reportMessageGeneratorResult.Attachment.FileName);
                        document.VisibilityMode = ElrivioVisibilityMode.Private;
                        document.Description = $"[ReportDelivery] Created by report delivery {reportDelivery.Name}.";

                        msg.LinkDocument(document);
                        reportDelivery.CustomizeEmailMessage(msg);

                        emailMessages.Add(msg);
                    }
                }
            }
            return emailMessages;
        }

        /// <summary>
        /// Creates the email body and the report attachment for the reportDelivery.
        /// </summary>
        public ReportEmailContent CreateEmailMessageContentFromReportDelivery(ReportDelivery reportDelivery, params KeyValuePair<string, object>[] parameters)
        {
            // Both the attachment report and the body template are required. The body is rendered
            // first and the attachment second; the body is dropped if no attachment results.
            ElrivioArgumentException.ThrowIfNull(reportDelivery, nameof(reportDelivery));
            ElrivioArgumentException.ThrowIfNull(reportDelivery.XtraReport, nameof(reportDelivery.XtraReport));
            ElrivioArgumentException.ThrowIfNull(reportDelivery.MailBodyTemplate, nameof(reportDelivery.MailBodyTemplate));

            ReportEmailContent reportEmailContent = new ReportEmailContent();

            using (var previewReport = LoadXtraReport(reportDelivery.MailBodyTemplate))
            {
                var previewReportTag = previewReport.FindXtraReportTag();
                // The template's data source is a one-item list holding the delivery, so template
                // fields bind to the delivery's own properties.
                previewReport.DataSource = new List<ReportDelivery>() { reportDelivery };
                previewReportTag.DataSourceHelper = new ElrivioReportDataSourceHelper(UnitOfWorkFactory);
                previewReportTag.DataSourceHelper.SetupBeforePrint(previewReport);

                using (MemoryStream stream = new())
                {
                    // HTML embeds images in the markup, so the body carries them inline. Text uses
                    // the template's own text export options. Any other format throws.
                    if (reportDelivery.PreferedMailBodyFormat == MailBodyFormat.HTML)
                    {
                        HtmlExportOptions options = new()
                        {
                            EmbedImagesInHTML = true,
                        };
                        previewReport.ExportToHtml(stream, options);
                    }
                    else if (reportDelivery.PreferedMailBodyFormat == MailBodyFormat.Text)
                    {
                        var options = previewReport.ExportOptions.Text;
                        previewReport.ExportToText(stream, options);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportMessageGenerator_CreateMailBodyFromReport_ThisValueNotSupported, reportDelivery.MailSubject, reportDelivery.PreferedMailBodyFormat));
                    }

                    // Writing advanced the stream position, so the stream is rewound before it is
                    // read back as UTF-8 text.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        reportEmailContent.Body = sr.ReadToEnd();
                    }
                }
            }

            using (var attachmentReport = LoadXtraReport(reportDelivery.XtraReport))
            {
                var attachmentReportTag = attachmentReport.FindXtraReportTag();
                attachmentReportTag.DataSourceHelper = new ElrivioReportDataSourceHelper(UnitOfWorkFactory);
                attachmentReportTag.DataSourceHelper.SetupBeforePrint(attachmentReport);

                attachmentReport.Name = reportDelivery.XtraReport.Name.ToSafeReportName();
                // Parameters are filled before FillDataSource, so their values are in place when
                // the data is fetched.
                FillParameters(attachmentReport, parameters);
                GuardDataType(reportDelivery.XtraReport);

                attachmentReport.FillDataSource();

                // A report without a data source is always exported; one with a data source is
                // exported when it has data or the delivery allows empty reports. Otherwise
                // Attachment stays null and the method returns null.
                var hasDataSource = HasDataSource(attachmentReport);
                var hasDataInDataSource = HasDataInDataSource(attachmentReport);

                if (!hasDataSource || reportDelivery.IsEmptyReportDeliveryEnabled || hasDataInDataSource)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The default file name is seeded with the safe report name and read back
                        // after export, falling back to the report name if it is null. The
                        // extension comes from the format metadata, so a name Sales with extension
                        // pdf gives Sales.pdf.
                        attachmentReport.ExportOptions.PrintPreview.DefaultFileName = attachmentReport.Name;
                        ExportXtraReportToStream(attachmentReport, memoryStream, reportDelivery.ExportFormat);

                        var filenameWithoutExtension = attachmentReport.ExportOptions.PrintPreview.DefaultFileName?.ToSafeReportName() ?? attachmentReport.Name;
                        var metaData = GetReportFileMetadata(filenameWithoutExtension, reportDelivery.ExportFormat);
                        var fileNameWithExtension = filenameWithoutExtension + "." + metaData.Extension;

                        reportEmailContent.Attachment = MailAttachment.FromStream(fileNameWithExtension, memoryStream);
                    }
                }
            }

            if (reportEmailContent.Attachment == null)
            {
                return null;
            }

            return reportEmailContent;
        }

        /// <summary>
        /// Exports the report of a ReportDelivery to the file system, using the masked export directory path and file name.
        /// </summary>
        public void ExportToFile(ReportDelivery reportDelivery, DateTime? exportDate, params KeyValuePair<string, object>[] parameters)
        {
            ElrivioArgumentException.ThrowIfNull(reportDelivery, nameof(reportDelivery));
            ElrivioArgumentException.ThrowIfNull(reportDelivery.XtraReport, nameof(reportDelivery.XtraReport));

            // Both masks must be non-blank, and the checks run before the report is loaded, so a
            // misconfigured delivery fails without rendering.
            if (string.IsNullOrWhiteSpace(reportDelivery.ExportDirectoryPathMasked))
            {
                throw new InvalidOperationException("ReportDelivery '" + reportDelivery.Name + "' has empty ExportDirectoryPathMasked!");
            }

            if (string.IsNullOrWhiteSpace(reportDelivery.ExportFileNameMasked))
            {
                throw new InvalidOperationException("ReportDelivery '" + reportDelivery.Name + "' has empty ExportFileNameMasked!");
            }

            using (var xtraReport = LoadXtraReport(reportDelivery.XtraReport))
            {
                var xtraReportTag = xtraReport.FindXtraReportTag();
                xtraReportTag.DataSourceHelper = new ElrivioReportDataSourceHelper(UnitOfWorkFactory);
                xtraReportTag.DataSourceHelper.SetupBeforePrint(xtraReport);

                xtraReport.Name = reportDelivery.XtraReport.Name.ToSafeReportName();
                FillParameters(xtraReport, parameters);
                GuardDataType(reportDelivery.XtraReport);

                xtraReport.FillDataSource();

                var hasDataSource = HasDataSource(xtraReport);
                var hasDataInDataSource = HasDataInDataSource(xtraReport);

                // Same empty-report rule as for emails; when it rejects the report, no file is
                // written and no error is raised.
                if (!hasDataSource || reportDelivery.IsEmptyReportDeliveryEnabled || hasDataInDataSource)
                {
                    // Each format the delivery names is exported separately from the one filled
                    // report, into its own stream and file.
                    foreach (var exportFormat in ParseExportFormats.GetExportFormats(reportDelivery.ExportFormat))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            ExportXtraReportToStream(xtraReport, memoryStream, exportFormat);

                            var metaData = GetReportFileMetadata(xtraReport.Name, exportFormat);
                            // Rewound so the stream is handed to the save step from its start.
                            memoryStream.Seek(0, SeekOrigin.Begin);

                            // The name carries the format's extension, which GetFilenamePathByMask
                            // splits off and appends after the resolved mask.
                            var fileNameWithExtension = xtraReport.Name + "." + metaData.Extension;
                            SaveToFileInternal(reportDelivery, memoryStream, fileNameWithExtension, exportDate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The directory mask and the file mask are resolved with the same date, so the folder and
        /// file name of one call match.
        /// </summary>
        private void SaveToFileInternal(ReportDelivery reportDelivery, MemoryStream memoryStream, string reportFileName, DateTime? maskedDate)
        {
            var exportFilepathMaskedDate = GetArchivePathByMask(reportDelivery.ExportDirectoryPathMasked, maskedDate);
            // CreateDirectory also creates any missing parent folders, including date-based
            // subfolders the mask produced.
            if (!Directory.Exists(exportFilepathMaskedDate))
            {
                Directory.CreateDirectory(exportFilepathMaskedDate);
            }

            var exportFullFileName = System.IO.Path.Combine(exportFilepathMaskedDate, GetFilenamePathByMask(reportDelivery.ExportFileNameMasked, reportFileName, maskedDate));
            FileUtils.SaveStreamToFile(memoryStream, exportFullFileName);
        }

        /// <summary>
        /// Replaces date tokens in a directory mask. Blank or null masks come back unchanged, and a
        /// null date means the current local time. Month, day, hour, minute and second are padded
        /// to two digits, so month 3 gives 03. #DATETIME# gives fourteen digits, and #TIMESTAMP#
        /// gives the Windows file time as a decimal number.
        /// </summary>
        public static string GetArchivePathByMask(string maskedPath, DateTime? dateTimeMask)
        {
            if (string.IsNullOrWhiteSpace(maskedPath))
            {
                return maskedPath;
            }

            var dateTime = !dateTimeMask.HasValue ? DateTime.Now : dateTimeMask.Value;
            return maskedPath
                .Replace("#YEAR#", dateTime.Year.ToString())
                .Replace("#MONTH#", dateTime.Month.ToString().PadLeft(2, '0'))
                .Replace("#DAY#", dateTime.Day.ToString().PadLeft(2, '0'))
                .Replace("#HOUR#", dateTime.Hour.ToString().PadLeft(2, '0'))
                .Replace("#MINUTE#", dateTime.Minute.ToString().PadLeft(2, '0'))
                .Replace("#SECOND#", dateTime.Second.ToString().PadLeft(2, '0'))
                .Replace("#DATETIME#", dateTime.ToString("yyyyMMddHHmmss"))
                .Replace("#TIMESTAMP#", dateTime.ToFileTime().ToString())
                ;
        }

        /// <summary>
        /// Builds a file name from a mask; a blank mask returns fileName untouched, extension
        /// included. Otherwise #FILENAME# becomes the name without extension, the original
        /// extension is appended after the resolved mask, and #GUID# is new on each call. For mask
        /// #FILENAME#_#DATE# and file Sales.pdf, the result is Sales_ plus eight date digits plus
        /// .pdf.
        /// </summary>
        public string GetFilenamePathByMask(string maskedPath, string fileName, DateTime? dateTimeMask)
        {
            if (string.IsNullOrWhiteSpace(maskedPath))
            {
                return fileName;
            }

            // A blank fileName makes both parts empty, so the result is only the resolved mask,
            // with no extension.
            var filename = string.IsNullOrWhiteSpace(fileName) ? string.Empty : Path.GetFileNameWithoutExtension(fileName);
            var extension = string.IsNullOrWhiteSpace(fileName) ? string.Empty : Path.GetExtension(fileName);
            var dateTime = !dateTimeMask.HasValue ? DateTime.Now : dateTimeMask.Value;

            return maskedPath
                .Replace("#FILENAME#", filename)
                .Replace("#TIMESTAMP#", dateTime.ToFileTime().ToString())
                .Replace("#DATETIME#", dateTime.ToString("yyyyMMddHHmmss"))
                .Replace("#DATE#", dateTime.ToString("yyyyMMdd"))
                .Replace("#GUID#", Guid.NewGuid().ToString())
                + extension
                ;
        }
    }
}
